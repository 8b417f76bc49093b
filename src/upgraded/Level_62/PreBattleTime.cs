/*
 * Shows the pre-battle countdown. Outside scout mode it subscribes to the battle controller's time
 * events and formats each second count into its text. In scout mode it hides its parent instead.
 * On destroy it unsubscribes unless the game is reloading or quitting.
 */
using UnityEngine;

using TMPro;

public class PreBattleTime : MonoBehaviour
{
    private TextMeshProUGUI _text;

    public void Start() 
	{
		if(!SceneManager.Instance.isScout())
		{
            _text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
		
			BattleMap.Instance.getAttackManager().getBattleController().OnTimeChanged += onTimeChangedHandler;
		}
		else
		{
			transform.parent.gameObject.SetActive(false);
		}
	}
	
	private void onTimeChangedHandler(int sec)
	{
        _text.text = TimeUtils.getTimeString((double) sec, false, 2);
    }
	
	private void OnDestroy()
    {
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting) return;

		if(BattleMap.Instance.getAttackManager() != null)
		{
			BattleMap.Instance.getAttackManager().getBattleController().OnTimeChanged -= onTimeChangedHandler;
		}
    }
}
