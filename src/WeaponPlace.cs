using UnityEngine;

/// <summary>
/// Carries no behaviour; its only role is as a component on a placement object.
/// </summary>
public class WeaponPlace : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
