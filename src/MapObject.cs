using UnityEngine;

/// <summary>
/// Something on a map that reacts to a press (cities, events, castles).
/// </summary>
public class MapObject : MonoBehaviour
{
	public virtual void OnPress()
	{
	}
}
