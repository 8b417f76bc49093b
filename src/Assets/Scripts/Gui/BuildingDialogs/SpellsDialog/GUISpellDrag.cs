using UnityEngine;
using UnityEngine.UI;

// The picture of the spell that follows the pointer while it is dragged between the spell book and the battle slots.
public class GUISpellDrag : MonoBehaviour
{
    GUISpellSelection _spellSelection;
    Transform _transform;
    Image _graphic;

    public void init(GUISpellSelection spellSelection)
    {
        _spellSelection = spellSelection;
        _transform = transform;
        _graphic = transform.Find("Graphic").GetComponent<Image>();
    }

    public void updateData(SpellModel model)
    {
        _graphic.sprite = model.getUISprite();
    }

    public void startDragging(Vector3 position)
    {
        _transform.position = position;
        gameObject.SetActive(true);
    }

    public void finishDragging()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (_spellSelection.isDragging())
        {
            _transform.position = Input.mousePosition;
        }
    }
}
