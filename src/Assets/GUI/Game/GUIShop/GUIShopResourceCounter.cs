/*
 * Shows the main player's current amount of one resource as text and keeps it updated through a
 * resource listener. The listener is registered when the main player loads, or right away in Awake
 * if the player already exists. OnEnable catches changes missed while the component was disabled
 * by comparing against the cached _curValue.
 */
using UnityEngine;
using TMPro;
using GarnoVik.Loading;

public class GUIShopResourceCounter : MonoBehaviour {

    public EResource _resource;

    public int _curValue;

	private TextMeshProUGUI _currentResourceText;

    private void Awake()
    {
        _currentResourceText = transform.Find("Text").GetComponent<TextMeshProUGUI>();
        _currentResourceText.text = "0";
		// Removing the handler before adding it keeps a single subscription even if it is already
		// registered.
		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= handleOnPlayerWasLoaded;
		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += handleOnPlayerWasLoaded;

		if(Singleton<DataPersistent>.Instance.getMainPlayer() != null) {
			handleOnPlayerWasLoaded(Singleton<DataPersistent>.Instance.getMainPlayer(), true);
            changeValues(Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(_resource),
                    Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(_resource));
		}
    }

	private void handleOnPlayerWasLoaded(Player p, bool isMainPlayer) {
		if(isMainPlayer) {
			ResourceManager mrm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
			mrm.addListener(_resource, changeValues);
		}
	}

	private void OnEnable () {
        if (Singleton<DataPersistent>.Instance.getMainPlayer() == null)
            return;

        int value = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(_resource);
        // Redraws only when the stored value differs from the player's current one.
        if (value != _curValue)
            changeValues(value,
                Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(_resource));
    }

    /// <summary>
    /// Only the current value is drawn; maxValue is accepted to match the listener signature and is
    /// ignored.
    /// </summary>
    public void changeValues(int currentValue, int maxValue)
    {
        _currentResourceText.text = currentValue.ToString("0.");
        _curValue = currentValue;
    }

    private void OnDestroy()
    {
        // Unsubscribing is skipped while the game reloads or quits.
        if (StartGameFlow.reLoading || GameApplication.quitting)
            return;

        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= handleOnPlayerWasLoaded;
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(_resource, changeValues);	
    }
}
