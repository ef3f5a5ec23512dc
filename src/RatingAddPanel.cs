using UnityEngine;
using UnityEngine.UI;



public class RatingAddPanel : MonoBehaviour {

    public static RatingAddPanel Instance;

    

	/// <summary>
	/// Each new instance replaces the last one in Instance.
	/// </summary>
	void Awake()
    {
        Instance = this;
    }

	// Update is called once per frame
	void Update () {
	
	}
}
