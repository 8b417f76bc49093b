/*
 * Popup that holds one GUIConfirmationDialogInfo at a time. open stores the info, samples its two
 * number callbacks and shows the dialog. updateData writes the header, body and button amount from
 * that info. Update polls the callbacks every frame and redraws only when a number has changed.
 * Either click clears the info and hides the dialog before running the chosen callback. Awake
 * finds the child texts by fixed paths and registers the dialog with BothGUIManager.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

// Yes/no popup shared by the whole game; BothGUIManager opens it with a GUIConfirmationDialogInfo.
public class GUIConfirmationDialog : GUIDialog
{
    public delegate void AcceptButton();
    public delegate void CancelButton();

    /// <summary>
    /// Label key in mainTextParameters; its value is replaced by the latest number from
    /// methodUpdateText.
    /// </summary>
    private const string NUMBER_TO_UPDATE = "<numberToUpdate>";

    private TextMeshProUGUI _headerText;
    private TextMeshProUGUI _mainText;
    private TextMeshProUGUI _amountText;
    private GameObject _cancelButton;
    private GUIConfirmationDialogInfo _info;
    /// <summary>
    /// The last numbers drawn; Update compares fresh values against them to decide whether to
    /// redraw.
    /// </summary>
    private int _shownNumber;
    private int _shownAmount;

    protected override void Awake()
    {
        // A missing child leaves its field null, and updateData then skips that text.
        _headerText = findText("Dialog/Header/Text/Text");
        _mainText = findText("Dialog/MainText");
        _amountText = findText("Dialog/AcceptButton/Amount");
        Transform cancel = transform.Find("Dialog/CancelButton");
        _cancelButton = cancel != null ? cancel.gameObject : null;
        base.Awake();
        BothGUIManager.Instance.setConfirmationDialog(this);
    }

    private TextMeshProUGUI findText(string path)
    {
        Transform t = transform.Find(path);
        return t != null ? t.GetComponent<TextMeshProUGUI>() : null;
    }

    public void open(GUIConfirmationDialogInfo info)
    {
        _info = info;
        // Both numbers are sampled before show(true), so they are set before the dialog appears;
        // without a callback they stay 0.
        _shownNumber = info.updateText && info.methodUpdateText != null ? info.methodUpdateText() : 0;
        _shownAmount = info.buttonAmountMethod != null ? info.buttonAmountMethod() : 0;
        if (_cancelButton != null)
        {
            _cancelButton.SetActive(!info.oneButton);
        }
        show(true);
    }

    public override void updateData()
    {
        if (_info == null)
        {
            return;
        }
        if (_headerText != null)
        {
            _headerText.text = TextModel.findByNameAndReplaceLbs(_info.headerText, _info.headerParameters.ToArray());
        }
        if (_mainText != null)
        {
            _mainText.text = TextModel.findByNameAndReplaceLbs(_info.mainText, mainParameters());
        }
        if (_amountText != null)
        {
            _amountText.gameObject.SetActive(_info.buttonAmountMethod != null);
            _amountText.text = _shownAmount.ToString();
        }
    }

    private KeyValuePair<string, string>[] mainParameters()
    {
        // ToArray copies, so the replacement never changes the info's list. Example:
        // ("<numberToUpdate>", "0") with _shownNumber 12 becomes ("<numberToUpdate>", "12").
        KeyValuePair<string, string>[] parameters = _info.mainTextParameters.ToArray();
        if (_info.updateText && _info.methodUpdateText != null)
        {
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].Key == NUMBER_TO_UPDATE)
                {
                    parameters[i] = new KeyValuePair<string, string>(NUMBER_TO_UPDATE, _shownNumber.ToString());
                }
            }
        }
        return parameters;
    }

    // The cost of finishing now falls as time goes: keep the shown numbers current.
    private void Update()
    {
        if (_info == null)
        {
            return;
        }
        // Without a callback the shown value is kept, so it never triggers a redraw.
        int number = _info.updateText && _info.methodUpdateText != null ? _info.methodUpdateText() : _shownNumber;
        int amount = _info.buttonAmountMethod != null ? _info.buttonAmountMethod() : _shownAmount;
        if (number != _shownNumber || amount != _shownAmount)
        {
            _shownNumber = number;
            _shownAmount = amount;
            updateData();
        }
    }

    public void clickInAccept()
    {
        // The info is taken before close clears it, and the callback runs after hide, so a
        // callback that opens the dialog again with new info keeps it open.
        GUIConfirmationDialogInfo info = _info;
        close();
        if (info != null && info.acceptMethod != null)
        {
            info.acceptMethod();
        }
    }

    public void clickInCancel()
    {
        GUIConfirmationDialogInfo info = _info;
        close();
        if (info != null && info.cancelMethod != null)
        {
            info.cancelMethod();
        }
    }

    private void close()
    {
        _info = null;
        hide();
    }
}
