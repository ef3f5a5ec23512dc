/*
 * Holds a named downloadable resource, with its URL and a texture that can be loaded later, and a
 * public player record whose stats are anti-cheat obscured integers.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class Resource
{
    public string ResourceName;
    public string URL;
    public UnityEngine.Texture2D Texture;

    public Resource(string resorce_name, string path)
    {
        ResourceName = resorce_name;
        URL = path;
    }
}

public class PublicUser
{
	public ObscuredInt TeamPower;
	public ObscuredInt TeamLevel;
	public ObscuredInt FactionID;
	public ObscuredInt Expirience;
	public ObscuredInt Level;
	public ObscuredInt Glory;
	public ObscuredInt LeagueID;
	public ObscuredInt UserID;
    private string user_name = "Player";

    public string UserName
    {
        get
        {
            return user_name;
        }

        // Null or empty names fall back to "Player", so UserName never returns null or empty;
        // whitespace-only names are kept as given.
        set
        {
            if (value != null && value.Length > 0)
            {
               user_name = value;
            }
            else
            {
                user_name = "Player";
            }
        }
    }
}
