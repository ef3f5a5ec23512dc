/*
 * Drives the crafting screen: the left list of level groups, the right scroll, the craft panel and
 * the crafted-item popup. The first instance subscribes to OnlineBuffer.OnItemCrafted in Awake and
 * initializes the scroll and the levels. Each enable refreshes both sides. Clicking a slot opens
 * ItemCraft for that item. sendCraft stores the index and asks ServerController, and when the
 * craft event fires, craftOK shows the item at craftIndex and refreshes everything.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemObjectsController : MonoBehaviour {

    public static ItemObjectsController Instance = null;

    public ItemLevelController[] itemLevels;
    public ItemCraft itemCraft;
    public RightScroll rightScroll;

    [Header("For crafted window")]
    public GameObject craftedWindow;
    public Image craftedItemIco;
    public Text craftedItemName;

    private bool isInited = false;

    private int curIndex;
    public int CurIndex { get { return curIndex; } }
    public int craftIndex;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // OnDestroy removes this handler, so it does not keep running after the object is
            // gone.
            OnlineBuffer.OnItemCrafted += craftOK;
            rightScroll.initScroll();
            foreach (var item in itemLevels)
            {
                item.initLevel();
            }
        }
    }

    void OnEnable()
    {
        resetAll();
    }

    void OnDestroy()
    {
        OnlineBuffer.OnItemCrafted -= craftOK;
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private int indexToLevelID(int id)
    {
        // Item levels start at 1, so this gives the matching index into itemLevels.
        return OnlineBuffer.Instance.itemsDB[id].itemLevel - 1;
    }

    public void showItemCraftPanel(int index)
    {
        rightScroll.gameObject.SetActive(false);
        itemCraft.gameObject.SetActive(true);
        // The old slot is cleared before the new one is highlighted, so the same item stays
        // highlighted.
        itemLevels[indexToLevelID(curIndex)].getSlot(curIndex).listItemState(false);
        itemLevels[indexToLevelID(index)].getSlot(index).listItemState(true);
        itemCraft.setItemCraft(OnlineBuffer.Instance.itemsDB[index]);
        // Saved last, so the next call clears the outline on this slot.
        curIndex = index;
    }

    private void setLeftSlots()
    {
        for (int i = 0; i < itemLevels.Length; i++)
        {
            itemLevels[i].updateItems();
        }
    }

    private void startInitRightPanel()
    {
        rightScroll.gameObject.SetActive(true);
        itemCraft.gameObject.SetActive(false);
        rightScroll.updateItems();
    }

    public void resetAll()
    {
        setLeftSlots();
        startInitRightPanel();
    }

    public void sendCraft(int index)
    {
        // Read by showCraftedWindow when the server's craft event arrives, so it must be set
        // before the request is sent.
        craftIndex = index;
        ServerController.Instance.RequestItemCraft(index);
    }

    private void craftOK()
    {
        showCraftedWindow();
        resetAll();
    }

    private void showCraftedWindow()
    {
        craftedWindow.SetActive(true);
        // Shows the item at craftIndex, which is the ID last passed to sendCraft.
        craftedItemIco.sprite = OnlineBuffer.Instance.itemsDB[craftIndex].ico;
        craftedItemName.text = OnlineBuffer.Instance.itemsDB[craftIndex].NameWithoutColor;
    }
}
