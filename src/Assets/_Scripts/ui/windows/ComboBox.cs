using UnityEngine;

// A drop-down list for the immediate-mode debug windows: a button that shows the chosen entry and, when pressed, opens the list under it.
public class ComboBox
{
    private Rect _rect;
    private GUIContent _buttonContent;
    private GUIContent[] _listContent;
    private string[] _listTexts;
    private GUIStyle _boxStyle;
    private bool _isOpen;
    private int _selectedItemIndex;

    public ComboBox(Rect rect, GUIContent buttonContent, GUIContent[] listContent, string buttonStyle, string boxStyle, GUIStyle listStyle)
    {
        _rect = rect;
        _buttonContent = buttonContent;
        _listContent = listContent;
        _boxStyle = boxStyle;
        _listTexts = new string[listContent.Length];
        for (int i = 0; i < listContent.Length; i++)
        {
            _listTexts[i] = listContent[i].text;
        }
    }

    // Set from outside, the new entry shows on the button after forceToUpdate().
    public int SelectedItemIndex
    {
        get { return _selectedItemIndex; }
        set { _selectedItemIndex = value; }
    }

    public void forceToUpdate()
    {
        _isOpen = false;
        if (_selectedItemIndex >= 0 && _selectedItemIndex < _listContent.Length)
        {
            _buttonContent = _listContent[_selectedItemIndex];
        }
    }

    // Draws the control (call from OnGUI) and returns the index chosen so far.
    public int Show()
    {
        if (GUI.Button(_rect, _buttonContent.text))
        {
            _isOpen = !_isOpen;
        }

        if (_isOpen)
        {
            Rect listRect = new Rect(_rect.x, _rect.y + _rect.height, _rect.width, _rect.height * _listContent.Length);
            GUI.Box(listRect, string.Empty, _boxStyle);
            int newIndex = GUI.SelectionGrid(listRect, _selectedItemIndex, _listTexts, 1);
            if (newIndex != _selectedItemIndex)
            {
                _selectedItemIndex = newIndex;
                forceToUpdate();
            }
        }
        return _selectedItemIndex;
    }
}
