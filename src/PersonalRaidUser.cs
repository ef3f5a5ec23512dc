/*
 * Holds one raid participant: the RushUser and a fixed-size Hero array filled in order. Build it
 * with the chained setters, calling setHeroesCount before addUnit, or replace the array at once
 * with SetAllUnits; sortHeores and getUnit read that same array.
 */
using System.Collections.Generic;
using UnityEngine;

public class PersonalRaidUser
{
	private RushUser user;
	private Hero[] userHeroes;
    private int curUnitIndex = 0;

	public PersonalRaidUser(){}
	public PersonalRaidUser setUser(RushUser user)
	{
		this.user = user;
		return this;
	}
	public PersonalRaidUser setHeroesCount(int count)
	{
		userHeroes = new Hero[count];
		return this;
	}
	public Hero[] GetAllUnits()
	{
		return userHeroes;
	}
    public void SetAllUnits(List<Hero> Units)
    {
        userHeroes = Units.ToArray();
    }
	public RushUser User
	{
		get
		{
			return user;
		}
	}
    public void addUnit(Hero hero)
    {
        // Writes to the next free slot, so adding more heroes than the count given to
        // setHeroesCount throws IndexOutOfRangeException.
        userHeroes[curUnitIndex] = hero;
        curUnitIndex++;
    }
    public void sortHeores()
    {
        System.Array.Sort(userHeroes);
    }
    public Hero getUnit(int index)
    {
        return userHeroes[index];
    }
}
