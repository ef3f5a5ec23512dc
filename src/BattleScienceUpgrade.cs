/*
 * Stores a skill ID and a learned flag; SetSkill assigns the ID, and OnPress does nothing.
 */
using UnityEngine;

public class BattleScienceUpgrade : MonoBehaviour
{
    public int SkillID;
    public bool Learned;

	void Start ()
    {	
	}
	
	void Update ()
    {
	
	}
    void SetSkill(int id)
    {
        SkillID = id;
    }

    void OnPress()
    {
    }
}
