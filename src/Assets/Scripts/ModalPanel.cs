/*
 * Shows a blocking message panel with one or two buttons and wires what their clicks do. Choice
 * and ChoiceTwoButton both fill the texts and show the panel through open, then set up each button
 * through setButton. setButton removes a button's earlier listeners, so a panel reused for a new
 * message does not also run the previous message's actions. With hideOnPress, closePanel is added
 * after the caller's action, so the action runs first and the panel then hides. Each UI reference
 * is null-checked, so an unassigned field only skips its own part.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Blocking message over everything (start-up failures, "are you there?"): a title, a body and one or two buttons.
public class ModalPanel : Singleton<ModalPanel>
{
    public GameObject modalPanelObject;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI bodyText;
    public Button yesButton;
    public TextMeshProUGUI yesText;
    public Button noButton;
    public TextMeshProUGUI noText;

    // hideOnPress false keeps the panel up after the press (the action reloads the game).
    public void Choice(string title, string body, string button, UnityAction yesEvent, bool hideOnPress = true)
    {
        open(title, body);
        setButton(yesButton, yesText, button, yesEvent, hideOnPress);
        // A single-button message hides the second button, which a previous two-button message may
        // have left active.
        if (noButton != null)
        {
            noButton.gameObject.SetActive(false);
        }
    }

    public void ChoiceTwoButton(string title, string body, string yesTxt, string noTxt, UnityAction yesEvent, UnityAction noEvent, bool hideOnPress = true)
    {
        open(title, body);
        setButton(yesButton, yesText, yesTxt, yesEvent, hideOnPress);
        setButton(noButton, noText, noTxt, noEvent, hideOnPress);
    }

    public bool isOpen()
    {
        return modalPanelObject != null && modalPanelObject.activeSelf;
    }

    public void closePanel()
    {
        if (modalPanelObject != null)
        {
            modalPanelObject.SetActive(false);
        }
    }

    private void open(string title, string body)
    {
        // Each message is logged with its title and body, whether or not any text fields are
        // assigned.
        Debug.Log("ModalPanel: " + title + " - " + body);
        if (titleText != null)
        {
            titleText.text = title;
        }
        if (bodyText != null)
        {
            bodyText.text = body;
        }
        if (modalPanelObject != null)
        {
            modalPanelObject.SetActive(true);
        }
    }

    /// <summary>
    /// A null action still shows the button, and with hideOnPress it then only closes the panel.
    /// </summary>
    private void setButton(Button button, TextMeshProUGUI label, string text, UnityAction action, bool hideOnPress)
    {
        if (button == null)
        {
            return;
        }
        button.gameObject.SetActive(true);
        if (label != null)
        {
            label.text = text;
        }
        button.onClick.RemoveAllListeners();
        if (action != null)
        {
            button.onClick.AddListener(action);
        }
        if (hideOnPress)
        {
            button.onClick.AddListener(closePanel);
        }
    }
}
