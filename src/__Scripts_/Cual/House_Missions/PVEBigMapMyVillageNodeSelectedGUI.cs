/*
 * A panel shown over the player's own village node. showInfo enables its images and moves it to
 * the node's position with no pivot offset. hide disables the images and parks the panel at
 * (-10,-10), and goHomeHandler asks MapGUIManager to return home.
 */
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PVEBigMapMyVillageNodeSelectedGUI : MonoBehaviour {
    //-------------------------------------------------------------
    // Functions
    //-------------------------------------------------------------
    private void Awake() {
        useGUILayout = false;

        enabled = false;
    }

    public void showInfo(PVEBigMapNodeSelected bigMapnodeSel) {
        BigMapGraphNode node = bigMapnodeSel.getNnode();
        setVisible(true);
        Transform trans = transform;
        CSTransform.setPosition(trans, node.getPos());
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

    public void goHomeHandler() {
        // Hands the action to MapGUIManager; the panel itself stays as it is.
        Singleton<MapGUIManager>.Instance.returnToHome();
    }
}
