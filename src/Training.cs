/// <summary>
/// A hero's running training.
/// </summary>
public class Training
{
}
