/*
 * A two-click end-battle button. The first click switches it to a confirm state and schedules a
 * revert after 10f; a second click within that window cancels the revert, disables the button and
 * schedules the battle's end after 0.1f.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EndBattleButton : MonoBehaviour
{
	/// <summary>
	/// True while the button is waiting for confirmation.
	/// </summary>
	bool _confirmation = false;
	/// <summary>
	/// The id of the pending timer, kept so the second click can cancel the scheduled revert.
	/// </summary>
	int _invokeId;

    public void click()
    {
        if (_confirmation)
        {
            // Without this cancel, the pending changeState could still flip the label back after
            // the battle-end request.
            SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);

            // Blocks further clicks from scheduling more end requests.
            GetComponent<UnityEngine.UI.Button>().interactable = false;

            _invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.1f, new InvokeTimeFinish(Singleton<AttackGUIManager>.Instance.clickInEndBattleHUD), 0.1f).id;
        }else{
			changeState();
			_invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow (AdminID.getNextValidID(), 10f, new InvokeTimeFinish (changeState), 1).id;
		}
	}

	/// <summary>
	/// Toggles between the red "End battle" state and the green "Are You Sure?" state, swapping
	/// both the label and the sprite.
	/// </summary>
	public void changeState(){
		if (_confirmation) {
			_confirmation = false;
			GetComponentInChildren<TextMeshProUGUI> ().text = "End battle";

			string spriteExportName = "gui_long_red_button";
			Sprite buttonSprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(spriteExportName);
			GetComponent<Image> ().sprite = buttonSprite;

		} else {
			_confirmation = true;
			GetComponentInChildren<TextMeshProUGUI> ().text = "Are You Sure?";

			string spriteExportName = "gui_long_green_button";
			Sprite buttonSprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(spriteExportName);
			GetComponent<Image> ().sprite = buttonSprite;
		}
	}
}
