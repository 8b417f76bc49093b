using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The shop's treasure category, driven as the player's clicks drive it: resource packs bought with gems, and gems bought through billing.
public class ShopTests
{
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

            // 10% of the gold storage, at the game's gem price for that amount.
            int pack = maxGold / 10;
            int price = GlobalsModel.getGemsForResource(pack, false);
            Assert.True(price > 0 && price < gems);
            buyResourcePack(TID.TID_RESOURCE_PACK_GOLD_10);
            Assert.Equal(gold + pack, rm.getCurrentValue(EResource.GOLD));
            Assert.Equal(gems - price, rm.getCurrentValue(EResource.GEMS));

            // The full pack fills the storage and no more.
            gems = rm.getCurrentValue(EResource.GEMS);
            int fill = maxGold - rm.getCurrentValue(EResource.GOLD);
            buyResourcePack(TID.TID_RESOURCE_PACK_GOLD_FULL);
            Assert.Equal(maxGold, rm.getCurrentValue(EResource.GOLD));
            Assert.Equal(gems - GlobalsModel.getGemsForResource(fill, false), rm.getCurrentValue(EResource.GEMS));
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

    // The shop button opens the treasure category; the pack's cell is clicked and the confirmation accepted.
    static void buyResourcePack(TID pack)
    {
        GUIShopElement element = openTreasureAndFind(pack);
        Assert.IsType<GUIShopResourceElement>(element);
        element.click();
        GUIConfirmationDialog confirmation = Singleton<BothGUIManager>.Instance.getConfirmationDialog();
        Assert.True(confirmation.isVisible());
        confirmation.clickInAccept();
        Host.RunFrames(30, StartRun.FrameTime);
    }

    static void clickBillingElement(TID product)
    {
        GUIShopElement element = openTreasureAndFind(product);
        Assert.IsType<GUIShopBillingElement>(element);
        element.click();
        Host.RunFrames(30, StartRun.FrameTime);
    }

    static GUIShopElement openTreasureAndFind(TID tid)
    {
        GUIManager gui = Singleton<GUIManager>.Instance;
        if (!gui.getGUIShop().transform.parent.Find("GUIShopDialog").gameObject.activeSelf)
        {
            gui.showShop("Treasure");
            Host.RunFrames(30, StartRun.FrameTime);
        }
        Transform list = GameObject.Find("ShopCanvas/GUIShopDialog/Dialog/Categories/List").transform;
        return list.GetComponentsInChildren<GUIShopElement>().First(e => e.getData().getTID() == tid);
    }
}
