// A popup dialog: a GUIElement whose contents are refreshed by updateData() before it shows.
public class GUIDialog : GUIElement
{
    // A dialog of the village joins its GUI manager as it wakes, so that GUIManager.openDialog finds it by its type.
    protected override void Awake()
    {
        base.Awake();
        if (_GUIManager != null)
        {
            _GUIManager.addGUIElement(this);
        }
    }

    public override void show(bool addToPopUpOpen = true)
    {
        updateData();
        base.show(addToPopUpOpen);
    }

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
