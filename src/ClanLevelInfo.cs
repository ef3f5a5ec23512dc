 /// <summary>
 /// Per-level clan data: experience threshold, member and co-leader caps, and training, quest and
 /// tax bonuses.
 /// </summary>
 public class ClanLevelInfo
{
	
	public int level;
	public int exp_limit;
	public int max_members;
	public int coleader_count;
	public float bonus_training_points;
	public float quest_point_limit;
	public float tax_bonus_leader;
	public float tax_bonus_coleader;
	public float tax_bonus_member;
	
}
