/*
 * When its timer ends, finishes the lab's research if a lab was given.
 */
using UnityEngine;

public class ResearchLabTimeFinish : TimePlanner.ITimePlannerComplete {
	private ResearchLab _reserachLab;
	
	public ResearchLabTimeFinish(ResearchLab reserachLab) {
		_reserachLab = reserachLab;
	}
	
	public void onTimeComplete() {
		if (_reserachLab != null)
		{
			_reserachLab.finishResearch(false, 0);
		}
		
		// The expiry message appears in village and big-map scenes even when no lab was given.
		if(Singleton<SceneManager>.Instance.isVillage() || Singleton<SceneManager>.Instance.isBigMapScene()) {
			string expireMsgText = TextModel.findByNameAndReplaceLbs(TID.TID_CARAVAN_EXPIRE);
			Singleton<BothGUIManager>.Instance.showMessage(expireMsgText, Color.white);
		}
	}
}
