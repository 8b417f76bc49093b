/*
 * Drives a hero-inventory button with a "notificationNewItem" badge. Start subscribes init to
 * SceneManager's battle-map-loaded event; init finds the badge and hides it. onNewItem shows the
 * badge for a positive amount, and onClick hides it and opens GUIManager's item dialog. OnDestroy
 * unsubscribes, except while reloading or quitting.
 */
using UnityEngine;
public class GUIButtonHeroInventory : MonoBehaviour {

	private GameObject _notification;
	// Use this for initialization
	void Start () {
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += init;
	}

	private void init(){
		_notification = transform.Find ("notificationNewItem").gameObject;
		_notification.gameObject.SetActive (false);
	}

	private void onNewItem(int amount){
		if (amount > 0) {
			_notification.gameObject.SetActive(true);
		}
		else
			_notification.gameObject.SetActive(false);
	}

	public void onClick(){
		if (_notification.activeSelf) {
			_notification.gameObject.SetActive(false);
		}
		Singleton<GUIManager>.Instance.showItemDialog ();
	}

	private void OnDestroy(){
		if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
			return;
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= init;
	}
}
