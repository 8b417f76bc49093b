// "Not enough gems" popup: GUIManager.showGemDialog() opens it; its button leads to the shop page that sells gems.
public class GUIGemsDialog : GUIDialog
{
    public string _shopCategory = "Treasure";

    protected override void Awake()
    {
        base.Awake();
        GUIManager.Instance.setGemDialog(this);
    }

    public void clickInGoToShop()
    {
        hide();
        GUIManager.Instance.showShop(_shopCategory);
    }

    public void clickInClose()
    {
        hide();
    }
}
