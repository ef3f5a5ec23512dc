/*
 * Shows one hero model as a child of this object, either an animated Spine prefab or a static
 * image, chosen by profile type. It rebuilds the model only when the "basic.subclass" key changes,
 * when Activate has cleared the built flag, or when a gold hero is requested. Callers set the
 * scale before updating, and the level-up calls need a hero to have been built first.
 */
using UnityEngine;


public class HeroProfile : MonoBehaviour {
	
	/// <summary>
	/// Key of the hero last built, in the form "BasicClass.HeroSubClass", used to skip rebuilding
	/// the same hero.
	/// </summary>
	string PrevClass;
	GameObject HeroObject;
	bool heroInitiated;
	Vector3 HeroScale = new Vector3(0.5f, 0.5f, 1);
	Color HideColor = new Color(0.5f, 0.5f, 0.5f, 1);
	Enums.ProfileType Type;

	/// <summary>
	/// Static handle that the last awakened profile overwrites.
	/// </summary>
	public static HeroProfile Instance;

	void Awake()
	{
		Instance = this;
	}

	public void SetScale(Vector3 v)
	{
		HeroScale = v;
	}

	public void LevelUpAnimation()
	{
		HeroObject.GetComponent<AnimationContainer> ().LevelAnim ();
	}

	public void LevelUpAnimation2()
	{
		HeroObject.GetComponent<AnimationContainer> ().LevelAnim2 ();
	}
	public void SetVisible(bool value)
	{
	}

	public void Hide()
	{
		if(HeroObject != null)
			Destroy(HeroObject);
	}

	/// <summary>
	/// Clearing the flag makes the next UpdateProfile call rebuild the hero even if its class is
	/// the same.
	/// </summary>
	public void Activate()
	{
		heroInitiated = false;
	}

	public void UpdateProfile(int BasicClass, int HeroSubClass, Enums.ProfileType type, bool GoldHero, bool UseInventoryLayer = false)
	{
		GameObject heroPrefab;

		if(type == Enums.ProfileType.Dynamic)
		{
			heroPrefab = Storage.Instance.GetHeroAnimation(BasicClass, HeroSubClass, GoldHero);
			// Puts the prefab into Wait before it is cloned below.
			heroPrefab.GetComponent<AnimationContainer>().SetState(AnimationState.Wait);
		}
		else
		if(type == Enums.ProfileType.Hiden)
		{
			heroPrefab = Storage.Instance.GetHeroImage(BasicClass, HeroSubClass);
		}
		else
		{
			heroPrefab = Storage.Instance.GetHeroImage(BasicClass, HeroSubClass);
		}
		Type = type;
		// For example, basic class 2 with subclass 5 gives "2.5".
		string className = string.Empty+BasicClass+"."+HeroSubClass;
		// Gold heroes are rebuilt on every call, because the key does not record gold status.
		if(GoldHero)
			heroInitiated = false;
		if (heroPrefab != null)
		{
			if(className != PrevClass || !heroInitiated)
			{
				if(HeroObject != null)
				{
					// Detaches the old hero before destroying it, since Destroy only takes effect
					// at the end of the frame.
					HeroObject.transform.SetParent(null);
					Destroy(HeroObject);
				}

				HeroObject = Instantiate(heroPrefab, transform.position,Quaternion.identity);
				heroInitiated = true;
				HeroObject.transform.SetParent(transform);
				HeroObject.transform.localPosition = Vector3.zero;
				// Uses the scale from SetScale, or the default of half size.
				HeroObject.transform.localScale = HeroScale;
				if(UseInventoryLayer)
				{
					MeshRenderer rend = HeroObject.GetComponentInChildren<MeshRenderer>();
					// Moves the mesh onto the UI sorting layer at order 6 so it draws inside
					// inventory panels.
					rend.sortingLayerName = "UI";
					rend.sortingOrder = 6;
				}
				PrevClass = string.Empty+BasicClass+"."+HeroSubClass;

				if(Type == Enums.ProfileType.Dynamic)
					HeroObject.GetComponent<AnimationContainer>().IsProfile = true;

			}
		}
	}

	public void UpdateProfile(SubClass subclass, Enums.ProfileType type, bool GoldHero)
	{
		Debug.Log (" in UpdateProfile");
		UpdateProfile((int)subclass.BasicClass, (int)subclass.ID, type, GoldHero);
	}

	/// <summary>
	/// Takes the gold flag from RareLevel 4 or higher, not from the GoldHero argument, and never
	/// uses the inventory layer.
	/// </summary>
	public void UpdateProfile(Hero h, Enums.ProfileType type, bool GoldHero)
	{
		UpdateProfile(h.BasicClass,h.HeroSubClass, type, (h.RareLevel >= 4), false);
	}

	
}
