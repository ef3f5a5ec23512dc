using UnityEngine;
using UnityEngine.UI;

public class ReportCard : MonoBehaviour
{
	public Text HeroName;
	public Text DamageLabel;
	public Text LabelType;
	public ColorBar EnemyDamageBar;
	public ColorBar MyDamageBar;
	public Image HeroIcon;
	public RectTransform MyProgressBar;
	private float StatSum;
	private BattleStatistic MyInfo;

	/// <summary>
	/// The bars are stacked fractions of the hero's own total: the enemy bar shows damage share,
	/// the mine bar shows damage plus taken. Example: 60/30/10 gives 0.6 and 0.9.
	/// </summary>
	public void SetInfo(BattleStatistic info, BattleStatistic FirstHero)
	{
		MyInfo = info;

		// A total of zero leaves both bars empty.
		StatSum = Mathf.RoundToInt(info.Damage + info.DamageTaken + info.MyMiss);

		float damageShare = StatSum == 0 ? 0 : info.Damage * 100f / StatSum / 100f;
		EnemyDamageBar.SetProgress(damageShare);
		MyDamageBar.SetProgress(StatSum == 0 ? 0 : damageShare + info.DamageTaken * 100f / StatSum / 100f);
		FilterData(0, FirstHero);
		if (info.hero.FullName == null)
		{
			string fname = info.hero.GetBasicClass().Name;
			HeroName.text = TextController.Instance.getText(fname);
		}
		else
		{
			HeroName.text = info.hero.FullName;
		}
		HeroIcon.sprite = Storage.Instance.GetHeroMiniIcon(info.hero.BasicClass);
	}
	/// <summary>
	/// Bar width is this hero's stat divided by FirstHero's stat, times 308.55. FirstHero is the
	/// head of the sorted list, so it spans the full width; where its stat is zero, so is every
	/// width. ID matches the SetFilter sort.
	/// </summary>
	public void FilterData(int ID, BattleStatistic FirstHero)
	{
		float fullWidth = 308.55F;
		int stats = 0;
		float share = 0;
		switch (ID)
		{
		case 0:
			stats = Mathf.RoundToInt(StatSum);

			DamageLabel.text = "" + stats;
			LabelType.text = TextController.Instance.getText("Label_Report4") + ":";
			share = stats * 1 / (FirstHero.Damage + FirstHero.DamageTaken + FirstHero.MyMiss);
			break;
		case 1:
			stats = Mathf.RoundToInt(MyInfo.Damage);
			DamageLabel.text = "" + stats;
			LabelType.text = TextController.Instance.getText("Label_Report1") + ":";
			share = stats * 1 / FirstHero.Damage;
			break;
		case 2:
			stats = Mathf.RoundToInt(MyInfo.MyMiss );
			DamageLabel.text = "" + stats;
			LabelType.text = TextController.Instance.getText("Label_Report3") + ":";
			share = stats * 1 / FirstHero.MyMiss;
			break;
		case 3:
			stats = Mathf.RoundToInt(MyInfo.DamageTaken  );
			DamageLabel.text = "" + stats;
			LabelType.text = TextController.Instance.getText("Label_Report2") + ":";
			share = stats * 1 / FirstHero.DamageTaken;
			break;
		}

		if (float.IsNaN(share)) share = 0;
		float width = fullWidth * share;
		MyProgressBar.SetWidth(width);
	}
}
