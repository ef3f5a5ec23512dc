/*
 * Displays one hero in a profile slot as an animated portrait at half scale, with class name and
 * level text. SetProfile activates and fills the portrait before it reads the portrait's child
 * skeleton animation. Hide clears both texts and the portrait.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Spine;
using Spine.Unity;



public class HeroProfileCard : MonoBehaviour {

    public Text ClassLabel;
    public Text LevelLabel;
    public HeroProfile profile;

    Vector3 HeroesScale = new Vector3(0.5f, 0.5f, 1);

    public void SetProfile(Hero h)
    {        
        profile.Activate();
        profile.SetScale(HeroesScale);
        // The third argument is true only for heroes with a RareLevel of 4 or higher.
        profile.UpdateProfile(h, Enums.ProfileType.Dynamic, h.RareLevel >= 4);
        SkeletonAnimation anim = profile.GetComponentInChildren<SkeletonAnimation>();
        anim.skeleton.SetSlotsToSetupPose();
        Debug.Log(anim.name);
        if (h != null)
        {
            ClassLabel.text = h.FullName;
        }
        LevelLabel.text = h.Level.ToString();
    }

    public void Hide()
    {
        profile.Hide();
        LevelLabel.text = string.Empty;
        ClassLabel.text = string.Empty;        
    }
    
    
}
