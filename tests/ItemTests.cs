using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// The shop's shields and the item inventory, driven as the player's clicks drive them; what the server keeps shows at a second start.
public class ItemTests
{
    static ResourceManager resources()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
    }

    static string text(string path)
    {
        return GameObject.Find(path).GetComponent<TextMeshProUGUI>().text;
    }

    [Fact]
    public void ShieldsBoughtForGemsAddTheirTimeAndTooFewGemsOpenTheGemsDialog()
    {
        Assert.True(Village.Port > 0);
        string data = Village.TempDataDir();
        Village.Start(data);
        Assert.Equal("No shield", text("HUD/ShieldCounter/Text"));
        int gems = resources().getCurrentValue(EResource.GEMS);

        GUIShopElement[] cells = openShields();
        Assert.Equal(new[] { "Shield 1 day", "Shield 2 days", "Shield 7 days" }, cells.Select(c => c.transform.Find("Header/Text").GetComponent<TextMeshProUGUI>().text));
        buy(cells[0]);
        Assert.Contains("Shield added: 1d", Village.Messages());
        Assert.Equal("23h 59m", text("HUD/ShieldCounter/Text").Substring(0, 7));
        buy(openShields()[1]);
        Assert.StartsWith("2d 23h", text("HUD/ShieldCounter/Text"));
        Assert.Equal(gems - 250, resources().getCurrentValue(EResource.GEMS));

        buy(openShields()[2]);
        Assert.True(Village.Shown("BuildingDialogs/GUIGemsDialog"));
        Assert.StartsWith("2d 23h", text("HUD/ShieldCounter/Text"));
        Assert.False(Village.ChecksFailed(), string.Join("\n", Village.Warnings));

        Village.Start(data);
        Assert.StartsWith("2d 23h", text("HUD/ShieldCounter/Text"));
        Assert.Equal(gems - 250, resources().getCurrentValue(EResource.GEMS));
    }

    static GUIShopElement[] openShields()
    {
        Singleton<GUIManager>.Instance.showShop("Shield");
        Host.RunFrames(30, StartRun.FrameTime);
        return GameObject.Find("ShopCanvas/GUIShopDialog/Dialog/Categories/List").GetComponentsInChildren<GUIShopShieldElement>();
    }

    static void buy(GUIShopElement cell)
    {
        cell.click();
        Village.Press("BothGUIManager/GUIConfirmationDialog/Dialog/AcceptButton");
        Host.RunFrames(30, StartRun.FrameTime);
    }
}
