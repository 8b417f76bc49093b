using System.Collections.Generic;

// What a GUIConfirmationDialog asks: header and body texts with their <label> replacements, the buttons and what they do.
public class GUIConfirmationDialogInfo
{
    public delegate int AmountMethod();

    public TID headerText = TID.TID_NONE;
    public TID mainText = TID.TID_NONE;
    public List<KeyValuePair<string, string>> headerParameters = new List<KeyValuePair<string, string>>();
    public List<KeyValuePair<string, string>> mainTextParameters = new List<KeyValuePair<string, string>>();

    // Only the accept button (with the gem amount when buttonAmountMethod is set).
    public bool oneButton = false;

    // The "<numberToUpdate>" label of the body is refreshed from methodUpdateText while the dialog is open.
    public bool updateText = false;
    public AmountMethod methodUpdateText;
    public AmountMethod buttonAmountMethod;

    public GUIConfirmationDialog.AcceptButton acceptMethod;
    public GUIConfirmationDialog.CancelButton cancelMethod;
}
