/*
 * Shows a hero item as a floating icon that follows the mouse while it is active. init caches the
 * child widgets, updateInfo fills them from a HeroItem, and startDragging and finishDragging show
 * and hide the icon.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIDraggableItem : MonoBehaviour
{

    private Transform _transform;

    private Vector3 _tempPosition;
    private float _timeToStart;
    private float _timeToStartDrag;
    private float _timeStand;
    private bool _cancelDragging;

    private TextMeshProUGUI _level;
    private TextMeshProUGUI _levelShadow;
    private Image _backGround;
    private Image _graphic;

    public void init()
    {
        _transform = transform;
        // The Image on the root is hidden, and then the field is pointed at the "Background"
        // child, which is the image that updateInfo fills from here on.
        _backGround = GetComponent<Image>();
        _backGround.enabled = false;

        _backGround = transform.Find("Background").GetComponent<Image>();
        _graphic = transform.Find("Graphic").GetComponent<Image>();
        _level = transform.Find("Texts/Level/Text").GetComponent<TextMeshProUGUI>();
        _levelShadow = transform.Find("Texts/Level/Shadow").GetComponent<TextMeshProUGUI>();
    }

    public void updateInfo(HeroItem heroItem)
    {
        // The quality sprite path uses the item type in lower case followed by "Q". A type of Rare
        // loads gui/Dialogs/Items/Qualities/rareQ.
        string path = "gui/Dialogs/Items/Qualities/" + heroItem.heroItemModel.ItemType.ToLower() + "Q";
        Sprite img = Resources.Load<Sprite>(path);
        _backGround.sprite = img;

        path = "items/inventoryItems/" + heroItem.heroItemModel.ExportName;
        img = Resources.Load<Sprite>(path);
        _graphic.sprite = img;
        // SetNativeSize resizes the graphic to the pixel size of the sprite that was just loaded.
        _graphic.SetNativeSize();

        string text;

        text = heroItem.heroItemModel.HeroLevelReq.ToString();
        
        _levelShadow.text = text;
        _level.text = text;
    }

    public void startDragging( Vector3 position)
    {
        _transform.position = position;
        _transform.position = Input.mousePosition;
        gameObject.SetActive(true);
    }

    public void finishDragging()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// While the object is active, Update moves it to the mouse on every frame, so a position set
    /// here lasts only until the next Update.
    /// </summary>
    public void setPosition(Vector3 position)
    {
        _transform.position = position;
    }

    /// <summary>
    /// Unity calls Update only while the GameObject is active, so the icon follows the mouse only
    /// between startDragging and finishDragging.
    /// </summary>
    private void Update()
    {
        _transform.position = Input.mousePosition;
    }
}
