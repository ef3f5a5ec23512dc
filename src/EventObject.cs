/*
 * Map marker for a game event. SetEvent stores the event data and its id. A press publishes the
 * selection to MainController's statics, then opens the trade window for Exchange, or asks the
 * server for the siege enemy and opens the battle window for Siege; other types do nothing. The
 * sorting helpers target the Spine mesh when EventAnimation is set and the object's own
 * SpriteRenderer otherwise.
 */
using UnityEngine;
using Spine.Unity;
using CodeStage.AntiCheat.ObscuredTypes;

public class EventObject : MapObject
{
    public TypeOfEvent Type;
    public int EventID;

    private GameEvent CurrentEvent;

    public SkeletonAnimation EventAnimation;

    public override void OnPress()
    {
        if (Type == TypeOfEvent.Exchange)
        {
            MainController.SelectedEventID = EventID;
            MainController.CurrentEvent = CurrentEvent;
            Interface.Instance.OpenTradeWindow();
        }
        else if (Type == TypeOfEvent.Siege)
        {
            MainController.SelectedEventID = EventID;
            MainController.CurrentEvent = CurrentEvent;
            ServerController.Instance.GetSiegeEnemy(EventID);
            Interface.Instance.OpenBattleEventWindow();
        }
    }

    public void SetEvent(GameEvent data)
    { 
        CurrentEvent = data;
        // Overwrites any EventID set in the inspector with the event's DynamicID.
        EventID=data.DynamicID;
    }

    public void Remove()
    {
        gameObject.SetActive(false);
        // The object is deactivated before being passed to Storage.DestroyThis.
        Storage.DestroyThis(gameObject);
    }


   public void SetSortingLayer(int id)
    {
        if (EventAnimation!=null)
        {
        
           MeshRenderer m= EventAnimation.gameObject.GetComponent<MeshRenderer>();
           m.sortingLayerID = id;
        }
        else
        {
        SpriteRenderer r=GetComponent<SpriteRenderer>();
        r.sortingLayerID = id;
    	}
    }


   public void SetSortingOrder(int id)
   {
       if (EventAnimation != null)
       {
           MeshRenderer m = EventAnimation.gameObject.GetComponent<MeshRenderer>();
           m.sortingOrder = id;
       }
       else
       {
           SpriteRenderer r = GetComponent<SpriteRenderer>();
           r.sortingOrder = id;
       }
   }
}
