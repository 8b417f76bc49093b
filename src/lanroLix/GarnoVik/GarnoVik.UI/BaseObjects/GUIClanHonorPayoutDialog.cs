// The clans' honour payout dialog: the same league table as GUIHonorPayoutDialog, but each row shows the clan payout of its rank range.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GUIClanHonorPayoutDialog : GUIHonorPayoutDialog
{
    protected override void Awake()
    {
        base.Awake();

        Transform list = this.transform.Find("Dialog/Content/Bot/Scroll/UIList");
        List<HonorPayoutModel> models = HonorPayoutModel.getAllExcelRows();
        for (int i = 0; i < models.Count && i < list.childCount; i++)
        {
            list.GetChild(i).Find("HonorAmount").GetComponent<TextMeshProUGUI>().text = models[i].ClanHonorPayout.ToString();
        }
    }
}
