/*
 * Marks a building on the clan-war island map by status: the status decides whether its child
 * circle rotates, which ClanWarIsland colour it takes, and whether it is shown. ClanWarIsland sets
 * the status and reads it back through getStatus.
 */
using UnityEngine;

public class ClanBuilding : MapObject {
    public int CityID;
    public int BuildingType;
    public GameObject CircleObject;

    CastleStatus CurrentStatus;

    public void UpdateBuilding () {
	
	}

	public CastleStatus getStatus(){
		return CurrentStatus;
	}


    public void SetStatus(CastleStatus status) {
        CurrentStatus = status;
        // If CircleObject has no CityCircle, only the stored status changes. Hidden leaves the
        // circle's colour as it was and just deactivates it.
        CityCircle cc = CircleObject.GetComponent<CityCircle>();
        if (cc != null) {
            if (CurrentStatus == CastleStatus.Captured) {
                cc.SetRotation(true);
                cc.SetColor(ClanWarIsland.Instance.CapturedColor);
                cc.gameObject.SetActive(true);
			} else if (CurrentStatus == CastleStatus.Enemy) {
                cc.SetRotation(false);
                cc.SetColor(ClanWarIsland.Instance.EnemyColor);
                cc.gameObject.SetActive(true);
            } else if (CurrentStatus == CastleStatus.UnderAttack) {
                cc.SetRotation(true);
                cc.SetColor(ClanWarIsland.Instance.AttackColor);
                cc.gameObject.SetActive(true);
            } else if (CurrentStatus == CastleStatus.Hidden) {
                cc.SetRotation(false);
                cc.gameObject.SetActive(false);
            }
        }
    }

    public override void OnPress() {
    }
}
