/// <summary>
/// Row for one billing shop entry: name, TID, text key, disabled flag, diamond amount, an integer
/// USD value, and icon and shop item export names.
/// </summary>
[System.Serializable]
public class BillingShopModel : BaseModel<BillingShopModel>
{
	public string Name;
	public TID TID;
	public string TIDName;
	public bool Disabled;
	public int Diamonds;
	public int USD;
	public string IconSWF;
	public string IconExportName;
	public string ShopItemExportName;

	public BillingShopModel () {}
}
