/*
 * Fills one row of the league list from a LeaguesModel: icon, name, minimum crowns and the
 * rewards, with a reward shown only when its amount is positive. updateData marks the row as the
 * player's current league by greying its background.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GUILeagueInfo : MonoBehaviour {

    public void init(LeaguesModel model)
    {
        Image icon = transform.Find("Icon").GetComponent<Image>();
        icon.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(model.ExportName);
        TextMeshProUGUI text = transform.Find("Name").GetComponent<TextMeshProUGUI>();
        text.text = TextModel.findByNameAndReplaceLbs(model.LeagueName);
        text = transform.Find("CrownAmount").GetComponent<TextMeshProUGUI>();
        text.text = model.MinCrownReq.ToString();

        // Each of the five reward rows follows the same rule. A positive amount fills
        // Resources/<Row>/Amount, and zero or a negative amount deactivates the whole row. Nothing
        // here re-activates a row, so init expects a freshly created instance.
        if (model.GoldFoodReward > 0)
        {
            text = transform.Find("Resources/GoldFoodReward/Amount").GetComponent<TextMeshProUGUI>();
            text.text = "" + model.GoldFoodReward;
        }
        else
        {
            transform.Find("Resources/GoldFoodReward").gameObject.SetActive(false);
        }
        if (model.FoodReward > 0)
        {
            text = transform.Find("Resources/FoodReward/Amount").GetComponent<TextMeshProUGUI>();
            text.text = "" + model.FoodReward;
        }
        else
        {
            transform.Find("Resources/FoodReward").gameObject.SetActive(false);
        }
        if (model.GoldReward > 0)
        {
            text = transform.Find("Resources/GoldReward/Amount").GetComponent<TextMeshProUGUI>();
            text.text = "" + model.GoldReward;
        }
        else
        {
            transform.Find("Resources/GoldReward").gameObject.SetActive(false);
        }
        if (model.StoneReward > 0)
        {
            text = transform.Find("Resources/StonesReward/Amount").GetComponent<TextMeshProUGUI>();
            text.text = "" + model.StoneReward;
        }
        else
        {
            transform.Find("Resources/StonesReward").gameObject.SetActive(false);
        }
        if (model.GemsReward > 0)
        {
            text = transform.Find("Resources/GemsReward/Amount").GetComponent<TextMeshProUGUI>();
            text.text = "" + model.GemsReward;
        }
        else
        {
            transform.Find("Resources/GemsReward").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The parameter defaults to false, so a call with no argument resets the background to white;
    /// GUILeaguesDialog uses this to clear the previous league's highlight.
    /// </summary>
    public void updateData(bool selected = false)
    {
        if (selected)
        {
            transform.Find("BG").GetComponent<Image>().color = Color.gray;
        }
        else
        {
            transform.Find("BG").GetComponent<Image>().color = Color.white;
        }
    }
}
