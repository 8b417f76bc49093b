/*
 * Drives the crown counter: the crown number, the league symbol for that crown count, and a badge
 * counting uncollected honor gem rewards. Start resolves the child objects by fixed paths and
 * subscribes to the battle-map load event. Each load then refreshes all three parts from the main
 * player. The two click handlers open dialogs by name.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Controls crown counter showed in the left top corner.
/// </summary>
public class GUICrownCounter : MonoBehaviour
{
    private Image _image;
    private TextMeshProUGUI _text;
    private GameObject _notificationBadge;
    private TextMeshProUGUI _notificationBadgeText;
    
    private void Start()
    {
        // Fixed child paths; the prefab must keep this hierarchy or Find returns null and the
        // GetComponent call throws.
        _text = transform.Find("Text/Text").GetComponent<TextMeshProUGUI>();
        _image = transform.Find("Symbol").GetComponent<Image>();

        _notificationBadge = transform.Find("RankingButton/NotificationBadge").gameObject;
        _notificationBadgeText = transform.Find("RankingButton/NotificationBadge/NotificationBadgeText").GetComponent<TextMeshProUGUI>();
        
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += sceneloaded;
    }

    protected virtual void sceneloaded()
    {
        changeValue();
        changeLeagueImage();
        updateNotificationBadge();
    }

    void changeValue()
    {
        int val = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();
        _text.text = val.ToString();
    }

    void changeLeagueImage()
    {
        int crowns = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();
        // The league sprite is chosen by the same crown count the text shows.
        LeaguesModel model = LeaguesModel.getByCrowns(crowns);
        
        _image.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(model.ExportName);
    }

    public void updateNotificationBadge()
    {
        int notificationBadgeNumbers = 0;

        Honor honor = Singleton<DataPersistent>.Instance.getMainPlayer().getHonor();

        int honorPoints = honor.getPoints();
        var list = BaseModel<HonorModel>.getAllExcelRows();
        
        // Rows are walked in the order getAllExcelRows returns, and the loop stops at the first
        // row whose Points is not below the player's points. For example, with 250 points and rows
        // at 100 (gems), 200 (not gems) and 300, only the first two are checked, and the badge
        // counts 1 if the first is uncollected.
        for (int i = 0; i < list.Count && honorPoints > list[i].Points; i++)
        {
            if (!list[i].IsGemsType)
            {
                continue;
            }
            
            // The row's Name is parsed as the honor index; a non-numeric name makes int.Parse
            // throw.
            if (!honor.isGemsPackCollectedHonorIndx(int.Parse(list[i].Name)))
            {
                notificationBadgeNumbers++;
            }
        }

        // At zero the badge is hidden and its old number is left in the text.
        if (notificationBadgeNumbers > 0)
        {
            _notificationBadge.SetActive(true);
            _notificationBadgeText.text = notificationBadgeNumbers.ToString();
        }
        else
        {
            _notificationBadge.SetActive(false);
        }
    }

    /// <summary>
    /// Open leagues dialog when clicked.
    /// </summary>
    public void clickInInfo()
    {
        Singleton<GUIManager>.Instance.openDialog("LeaguesDialog");
    }

    public void clickInRankingButton()
    {
        Singleton<GUIManager>.Instance.openDialog("RankDialog");
    }
}
