using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Inventory, crafting and chests: an item's bonus on a hero, one hero per item, four of a
// level make the next, chest prices.
public class ItemTests
{
    static bool Until(System.Func<bool> done) { return EngineHost.RunUntil(done, 10f); }

    static JObject Copy(int id)
    {
        return GameRun.Server.FindUser(ServerController.UserID).State["items"].Children<JObject>().First(c => (int)c["id"] == id);
    }

    // The inventory of the first hero card, as its inventory button opens it.
    static Hero OpenInventory()
    {
        HeroPanel.Instance.CardList[0].Press();
        ManagePanel.Instance.PressInventory();
        InventoryItems.Instance.ItemsCreate();
        return ManagePanel.Instance.CurrentCard.CurrentHero;
    }

    [Fact]
    public void PuttingOnAndTakingOffAnItemAddsAndRemovesItsBonus()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Hero hero = OpenInventory();
            int attack = hero.AttackPower;
            ClothContainer slot = Inventory.Instance.ClothContainers[1];
            InventoryItems.Instance.Select(InventoryItems.Instance.CardList[0].GetComponent<ListMember>());
            slot.OnDrop();
            Assert.True(Until(() => slot.CurrentItem != null));
            Assert.Equal((attack + 3).ToString(), Inventory.Instance.AttackPowerLabel.text);
            Assert.Equal("3", InventoryItems.Instance.CardList[0].GetComponent<ItemSlot>().Count.text);
            Assert.Equal(hero.ID, (int)Copy(slot.ServerID)["user_unit_id"]);
            Assert.Equal(2, (int)Copy(slot.ServerID)["slot"]);
            Assert.Equal(new[] { slot.CurrentItem.itemID }, hero.MyItemIDs);
            slot.ShowInfo();
            Assert.EndsWith(" 3", InfoWindow.Instance.Description.text);

            int copy = slot.ServerID;
            slot.Press();
            slot.PressClose();
            Assert.True(Until(() => slot.CurrentItem == null));
            Assert.Equal(attack.ToString(), Inventory.Instance.AttackPowerLabel.text);
            Assert.False(hero.ClothBonuses.ContainsKey(1));
            Assert.Empty(hero.MyItemIDs);
            Assert.Equal(0, (int)Copy(copy)["user_unit_id"]);
        }
    }

    [Fact]
    public void AnItemWornByAnotherHeroIsRefused()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            OpenInventory();
            Copy(5)["user_unit_id"] = 2;
            InventoryItems.Instance.Select(InventoryItems.Instance.CardList[1].GetComponent<ListMember>());
            Inventory.Instance.ClothContainers[1].OnDrop();
            WarningWindow warning = Interface.Instance.GetMessageWindow(1);
            Assert.True(Until(() => warning.gameObject.activeSelf));
            Assert.Equal("Эта вещь уже надета на одного из ваших героев.", warning.userInfoLabel.text);
            Assert.Null(Inventory.Instance.ClothContainers[1].CurrentItem);
            Assert.True(UIDRAGGER.Instance.CanSwithProfile);
        }
    }

    [Fact]
    public void FourItemsOfALevelMakeOneOfTheNext()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Interface.Instance.OpenItemsWindow();
            ItemObjectsController craft = ItemObjectsController.Instance;
            craft.rightScroll.items[0].itemPressed();
            Assert.True(craft.itemCraft.craftButton.interactable);
            craft.itemCraft.startCraft();
            Assert.True(Until(() => craft.craftedWindow.activeSelf));
            Assert.Equal("Great sword", craft.craftedItemName.text);
            Assert.Equal(0, OnlineBuffer.Instance.itemsDB[0].itemCount);
            Assert.Equal(1, OnlineBuffer.Instance.itemsDB[3].itemCount);
            Assert.Equal(new[] { 2, 3, 4 }, GameRun.Server.FindUser(ServerController.UserID).State["items"].Select(c => (int)c["item_id"]));

            craft.showItemCraftPanel(1);
            Assert.False(craft.itemCraft.craftButton.interactable);

            // After a scene change the destroyed window hears no craft.
            Assert.True(run.Reload());
            Assert.False(GameRun.CallsDestroyed(OnlineBuffer.OnItemCrafted));
        }
    }

    [Fact]
    public void ChestsCostDustOrCrystalsAndGiveTheirItems()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Interface.Instance.OpenChestShop();
            EngineHost.Step(0.05f);
            Assert.Null(Presses.Run("ChestCard[0].buyItemsPack"));
            ChestShop shop = (ChestShop)EngineHost.ActiveObjects(typeof(ChestShop))[0];
            // The carousel scrolls its chests round and keeps them apart.
            for (int i = 0; i < 150; i++) EngineHost.Step(0.05f);
            Assert.Equal(5, shop.chestsTransforms.Select(t => t.localPosition.x).Distinct().Count());
            ChestRewardController reward = shop.itemRewardWindow.GetComponent<ChestRewardController>();
            Assert.True(Until(() => reward.rewardPanel.activeSelf));
            Assert.Equal(50, (int)Player.Instance.MagicDust);
            Assert.InRange(reward.content.childCount, 1, 2);
            Assert.Equal(5 + reward.content.childCount, OnlineBuffer.Instance.itemsDB.Sum(i => i.itemCount));

            Assert.Null(Presses.Run("ChestCard[1].buyItemsPack"));
            Assert.True(Until(() => (int)Player.Instance.Crystals == 20));
            Assert.Null(Presses.Run("ChestCard[0].buyItemsPack"));
            Assert.True(Until(() => (int)Player.Instance.MagicDust == 0));
            Assert.Null(Presses.Run("ChestCard[0].buyItemsPack"));
            NeedResourceWindow need = (NeedResourceWindow)Interface.Instance.GetMessageWindow(5);
            Assert.True(need.gameObject.activeSelf);
            Assert.Equal("50", need.CountLabel.text);
            EngineHost.Step(0.5f);
            Assert.Equal(0, (int)GameRun.Server.FindUser(ServerController.UserID).State["user_model"]["magic_dust"]);
        }
    }
}
