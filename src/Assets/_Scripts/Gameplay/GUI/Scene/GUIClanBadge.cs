/*
 * Fills a clan badge from a ClanInfo and draws it either as UI (TextMeshProUGUI and Image fields)
 * or in the world (TextMeshPro and SpriteRenderer fields). setUp hides the icon and its parent
 * when there is no clan. Otherwise it builds three strings: a colored, localized tag, the plain
 * name, and both joined in an order set by _reverseNameAndTag. _isGUI then picks which branch
 * receives them. Each branch writes text only to fields that are assigned, shows or hides the
 * honor badge from ClanHonorModel, and colors the banner and symbol through ClanFlagModel. The
 * getters expose the world-space parts to other code.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

// it have a text that can show icon, name and/or tag of the clan
public class GUIClanBadge : MonoBehaviour
{
    /// <summary>
    /// When true, the joined text is name then tag; when false it is tag then name.
    /// </summary>
    public bool _reverseNameAndTag;

    [Header("GUI")]
    public TextMeshProUGUI _clanNameText;
    public TextMeshProUGUI _clanTagText;
    public GameObject _clanIcon;
    public Image _clanHonorImage;
    public Image _clanBannerImage;
    public Image _clanIconImage;

    [Header("World")]
    public TMPro.TextMeshPro _clanNameMeshText;
    public TMPro.TextMeshPro _clanTagMeshText;
    public SpriteRenderer _clanHonorSpriteRenderer;
    public SpriteRenderer _clanBannerSpriteRenderer;
    public SpriteRenderer _clanIconSpriteRenderer;

    /// <summary>
    /// When true, both text fields get the joined string; when false, the name field gets only the
    /// name and the tag field only the tag.
    /// </summary>
    public bool _nameAndTagInName = true;
    /// <summary>
    /// Selects setUpWithGUI (true) or setUpWithSpriteRenderer (false); the two field groups under
    /// the headers serve these two branches.
    /// </summary>
    public bool _isGUI = true;


    public void setUp(ClanInfo clanInfo)
    {
        // Looks up the child named "ClanIcon" only when the inspector left it unset; if no such
        // child exists, Find returns null and the .gameObject access throws.
        if (_clanIcon == null)
		{
            _clanIcon = transform.Find("ClanIcon").gameObject;
        }
        
        // An empty id counts as no clan, the same as null. Hiding the parent as well as the icon
        // takes the whole badge off screen.
        if (clanInfo == null || string.IsNullOrEmpty(clanInfo.id))
        {
            _clanIcon.transform.parent.gameObject.SetActive(false);
            _clanIcon.SetActive(false);
        }
        else
        {
			_clanIcon.transform.parent.gameObject.SetActive(true);
			_clanIcon.SetActive(true);

            string tag = string.Empty;
            string name = string.Empty;
            string togetherText = string.Empty;

            // The tag is wrapped in TextMeshPro rich-text color tags, so it renders in a fixed
            // color wherever it is shown, including inside the joined text.
            tag += "<color=#B77AC9FF>";
            tag += TextModel.findByNameAndReplaceLbs(TID.TID_TAG_TEXT,
                new KeyValuePair<string, string>("<current>", clanInfo.tag));
            tag += "</color>";

            name += clanInfo.name;

            // For example, with tag text T and name "Wolves", the default order gives
            // "<color=…>T</color> Wolves" and the reversed order gives "Wolves
            // <color=…>T</color>".
            if (!_reverseNameAndTag)
            {
                togetherText = tag + " " + name;
            }
            else
            {
                togetherText = name + " " + tag;
            }

            if (_isGUI)
            {
                setUpWithGUI(clanInfo, name, tag, togetherText);
            }
            else
            {
                setUpWithSpriteRenderer(clanInfo, name, tag, togetherText);
            }
        }
    }

    private void setUpWithGUI(ClanInfo clanInfo, string nameText, string tagText, string togetherText)
    {
        if (_nameAndTagInName)
        {
            if (_clanNameText != null)
            {
                _clanNameText.text = togetherText;
            }
            if (_clanTagText != null)
            {
                _clanTagText.text = togetherText;
            }
        }
        else
        {
            if (_clanNameText != null)
            {
                _clanNameText.text = nameText;
            }
            if (_clanTagText != null)
            {
                _clanTagText.text = tagText;
            }
        }

        // A null model means this honor value has no badge, so the image is hidden instead of
        // keeping a stale sprite.
        ClanHonorModel honorModel = ClanHonorModel.getHonorModel(clanInfo.honor);
        if (honorModel != null)
        {
            _clanHonorImage.gameObject.SetActive(true);
            _clanHonorImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(honorModel.LevelBadgeExportName);
            // Resizes the image to the sprite's pixel size before it is positioned.
            _clanHonorImage.SetNativeSize();

            // Only Y is set, so X and Z become 0. For example, OffsetY 10, a world Y scale of 0.5
            // and a parent Y scale of 2 give a local Y of 10 × 0.5 / 2 = 2.5.
            _clanHonorImage.transform.localPosition = Vector3.up * honorModel.OffsetY * _clanHonorImage.transform.lossyScale.y / _clanIcon.transform.parent.localScale.y;
        }
        else
        {
            _clanHonorImage.gameObject.SetActive(false);
        }

        _clanBannerImage.color = ClanFlagModel.getColor(clanInfo.iconBannerColor);
        // The UI branch takes the symbol sprite from ClanFlagModel directly. The world branch
        // below resolves it through ExportName in the big-map sprite cache.
        _clanIconImage.sprite = ClanFlagModel.getIconUI(clanInfo.iconSymbol);
        _clanIconImage.color = ClanFlagModel.getColor(clanInfo.iconSymbolColor);
    }

    private void setUpWithSpriteRenderer(ClanInfo clanInfo, string nameText, string tagText, string togetherText)
    {
        if (_nameAndTagInName)
        {
            if (_clanNameMeshText != null)
            {
                _clanNameMeshText.text = togetherText;
            }
            if (_clanTagMeshText != null)
            {
                _clanTagMeshText.text = togetherText;
            }
        }
        else
        {
            if (_clanNameMeshText != null)
            {
                _clanNameMeshText.text = nameText;
            }
            if (_clanTagMeshText != null)
            {
                _clanTagMeshText.text = tagText;
            }
        }

        ClanHonorModel honorModel = ClanHonorModel.getHonorModel(clanInfo.honor);
        if (honorModel != null)
        {
            _clanHonorSpriteRenderer.gameObject.SetActive(true);
            // World sprites come from the big-map cache and skip the native-size step used for UI
            // images.
            _clanHonorSpriteRenderer.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getBigMapSprite(honorModel.LevelBadgeExportName);

            // Uses the same offset formula as the UI branch, with the renderer's own world Y
            // scale.
            _clanHonorSpriteRenderer.transform.localPosition = Vector3.up * honorModel.OffsetY * _clanHonorSpriteRenderer.transform.lossyScale.y / _clanIcon.transform.parent.localScale.y;
        }
        else
        {
            _clanHonorSpriteRenderer.gameObject.SetActive(false);
        }

        _clanBannerSpriteRenderer.color = ClanFlagModel.getColor(clanInfo.iconBannerColor);
        _clanIconSpriteRenderer.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getBigMapSprite(ClanFlagModel.getByIcon(clanInfo.iconSymbol).ExportName);
        _clanIconSpriteRenderer.color = ClanFlagModel.getColor(clanInfo.iconSymbolColor);
    }

    /// <summary>
    /// These getters return the inspector-assigned renderers and text as they are, even when setUp
    /// hid them or was never called.
    /// </summary>
    public SpriteRenderer getClanHonorSpriteRenderer()
    {
        return _clanHonorSpriteRenderer;
    }

    public SpriteRenderer getClanBannerSpriteRenderer()
    {
        return _clanBannerSpriteRenderer;
    }

    public SpriteRenderer getClanIconSpriteRenderer()
    {
        return _clanIconSpriteRenderer;
    }

    public TMPro.TextMeshPro getClanTagMeshText()
    {
        return _clanTagMeshText;
    }
}
