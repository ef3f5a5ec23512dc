/*
 * Shows one language row in a scrolling list. It turns its zero-based list position into a
 * one-based language code and shows that language's name in upper case.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageCard : ListMember
{
	public Text Name;
	public int Code;
	public string CurrentCountry;

	public override void UpdateInfo()
	{
		// Index is zero-based and language codes start at one, so the first row (Index 0) gets
		// code 1.
		Code=Index+1;
		string language=TextController.Instance.GetLanguageName(Code);
		CurrentCountry=language;
		Name.text=language.ToUpper();
	}
}
