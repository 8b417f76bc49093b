// A popup dialog: a GUIElement whose contents are refreshed by updateData() as it shows.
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

    // Refreshed once active, so that it finds the components of its children.
    public override void show(bool addToPopUpOpen = true)
    {
        base.show(addToPopUpOpen);
        updateData();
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
