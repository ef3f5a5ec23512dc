/// <summary>
/// Animation states of a hero skeleton, mapped to clip names by AnimationContainer.
/// </summary>
public enum AnimationState
{
	Wait,
	Idle,
	Run,
	Shoot,
	Shoot2,
	Prepare,
	Death,
	Disappear,
}
