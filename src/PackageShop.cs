/*
 * Runs a horizontal list of four package cards through the MemberList base. Start sets the layout
 * and loads the cards, and each enable reloads them and resets their selection. A press raycasts
 * the UI under the pointer. If a package card is hit, that card is pressed and the others are
 * reset. Then a "Button"-tagged hit buys the package and jumps the button; otherwise the card
 * itself jumps.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class PackageShop : MemberList {
  public static PackageShop Instance;

  public float RightOffset = 0.0f;

  public Vector3 Top = new Vector3(0.0f, 83.0f, 0.0f);
  public float CardOffset = 44.0f;
  public int VisibleMembers = 3;
  int ListSize = 4;

  void Awake() {
    // Only the first instance is stored; later ones run but are not reachable through Instance.
    if (PackageShop.Instance == null) {
        PackageShop.Instance = this;
    }
  }

  void Start () {
    SetParametersHorizontal(Top, CardOffset, VisibleMembers);
    SetRightOffset(RightOffset);

    // Load data
    UpdateList();
    UpdateWindow();
  }

  public void OnScroll(Vector2 dir) {
    OnScroll(dir, ListSize);
  }

  void OnEnable() {
    UpdateList();
    UpdateWindow();
    // -1 is passed as the id to keep, so every card whose instance id differs from it is reset.
    ResetOther(-1);
  }

  public void OnPress() {
    if (IsAllowPress()) {
        var btn = GetSelectedButton();
        var pnl = GetSelectedPanel();
        if (pnl != null) {
            pnl.GetComponent<ListMember>().Press();
            ResetOther(pnl.GetComponent<PackageCard>().GetInstanceID());

            // Both raycasts use the same pointer position, so a buy needs the pointer over a card
            // and a tagged button at once.
            if (btn != null) {
                pnl.GetComponent<PackageCard>().PressBuy();
                btn.GetComponent<ActionButton>().Jump(1.1f, 0.3f);
            } else {
                // Both branches call Jump on an ActionButton fetched from the hit object, so one
                // must be attached there.
                pnl.GetComponent<ActionButton>().Jump(1.05f, 0.5f);
            }
        }
    }
  }

  public void ResetOther(int code) {
    foreach (var obj in CardList) {
        var pkg = (PackageCard)obj;
        pkg.TryReset(code);
    }
  }

  GameObject GetSelectedButton() {
    var raycaster = new PointerEventData(EventSystem.current);
    raycaster.position = Input.mousePosition;

    var results = new List<RaycastResult>();
    EventSystem.current.RaycastAll(raycaster, results);

    // The first result tagged "Button" wins, in the order RaycastAll returns them.
    foreach (var ray in results) {
      if (ray.gameObject.tag == "Button") {
        return ray.gameObject;
      }
    }
    return null;
  }

    GameObject GetSelectedPanel()
    {
        var raycaster = new PointerEventData(EventSystem.current);
        raycaster.position = Input.mousePosition;

        var results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(raycaster, results);

        foreach (var ray in results) {
            if (ray.gameObject.GetComponent<PackageCard>()) {
                return ray.gameObject;
            }
        }
        return null;
    }

  void UpdateList() {
    Load(ListSize);
  }

  void UpdateWindow() {
      
  }
}
