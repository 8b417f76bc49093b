/*
 * A panel placed next to a selected big-map node, used to pick units for an attack. showInfo
 * places it so its Pivot child sits on the node and wires the Send, Select All, Unselect All and
 * toggle buttons to handlers on the PVEBigMapNodeAttack object. It also subscribes to that
 * object's select events, so the selection state is kept there and this panel only mirrors it. A
 * toggle looks selected when the children of its UnselectedState are hidden and unselected when
 * they are shown. Hiding disables the Image components and parks the panel at (-10,-10); the
 * GameObject stays active.
 */
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PVEBigMapNodeAttackGUI : MonoBehaviour {
    //-------------------------------------------------------------
    // Functions
    //-------------------------------------------------------------
    private void Awake() {
        // Turns off the OnGUI layout pass and disables the component; the panel acts only through
        // method calls and events.
        useGUILayout = false;

        enabled = false;
    }

    private void initButtons(PVEBigMapNodeAttack bigNodeAttack) {
        Button btnSend = transform.Search<Button>("SendButton");
        Button btnSA = transform.Search<Button>("SelectAllButton");
        Button btnUSA = transform.Search<Button>("UnselectAllButton");

        // A new ButtonClickedEvent replaces the listeners from any earlier showInfo call instead
        // of adding to them.
        Button.ButtonClickedEvent e = new Button.ButtonClickedEvent();
        e.AddListener(bigNodeAttack.sendUnitsHandler);
        btnSend.onClick = e;

        e = new Button.ButtonClickedEvent();
        e.AddListener(bigNodeAttack.onSelectAllHandler);
        btnSA.onClick = e;
        // Begins in the nothing-selected state: Select All shown, Unselect All hidden.
        btnSA.gameObject.SetActive(true);

        e = new Button.ButtonClickedEvent();
        e.AddListener(bigNodeAttack.onUnselectAllHandler);
        btnUSA.onClick = e;
        btnUSA.gameObject.SetActive(false);

        Transform list = transform.Search<Transform>("ToggleButtonList");
        int childsCount = list.childCount;
        for (int i = 0; i < childsCount; i++) {
            // Children are found by name: index 0 is "ToggleButton", then "ToggleButton 1",
            // "ToggleButton 2" and so on.
            Transform child = list.FindChild("ToggleButton" + (i > 0 ? " " + i : string.Empty));

            bool activeButton = true;
            Button child_btn = child.GetComponent<Button>();
            child_btn.enabled = activeButton;

            e = new Button.ButtonClickedEvent();
            // Each lambda gets its own copy of the index; a lambda capturing the shared loop
            // variable i would see its final value on every click.
            int indxButton = i;
            e.AddListener(() => bigNodeAttack.onSelectHandler(indxButton));
            child.GetComponent<Button>().onClick.RemoveAllListeners();
            child.GetComponent<Button>().onClick = e;

            Transform select = child.Search<Transform>("SelectedState");
            Transform unselect = child.Search<Transform>("UnselectedState");
            // Showing every UnselectedState child resets each toggle to the unselected look.
            activeChildren(unselect, true);
            Image spriteSelect = select.Search<Image>("ItemSprite");
            Image spriteUnselect = unselect.Search<Image>("ItemSprite");
            TextMeshProUGUI textSelect = select.Search<TextMeshProUGUI>("Text");
            TextMeshProUGUI textUnselect = unselect.Search<TextMeshProUGUI>("Text");

            spriteSelect.enabled = activeButton;
            spriteUnselect.enabled = activeButton;
            textSelect.enabled = activeButton;
            textUnselect.enabled = activeButton;
        }
    }

    private void onSelectHandler(int indx, bool sel) {
        Transform list = transform.Search<Transform>("ToggleButtonList");
        // Uses sibling order (GetChild) while initButtons uses names, so the two agree only when
        // the children are ordered ToggleButton, ToggleButton 1, ToggleButton 2, and so on.
        Transform b = list.GetChild(indx).Search<Transform>("UnselectedState");
        // sel true hides the UnselectedState children (selected look); sel false shows them again.
        activeChildren(b, !sel);
    }

    private void activeChildren(Transform transf, bool active) {
        for (int j = 0; j < transf.childCount; j++) {
            transf.GetChild(j).gameObject.SetActive(active);
        }
    }

    //Hardcoded 4 units...
    private void onSelectAllHandler() {
        Transform list = transform.Search<Transform>("ToggleButtonList");
        Debug.Log("temp max 4 buttons");
        // Walks the first four children, so the list must hold at least four or GetChild throws.
        for (int i = 0; i < 4; i++) {
            Transform b = list.GetChild(i).Search<Transform>("UnselectedState");
            activeChildren(b, false);
        }
        // Swaps the pair so only the opposite action is offered next.
        transform.Search<Button>("SelectAllButton").gameObject.SetActive(false);
        transform.Search<Button>("UnselectAllButton").gameObject.SetActive(true);
    }

    //Hardcoded 4 units...
    private void onUnselectAllHandler() {
        Transform list = transform.Search<Transform>("ToggleButtonList");
        Debug.Log("temp max 4 buttons");
        for (int i = 0; i < 4; i++) {
            Transform b = list.GetChild(i).Search<Transform>("UnselectedState");
            activeChildren(b, true);
        }
        transform.Search<Button>("SelectAllButton").gameObject.SetActive(true);
        transform.Search<Button>("UnselectAllButton").gameObject.SetActive(false);
    }

    public void showInfo(PVEBigMapNodeAttack bigNodeAttack) {
        BigMapGraphNode node = bigNodeAttack.getNnode();
        setVisible(true);
        Transform trans = transform;
        Transform pivot = trans.Search<Transform>("Pivot");
        // Adds the panel-to-Pivot offset to the node position, so Pivot lands on the node. E.g.
        // panel (5,5), Pivot (4,3), node (10,10): the panel moves to (11,12) and Pivot ends up at
        // (10,10).
        CSTransform.setPosition(trans, node.getPos() + (CSTransform.getPosition(trans) - CSTransform.getPosition(pivot)));
        initButtons(bigNodeAttack);
        // Events raised by the attack object drive the panel's visuals from here on.
        bigNodeAttack.OnSelectAll += onSelectAllHandler;
        bigNodeAttack.OnUnselectAll += onUnselectAllHandler;
        bigNodeAttack.OnSelectChanged += onSelectHandler;
    }

    public void hide() {
        setVisible(false);
        CSTransform.setPosition(transform, new Vector2(-10, -10));
    }

    private void setVisible(bool visible) {
        // Only Image components on active objects are switched; TextMeshPro texts and Images under
        // inactive children keep their state.
        UnityEngine.UI.Image[] imgs = gameObject.GetComponentsInChildren<UnityEngine.UI.Image>();
        if (imgs != null) {
            for (int i = 0; i < imgs.Length; i++) {
                imgs[i].enabled = visible;
            }
        }
    }
}
