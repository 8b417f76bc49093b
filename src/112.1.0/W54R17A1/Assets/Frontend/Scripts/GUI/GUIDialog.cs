// A popup dialog: a GUIElement whose contents are refreshed by updateData() before it shows.
public class GUIDialog : GUIElement
{
    public virtual void updateData()
    {
    }

    // When the dialog is gone the manager brings back what the dialog had covered.
    protected virtual void OnDisable()
    {
        if (_GUIManager != null)
        {
            _GUIManager.hideDialog();
        }
    }
}
