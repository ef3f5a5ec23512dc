using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Battle brain of one hero on the field. Once the fight starts it picks the closest living enemy
/// (FightController.FindClosestEnemy), walks toward it along x (waiting behind a friend in front on
/// its line) and, in range, plays its attack clip: each time the clip ends (OnShootStart) it sends a
/// weapon from BattleStorage at the target (a sword lands on it, an arrow flies to it). The weapon's
/// contact reaches the target's PhysicsDetector, which calls HitByWeapon: dodge and crit from
/// FightController's tables, defence and shield of the target, vampirism. Healers send a healing
/// spell weapon to a badly hurt ally instead when there is one. Every hit adds spell energy to the
/// attacker's side. Team 0 is the player's side and walks right.
/// </summary>
public class HeroAI : MonoBehaviour
{
	[HideInInspector] public ObscuredInt TeamID;
	[HideInInspector] public int ID;
	[HideInInspector] public int LineID;
	[HideInInspector] public ObscuredFloat Health;
	[HideInInspector] public ObscuredFloat MaxHealth;
	[HideInInspector] public ObscuredBool Alive = false;
	[HideInInspector] public Hero CurrentHero;
	[HideInInspector] public ObscuredFloat DamageDeal, MissDamageDeal, FatDamageDeal, MyDamageDeal;
	[HideInInspector] public ObscuredFloat DamageTaken, MyMiss;
	[HideInInspector] public ObscuredInt AttackCount;
	[HideInInspector] public bool IsFreezeing;

	AnimationContainer Anim;
	HeroAI Target;
	GameObject HPLine;
	bool Started;
	bool Paused;
	float AttackRange, MoveSpeed;

	const float MeleeRange = 1.2f;
	const float RangedRange = 5f;
	const float BaseMoveSpeed = 1.5f;
	const float ManaPerHit = 1f;
	const float HealShare = 0.5f;
	const float HealBelow = 0.7f;
	const float ArrowSpeed = 10f;

	public float LayerZ
	{
		get { return Anim != null ? Anim.HeroAnimation.transform.localPosition.z : transform.position.z; }
	}

	bool IsRanged
	{
		get { return CurrentHero.BasicType == (int)Enums.BasicTypes.Additional || CurrentHero.BasicType == (int)Enums.BasicTypes.Mage; }
	}

	void Start()
	{
		if (FightController.TestFlag)
			BattleInterface.Instance.ShowIDLabel(this);
		HPLine = BattleInterface.Instance.ShowHPLine(this);
	}

	public void SetHero(Hero hero)
	{
		CurrentHero = hero;
		MaxHealth = hero.Health;
		Health = MaxHealth;
		Alive = true;
		AttackRange = (IsRanged ? RangedRange : MeleeRange) * (1f + hero.AttackRangeBonus);
		MoveSpeed = BaseMoveSpeed * (1f + hero.SpeedBonus);
		Anim = GetComponent<AnimationContainer>();
		Anim.SetClassID(hero.BasicClass);
		Anim.OnShootStart = Attack;
		// Attack speed plays the attack clip faster.
		Anim.HeroAnimation.timeScale = 1f + hero.AtkSpeedBonus;
	}

	public Hero GetHeroProfile()
	{
		return CurrentHero;
	}

	public float GetHealthPercents()
	{
		return MaxHealth > 0 ? (float)Health / MaxHealth : 0f;
	}

	public void StartBattle()
	{
		Started = true;
	}

	public void SetPause(bool value)
	{
		Paused = value;
		if (Anim == null)
			return;
		if (value)
			Anim.PauseAnim();
		else
			Anim.ResumeAnim();
	}

	void Update()
	{
		if (!Alive || CurrentHero == null)
			return;
		if (!Started)
		{
			if (!FightController.FightStarted)
				return;
			StartBattle();
		}
		if (Paused || IsFreezeing || FightController.Instance.IsFinished())
			return;
		if (Target == null || !Target.Alive)
			Target = FightController.Instance.FindClosestEnemy(this);
		if (Target == null)
		{
			Anim.SetState(AnimationState.Idle);
			return;
		}
		float dx = Target.transform.localPosition.x - transform.localPosition.x;
		if (Mathf.Abs(dx) > AttackRange)
			Walk(Mathf.Sign(dx));
		else
			Fight();
	}

	void Walk(float dir)
	{
		HeroAI front = FightController.Instance.FindFriendOnLine(this, FightController.UnitDistances * 2f, 0.5f, true);
		if (front != null && front.Alive && Mathf.Abs(front.transform.localPosition.x - transform.localPosition.x) > 0.01f)
		{
			Anim.SetState(AnimationState.Idle);
			return;
		}
		Anim.SetState(AnimationState.Run);
		Vector3 pos = transform.localPosition;
		pos.x += dir * MoveSpeed * Time.deltaTime;
		transform.localPosition = pos;
	}

	void Fight()
	{
		Anim.SetState(AnimationState.Shoot);
	}

	/// <summary>
	/// The end of an attack clip: the blow goes out at the target still in reach.
	/// </summary>
	void Attack()
	{
		if (!Alive || Paused || IsFreezeing || Target == null || !Target.Alive || FightController.Instance.IsFinished())
			return;
		AttackCount++;
		if (CurrentHero.BasicType == HeroType.Healer)
		{
			HeroAI ally = MostHurtAlly();
			if (ally != null)
			{
				Launch("Heal", ally, 0f, CurrentHero.AttackPower * HealShare);
				return;
			}
		}
		Launch(IsRanged ? "Arrow" : "Sword", Target, CurrentHero.AttackPower + CurrentHero.AbsoluteDamageBonus, 0f);
	}

	void Launch(string weapon, HeroAI target, float damage, float heal)
	{
		Vector3 to = target.transform.localPosition;
		Vector3 from = IsRanged && heal <= 0f ? transform.localPosition : to;
		GameObject obj = Instantiate(BattleStorage.Instance.GetWeapon(weapon), from, Quaternion.identity);
		obj.transform.SetParent(FightController.Instance.AnimationParent);
		obj.transform.localPosition = from;
		Weapon w = obj.GetComponent<Weapon>();
		w.SetOwner(TeamID, ID);
		WeaponStat stat = new WeaponStat(damage);
		stat.LineID = target.LineID;
		stat.SetHeal(heal);
		w.SetStats(stat);
		if (from != to)
			obj.transform.localPositionTo((to - from).magnitude / ArrowSpeed, to);
	}

	HeroAI MostHurtAlly()
	{
		HeroAI result = null;
		foreach (HeroAI ally in TeamID == 0 ? FightController.Instance.FriendsPool : FightController.Instance.EnemyPool)
		{
			if (ally.Alive && ally.GetHealthPercents() < HealBelow && (result == null || ally.GetHealthPercents() < result.GetHealthPercents()))
				result = ally;
		}
		return result;
	}

	/// <summary>
	/// A blow of the hero with this battle id: it may be dodged (agility) or land as a crit
	/// (intellect), by FightController's tables.
	/// </summary>
	void Struck(HeroAI attacker, float power)
	{
		FightController fc = FightController.Instance;
		if (UnityEngine.Random.value < fc.GetDodgeChance(attacker.ID, ID))
		{
			fc.LogDamage(attacker.ID, 0, power);
			MyMiss = MyMiss + power;
			BattleInterface.Instance.ShowDamageLabel(this, MsgType.Normal, "Miss");
			return;
		}
		bool crit = UnityEngine.Random.value < fc.GetCritChance(attacker.ID, ID);
		if (crit)
			power = attacker.CurrentHero.CritPower + attacker.CurrentHero.AbsoluteDamageBonus;
		float dealt = TakeDamage(power, attacker.IsRanged);
		fc.LogDamage(attacker.ID, dealt, 0, crit ? dealt : 0);
		if (crit)
			BattleInterface.Instance.ShowDamageLabel(this, MsgType.Crit, string.Empty + Mathf.RoundToInt(dealt));
		if (attacker.CurrentHero.Vampirism > 0)
			attacker.Heal(dealt * attacker.CurrentHero.Vampirism);
		fc.IncreaseCounter(attacker.TeamID == 0 ? ResType.Crystals : ResType.EnemyMana, ManaPerHit);
	}

	/// <summary>
	/// Lowers Health by damage less the close or far defence share and the flat shield (at least
	/// 1); returns what was taken.
	/// </summary>
	float TakeDamage(float damage, bool ranged)
	{
		if (!Alive)
			return 0f;
		float defence = ranged ? CurrentHero.DefFarBonus : CurrentHero.DefCloseBonus;
		damage = damage * (1f - Mathf.Clamp(defence, 0f, 0.9f)) - CurrentHero.AbsoluteShieldBonus;
		damage = Mathf.Min(Mathf.Max(damage, 1f), Health);
		Health = (float)Health - damage;
		DamageTaken = DamageTaken + damage;
		UpdateHPLine();
		if (Health <= 0f)
			Die();
		return damage;
	}

	void Heal(float amount)
	{
		if (!Alive || amount <= 0f)
			return;
		Health = Mathf.Min((float)Health + amount, MaxHealth);
		UpdateHPLine();
	}

	void UpdateHPLine()
	{
		FillBar bar = HPLine != null ? HPLine.GetComponentInChildren<FillBar>() : null;
		if (bar != null)
			bar.SetFill(GetHealthPercents());
	}

	void Die()
	{
		Alive = false;
		Health = 0f;
		Target = null;
		if (TeamID != 0)
			MainController.LastBattleKills++;
		else
			MainController.KillsMyHeroes++;
		Anim.OnDeathEnd = Disappear;
		Anim.SetState(AnimationState.Death);
		FightController.Instance.UpdateTeamHP();
	}

	void Disappear()
	{
		Anim.OnDeathEnd = null;
		Anim.SetState(AnimationState.Disappear);
	}

	public void HitByWeapon(Weapon w)
	{
		HeroAI attacker = w.Spell ? null : FightController.Instance.GetHero(w.HeroID);
		if (attacker != null)
			Struck(attacker, w.Damage);
		else
			LogSpell(TakeDamage(w.Damage, true));
	}

	public void PositiveEffect(Weapon w)
	{
		Heal(w.Heal);
	}

	public void SpellDamage(float power, int x)
	{
		LogSpell(TakeDamage(power, true));
	}

	public void SpellHeal(float power, int x)
	{
		Heal(power);
	}

	/// <summary>
	/// Spell damage on the enemy side is the player's own damage.
	/// </summary>
	void LogSpell(float dealt)
	{
		if (TeamID != 0)
			FightController.Instance.LogDamage(0, dealt, 0, 0, dealt);
	}

	public void StartFreeze()
	{
		Anim.FreezeSpell();
	}

	public void EndFreeze()
	{
		Anim.UnFreeze();
	}

	public void StartLighting()
	{
		Anim.LightingSpell();
	}

	public void EndLighting()
	{
		Anim.SetColorMix(0f);
	}

	public void StartArrowWall()
	{
		Anim.ArrowSpell();
	}

	public void EndArrowWall()
	{
		Anim.SetColorMix(0f);
	}
}
