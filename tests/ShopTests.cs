using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The shop's treasure category, driven as the player's presses drive it: back and close, resource packs bought with gems, and gems bought through billing.
public class ShopTests
{
    const string Shop = "ShopCanvas/";

    [Fact]
    public void ResourcePacksAreBoughtWithGemsUpToTheStorage()
    {
        Village.Start();
        string dir = Application.persistentDataPath;
        try
        {
            ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
            int gems = rm.getCurrentValue(EResource.GEMS);
            int gold = rm.getCurrentValue(EResource.GOLD);
            int maxGold = rm.getMaxValue(EResource.GOLD);

            // The cells' page shows the player's gold, food and gems. Back returns from the treasure's cells to the categories; each
            // page's close leaves the village as it was.
            openTreasureAndFind(TID.TID_RESOURCE_PACK_GOLD_10);
            Assert.Equal(new[] { gold, rm.getCurrentValue(EResource.FOOD), gems }.Select(v => v.ToString()), counters());
            Village.Press(Shop + "GUIShopDialog/Dialog/Header/Back");
            Assert.True(Village.Shown(Shop + "GUIShop/Dialog/Categories/TreasureCategory"));
            Assert.False(Village.Shown(Shop + "GUIShopDialog"));
            Village.Press(Shop + "GUIShop/Dialog/Header/CloseButton");
            Assert.False(Village.Shown(Shop + "GUIShop") || Singleton<GUIManager>.Instance.isSomePopUpOpen());
            openTreasureAndFind(TID.TID_RESOURCE_PACK_GOLD_10);
            Village.Press(Shop + "GUIShopDialog/Dialog/Header/CloseButton");
            Assert.False(Village.Shown(Shop + "GUIShopDialog") || Singleton<GUIManager>.Instance.isSomePopUpOpen());
            Assert.Equal(gold, rm.getCurrentValue(EResource.GOLD));
            Assert.Equal(gems, rm.getCurrentValue(EResource.GEMS));

            // 10% of the gold storage, at the game's gem price for that amount.
            int pack = maxGold / 10;
            int price = GlobalsModel.getGemsForResource(pack, false);
            Assert.True(price > 0 && price < gems);
            buyResourcePack(TID.TID_RESOURCE_PACK_GOLD_10);
            Assert.Equal(gold + pack, rm.getCurrentValue(EResource.GOLD));
            Assert.Equal(gems - price, rm.getCurrentValue(EResource.GEMS));
            openTreasureAndFind(TID.TID_RESOURCE_PACK_GOLD_10);
            Assert.Equal(new[] { gold + pack, rm.getCurrentValue(EResource.FOOD), gems - price }.Select(v => v.ToString()), counters());

            // The full pack fills the storage and no more.
            gems = rm.getCurrentValue(EResource.GEMS);
            int fill = maxGold - rm.getCurrentValue(EResource.GOLD);
            buyResourcePack(TID.TID_RESOURCE_PACK_GOLD_FULL);
            Assert.Equal(maxGold, rm.getCurrentValue(EResource.GOLD));
            Assert.Equal(gems - GlobalsModel.getGemsForResource(fill, false), rm.getCurrentValue(EResource.GEMS));
            Assert.Empty(Village.Warnings);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void GemsAreBoughtOnlyWhenTheStoreTakesThePayment()
    {
        Village.Start();
        string dir = Application.persistentDataPath;
        try
        {
            ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
            int gems = rm.getCurrentValue(EResource.GEMS);
            BillingShopModel product = BaseModel<BillingShopModel>.getByTID(TID.TID_GEMS_PACK_1);

            // The billing stand-in answers unpaid: the purchase fails and no gems are given.
            clickBillingElement(TID.TID_GEMS_PACK_1);
            Assert.Equal(gems, rm.getCurrentValue(EResource.GEMS));

            StandInStore.ApproveNextPurchase(product.Name);
            clickBillingElement(TID.TID_GEMS_PACK_1);
            Assert.Equal(gems + product.Diamonds, rm.getCurrentValue(EResource.GEMS));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    // The shop button opens the treasure category; the pack's cell is pressed and the confirmation accepted.
    static void buyResourcePack(TID pack)
    {
        GUIShopElement element = openTreasureAndFind(pack);
        Assert.IsType<GUIShopResourceElement>(element);
        element.GetComponent<Button>().onClick.Invoke();
        Village.Press("BothGUIManager/GUIConfirmationDialog/Dialog/AcceptButton");
        Host.RunFrames(30, StartRun.FrameTime);
    }

    static void clickBillingElement(TID product)
    {
        GUIShopElement element = openTreasureAndFind(product);
        Assert.IsType<GUIShopBillingElement>(element);
        element.GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(30, StartRun.FrameTime);
    }

    // The texts of the shop's gold, food and gems counters.
    static string[] counters()
    {
        return new[] { "Gold", "Food", "Gems" }.Select(r => GameObject.Find(Shop + "GUIShopDialog/Dialog/Counters/" + r + "Counter/Text").GetComponent<TMPro.TextMeshProUGUI>().text).ToArray();
    }

    static GUIShopElement openTreasureAndFind(TID tid)
    {
        if (!Village.Shown(Shop + "GUIShopDialog"))
        {
            Village.Press("GUIManager/HUD/Buttons/ShopButton");
            Village.Press(Shop + "GUIShop/Dialog/Categories/TreasureCategory");
        }
        Transform list = GameObject.Find(Shop + "GUIShopDialog/Dialog/Categories/List").transform;
        return list.GetComponentsInChildren<GUIShopElement>().First(e => e.getData().getTID() == tid);
    }
}
