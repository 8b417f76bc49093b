/*
 * A panel with a single enter-battle button. showInfo enables its images, moves it to the given
 * position and routes the button's click to the PVEBigMapNodeEnterBattle handler. hide disables
 * the images and parks the panel at (-10,-10).
 */
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PVEBigMapNodeEnterBattleGUI : MonoBehaviour {

    //-------------------------------------------------------------
    // Functions
    //-------------------------------------------------------------
    public void showInfo(PVEBigMapNodeEnterBattle bigNodeEnterBattle, Vector2 pos) {
        setVisible(true);
        Transform trans = transform;
        CSTransform.setPosition(trans, pos);
        initButtons(bigNodeEnterBattle);
    }

    public void initButtons(PVEBigMapNodeEnterBattle bigNodeEnterBattle) {
        Button btnSend = transform.Search<Button>("EnterBattleBtn");
        Button.ButtonClickedEvent e = new Button.ButtonClickedEvent();
        e.AddListener(bigNodeEnterBattle.onEnterBattleHandler);
        // Assigning a new event replaces the listeners of the earlier showInfo call, so each click
        // invokes just the latest handler.
        btnSend.onClick = e;
    }

    public void hide() {
        setVisible(false);
        CSTransform.setPosition(transform, new Vector2(-10, -10));
    }

    private void setVisible(bool visible) {
        UnityEngine.UI.Image[] imgs = gameObject.GetComponentsInChildren<UnityEngine.UI.Image>();
        if (imgs != null) {
            for (int i = 0; i < imgs.Length; i++) {
                imgs[i].enabled = visible;
            }
        }
    }
}
