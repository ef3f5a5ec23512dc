/*
 * Press fires the attached Button's onClick listeners directly, with no pointer click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Button))]
public class RaycastButton : MonoBehaviour 
{
	public void Press()
	{
		Button bt = GetComponent<Button>();

		if (bt != null)
			bt.onClick.Invoke ();
	}
}
