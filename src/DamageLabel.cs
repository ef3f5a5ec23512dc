/*
 * Shows floating combat text. SetText must store the string before Start, which writes it into
 * either a TextMesh on the UITop sorting layer or a UI Text. When dynamic is set, Start tweens the
 * label 30 units up, fades the Text's alpha to 0.5 over 3 seconds, and hides the object after 0.4
 * seconds, or 0.6 for crits.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class DamageLabel : MonoBehaviour {
    string InfoText;
    public bool Text3d;
    public bool dynamic = true;
    public MsgType currentType;
	// Use this for initialization
	void Start () {
        if (Text3d)
        {
            GetComponent<TextMesh>().text = InfoText;
            GetComponent<MeshRenderer>().sortingLayerName = "UITop";
        }
        else
            GetComponent<Text>().text = InfoText;
        if (dynamic)
        {
            Vector3 pos = transform.localPosition;
            pos.y += 30;
            float time = 0.4f;
            if (currentType == MsgType.Crit)
                time = 0.6f;
            transform.localPositionTo(time, pos);
            Color alpha = GetComponent<Text>().color;
            alpha.a = 0.5f;
            GoTweenConfig config = new GoTweenConfig().colorProp("color", alpha);
            Go.to(GetComponent<Text>(), 3, config);
            Invoke("Disable", time);
        }
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    public void SetColor(Color c)
    {
        if (Text3d) GetComponent<TextMesh>().color = c;
        else GetComponent<Text>().color = c;
    }
    public void Disable()
    {
        gameObject.SetActive(false);
    }
    public void SetText(string s)
    {
        InfoText = s;
    }
}
