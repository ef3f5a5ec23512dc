/*
 * Wraps a Spine skeleton for one hero and maps an AnimationState value to a named, looping or
 * one-shot Spine animation. It also drives tint and opacity through the shader properties _Color,
 * _MixValue and _Opacity for freeze, spell and fade effects. When Spine reports that a track has
 * completed, AnimationFinished raises the shoot, prepare or death callbacks that the owner has
 * assigned. Pausing stops the time scale, and freezing also tints the mesh.
 */
using UnityEngine;

public class AnimationContainer : MonoBehaviour
{
	public SkeletonAnimation HeroAnimation;
	public System.Action OnPrepareReady;
	public System.Action OnDeathEnd;
	public System.Action OnShootStart;
	Color hideColor = new Color(0.5f, 0.5f, 0.5f, 1);
	Color FreezeColor = new Color(0.26666668f, 0.63529414f, 1, 1);
	private AnimationState CurrentState;
	public int CurrentClass;
	MeshRenderer currentRenderer;
	/// <summary>
	/// Opacity of the fade, moved toward 0 by the Disappear tween and written to the material by
	/// FixedUpdate.
	/// </summary>
	float opacity = 1;

	public bool Paused;
	bool is_profile = false;


	/// <summary>
	/// A property, not a field, because the Disappear tween targets it by the name "Opacity".
	/// </summary>
	public float Opacity
	{
		get{
			return opacity;
		}
		set
		{
			opacity = value;
		}
	}

	/// <summary>
	/// Set by HeroProfile for animated profile heroes, so that a finished level-up Shoot goes back
	/// to Idle.
	/// </summary>
	public bool IsProfile
	{
		get{
			return is_profile;
		}
		set
		{
			is_profile = value;
		}
	}


	void Start()
	{
		// Hooks the Spine completion event. Every callback below is driven from AnimationFinished.
		HeroAnimation.state.Complete += AnimationFinished;
		currentRenderer = HeroAnimation.GetComponent<MeshRenderer>();
		Opacity = 1;
		HeroAnimation.Update();
	}

    void OnEnable()
    {
        HeroAnimation.Update();
    }

	public void SetClassID(int id)
	{
		CurrentClass = id;
	}

	public AnimationState State
	{
		get{
			return CurrentState;
		}
	}

	/// <summary>
	/// Sets Wait without changing the animation, so a later SetState(Wait) is ignored because the
	/// state already matches.
	/// </summary>
	public void ResetAnimState()
	{
		CurrentState = AnimationState.Wait;
	}

	/// <summary>
	/// While Disappear is active, pushes the tweened opacity to the shader on each physics step.
	/// </summary>
	void FixedUpdate()
	{
		if(CurrentState == AnimationState.Disappear)
		{
			SetOpacity(opacity);
		}
	}

	

	/// <summary>
	/// Mirrors the depth for left-facing heroes. For example, layer 2 with direction -1 puts the
	/// skeleton at z = -2.
	/// </summary>
	public void SetAnimLayer(int direction, float layer)
	{
		if(direction == -1)
			layer = -layer;
		HeroAnimation.transform.localPosition = new Vector3(HeroAnimation.transform.localPosition.x, HeroAnimation.transform.localPosition.y, layer);
	}
	void DeathTrigger()
	{
		
	}

	public void FreezeAnim()
	{
		SetOverlayColor(Color.white);
		SetColorMix(0.5f);
	}

	/// <summary>
	/// Unlike FreezeSpell, this also disables the SkeletonAnimation component. ResumeAnim turns
	/// both back on.
	/// </summary>
	public void PauseAnim()
	{
		HeroAnimation.state.TimeScale = 0f;
		HeroAnimation.enabled = false;
		Paused = true;
	}

	public void ResumeAnim()
	{
		HeroAnimation.state.TimeScale = 1f;
		HeroAnimation.enabled = true;
		Paused = false;
	}

	public void FreezeSpell()
	{
		HeroAnimation.state.TimeScale = 0f;
		SetOverlayColor(FreezeColor);
		SetColorMix(0.6f);
		Paused = true;
	}

	public void LightingSpell()
	{
		SetOverlayColor(Color.white);
		SetColorMix(0.9f);
	}

	public void ArrowSpell()
	{
		SetOverlayColor(Color.white);
		SetColorMix(0.7f);
	}

	

	/// <summary>
	/// Resets the time scale, clears the color mix and restores a white overlay after FreezeSpell
	/// or the spell tints.
	/// </summary>
	public void UnFreeze()
	{
		
		HeroAnimation.state.TimeScale = 1f;
		
		SetColorMix(0f);
		SetOverlayColor(Color.white);
		Paused = false;
	}

	/// <summary>
	/// Each of the three setters reads the renderer's material, sets one shader property and
	/// assigns the material back.
	/// </summary>
	public void SetOpacity(float value)
	{
		Material m = currentRenderer.material;
		m.SetFloat("_Opacity", value);
		currentRenderer.material = m;
	}

	public void SetColorMix(float value)
	{
		Material m = currentRenderer.material;
		m.SetFloat("_MixValue", value);
		currentRenderer.material = m;
	}

	public void SetOverlayColor(Color c)
	{
		Material m = currentRenderer.material;
		m.SetColor("_Color", c);
		currentRenderer.material = m;
	}

	/// <summary>
	/// Ignored while the battle is paused. The animation is matched by substring, so "Shoot2" also
	/// takes the Shoot branch.
	/// </summary>
	void AnimationFinished (Spine.AnimationState state, int trackIndex, int loops)
	{
        if (FightController.BattlePaused)
        {
            return;
        }
        if(HeroAnimation.AnimationName.Contains("Shoot"))
		{
			if(OnShootStart != null)
				OnShootStart();
			if(IsProfile)
				LevelAnimFinished();
		}
		else
		if(HeroAnimation.AnimationName.Contains("Prepare"))
		{
			// Only OnPrepareReady is null-checked here, and OnShootStart fires first.
			if(OnPrepareReady != null)
			{
				OnShootStart();
				OnPrepareReady();
			}
		}
		else
		if(HeroAnimation.AnimationName.Contains("Dead"))
		{
			if(OnDeathEnd != null)
				OnDeathEnd();
		}
	}

	/// <summary>
	/// Plays Shoot once. The completion handler returns to Idle when IsProfile is set.
	/// </summary>
	public void LevelAnim()
	{
		HeroAnimation.loop = false;
		HeroAnimation.AnimationName = "Shoot";
	}

	public void LevelAnim2()
	{
		HeroAnimation.loop = false;
		HeroAnimation.AnimationName = "Shoot2";
	}

	public void LevelAnimFinished()
	{
        
        HeroAnimation.loop = true;
        HeroAnimation.AnimationName = "Idle";
	}


	/// <summary>
	/// Does nothing when the state has not changed or the skeleton is missing, so re-sending a
	/// state does not restart its animation.
	/// </summary>
	public void SetState(AnimationState state)
	{
		if (HeroAnimation != null && state != CurrentState)
		{
			CurrentState = state;
			if(state == AnimationState.Wait)
			{
				HeroAnimation.loop = true;
				HeroAnimation.AnimationName = "Idle";
			}
			else
			if(state == AnimationState.Idle)
			{
				HeroAnimation.loop = true;
				HeroAnimation.AnimationName = "Idle";
			}
			else
			if(state == AnimationState.Run)
			{
				HeroAnimation.loop = true;
				HeroAnimation.AnimationName = "Run";
			}
			else
			if(state == AnimationState.Shoot)
			{
				HeroAnimation.loop = true;
				HeroAnimation.AnimationName = "Shoot";
			}
			else
			if(state == AnimationState.Shoot2)
			{
				HeroAnimation.loop = true;
				HeroAnimation.AnimationName = "Shoot2";
			}
			else
			if(state == AnimationState.Prepare)
			{
				// Prepare plays once at normal speed and is updated at once, so its completion can
				// fire OnPrepareReady.
				HeroAnimation.loop = false;
				HeroAnimation.AnimationName = "Prepare";
				HeroAnimation.timeScale = 1f;
				HeroAnimation.Update();
			}
			else
			if(state == AnimationState.Death)
			{
				HeroAnimation.loop = false;
				HeroAnimation.AnimationName = "Dead";
			}
			else
			if(state == AnimationState.Disappear)
			{
				// Disappear keeps the current animation and tweens Opacity from its present value
				// to 0 over 2 seconds. FixedUpdate shows the fade.
				HeroAnimation.loop = false;
				GoTweenConfig config = new GoTweenConfig().floatProp("Opacity",0, false).setEaseType(GoEaseType.Linear);
				Go.to(this, 2f, config);
			}
				
		}
	}
}
