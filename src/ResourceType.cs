/// <summary>
/// Player resources that a price can be paid in.
/// </summary>
public enum ResourceType
{
	Gold,
	Crystals,
	MagicDust,
	QuestPoints,
	TrainingPoints
}
