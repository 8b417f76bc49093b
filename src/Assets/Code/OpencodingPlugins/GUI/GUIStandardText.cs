/*
 * Finds the TextMeshPro label under the child named Text and sets its string when found.
 */
using TMPro;
using UnityEngine;

public class GUIStandardText : MonoBehaviour
{
    public TextMeshProUGUI _text;

    void Awake()
    {
        _text = transform.Find("Text").GetComponentInChildren<TextMeshProUGUI>();
    }

    public void setText(string text)
    {
        if (_text != null)
            _text.text = text;
    }
}
