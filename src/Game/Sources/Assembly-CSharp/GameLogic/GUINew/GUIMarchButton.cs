/*
 * Displays one big-map march as a timer button with progress bars. trackMove binds a MovableItem,
 * builds a MarchModel from its TID, subscribes to its events and shows its time; Update then fills
 * the outbound bar during GoToDest and the call-back bar during GoToOrigin. Arriving at the
 * destination hides the march panel and tints the time, while arrival at the origin or
 * cancellation hides the button and asks GUIMarchButtonsDispatcher to destroy it. A click goes
 * through the model, which by default follows the move with the camera and selects it, loading the
 * big map first when in the village.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;

public class GUIMarchButton : MonoBehaviour
{
	
	/// <summary>
	/// Tint for the time text while the move waits at its destination; setEnable(true) resets it to
	/// white.
	/// </summary>
	private static Color WAIT_TIME_COLOR = new Color (1.0f, 0.7f, 0.7f);
	
	
	protected BigMap bigMap;
	protected MovableItem move;
	
	protected Transform _isInMarchObject;
	protected Image _bar;
	protected Image _callBackBar;
	
	protected TextMeshProUGUI _timeText;
	
	protected MarchModel marchBtnModel;

	
	protected float secElapsed;
	
	protected int boostsApplied;
	protected float localScaleY;
	protected float localScaleZ;

	
	void Awake ()
	{
		// Found before init, because setEnable(false) below also reaches the Time text.
		_timeText = Extensions.Search<TextMeshProUGUI>(transform, "Time");
		bigMap = Singleton<BigMap>.Instance;
		init ();
		// Starts invisible (alpha 0, time hidden) until trackMove.
		setEnable (false);
	}



	protected void init ()
	{
		_bar = transform.Find ("isInMarch/Bar").GetComponent<Image>();
		_callBackBar = transform.Find ("isInMarch/CallBackBar").GetComponent<Image>();
		
		_isInMarchObject = transform.Find ("isInMarch");
		// With no move yet, this hides the march panel and selects the outbound bar.
		setInMarch(false);
	}

	public void trackMove (MovableItem move)
	{
		this.move = move;
		boostsApplied = move.getMoveInfo ().boostTimes;
		 marchBtnModel = MarchModel.create(move.getMoveInfo ());
		setEnable (true);
		setInMarch (true);
		
		
		move.OnBigMapMoveArrivedAtDest += moveArrivedAtDest;
		move.OnBigMapMoveArrivedAtOrigin += moveArrivedAtOrigin;
		move.OnBigMapMoveCanceled += moveCanceled;
		move.OnBigMapMoveRecall += moveRecall;
		move.OnTimeChanged += onTimeChanged;
		

		// Shows the time at once instead of waiting for the first OnTimeChanged.
		onTimeChanged (TimeUtils.getTimeString (move.getTimeSec (), false, 2));
		
		
		bool arrivedToDest = (move.getMoveInfo ().moveState == BigMapMoveInfo.MoveState.WaitAtDest);
		// A move already waiting at its destination when tracking starts gets the arrived look
		// immediately.
		if (arrivedToDest) {
			moveArrivedAtDest (move);
		}
	}
	
	
	private void moveArrivedAtDest (MovableItem move)
	{
		setInMarch (false);
		transform.Search<TextMeshProUGUI>("Time").color = WAIT_TIME_COLOR;
		secElapsed = 0f;
	}

	private void moveArrivedAtOrigin (MovableItem move)
	{
		setEnable (false);
		Singleton<GUIMarchButtonsDispatcher>.Instance.destroyMarchBtn (this);
		
	}
	
	private void moveRecall (MovableItem move)
	{
		
		
		// setInMarch picks the bar from the move's current direction.
		setEnable (true);
		setInMarch (true);
		
		secElapsed = 0f;
		
		
	}
	
	private void moveCanceled (MovableItem move)
	{
		
		// Cancellation removes the button just like returning home.
		moveArrivedAtOrigin (move);
		
	}
	
	public BigMapMoveInfo getMoveInfo ()
	{
		return move.getMoveInfo ();
		
	}
	
	public MovableItem getMove ()
	{
		return move;
		
	}
	
	void OnDestroy ()
	{
		// Unsubscribing is skipped while the game reloads or quits.
		if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
			return;
		if (move != null) {
			move.OnBigMapMoveArrivedAtDest -= moveArrivedAtDest;
			move.OnBigMapMoveArrivedAtOrigin -= moveArrivedAtOrigin;
			move.OnBigMapMoveCanceled -= moveCanceled;
			move.OnBigMapMoveRecall -= moveRecall;
			move.OnTimeChanged -= onTimeChanged;
		}
	}

	private void onTimeChanged (string newTime)
	{
		_timeText.text = newTime;
	}


	
	void Update ()
	{
		// Other states leave both bars as they were.
		switch (move.getMoveInfo().moveState) {
		case BigMapMoveInfo.MoveState.GoToDest:
			_bar.fillAmount = move.getMoveInfo ().getNormalizedDone ();
			break;
			
		case BigMapMoveInfo.MoveState.GoToOrigin:
			_callBackBar.fillAmount = move.getMoveInfo ().getNormalizedDone ();
			break;
		}
	}
	
	
	public void loadSceneAndCheckBigMapFlags ()
	{
		Point moveCell = move.getPos ().worldSpaceToGridSpace (Constants.BIG_MAP_GRID_SPACE);
		Camera.main.GetComponent<TouchCameraInertiaTest> ().setFollow (move.transform, 0.2f);
		// From the village, the code clears selection and any building being placed, queues the
		// target cell and move selection for when the big map opens, then loads it; on the big
		// map, it moves and selects straight away.
		if (Singleton<SceneManager>.Instance.isVillage ()) {
            
			
			
			GameObject touchOnMapEntity = GameObject.Find ("TouchOnBattleMapEntity");
			if (touchOnMapEntity != null) {
				touchOnMapEntity.GetComponent<TouchOnBattleMapEntity> ().unselectAll ();
				Singleton<BuildingManager>.Instance.deleteBuildingIfCreating ();
			}
			
			Singleton<BigMap>.Instance.gotoCellWhenBigMapOpens (moveCell);
			Singleton<TouchController>.Instance.getTouchOnBigMap ().selectMoveWhenBigmapOpen (move.getID ());
			Singleton<SceneManager>.Instance.loadBigMapScene ();
		} else {
			Singleton<BigMap>.Instance.getBigMapRefresh ().goingToBigMapTargetCell (moveCell);
			Singleton<TouchController>.Instance.getTouchOnBigMap ().selectMoveNow (move);
		}
	}
	
	
	
	public void setInMarch (bool inMarch)
	{
		
		_isInMarchObject.gameObject.SetActive (inMarch);
		
		// Passing false does not hide the time text; only setEnable(false) does.
		if (inMarch) {
			_timeText.gameObject.SetActive (inMarch);
		}
		// An outbound move, or no move at all, shows the main bar; a returning move shows the
		// call-back bar.
		if (move != null && !move.getMoveInfo ().toDest ()) {
			_bar.gameObject.SetActive (false);
			_callBackBar.gameObject.SetActive (true);
		} else {
			_bar.gameObject.SetActive (true);
			_callBackBar.gameObject.SetActive (false);
		}

	}

	string getMarchPath (bool inMarch)
	{
		return marchBtnModel.getMarchPath(inMarch);
	}

	public void setEnable (bool enable)
	{
		if (enable) {
			// Enabling restores alpha and white text but does not reactivate the time object;
			// setInMarch(true) does that.
			GetComponent<CanvasGroup>().alpha = 1;
			transform.Search<TextMeshProUGUI> ("Time").color = Color.white;
		} else {
			GetComponent<CanvasGroup>().alpha = 0;
			Extensions.Search<TextMeshProUGUI>(transform, "Time").gameObject.SetActive (false);
		}
	}

	public void onClickHandler ()
	{
		marchBtnModel.onClickHandler(this);
	}


	
	internal class CompareGUIMarchButton : System.Collections.Generic.IComparer<GUIMarchButton>
	{
		
		#region IComparer implementation
		public int Compare (GUIMarchButton x, GUIMarchButton y)
		{
			// Orders buttons by ascending completeTime; both buttons must already track a move.
			return x.move.getMoveInfo().completeTime.CompareTo(y.move.getMoveInfo().completeTime);
		}
		
		#endregion
	}


	public abstract class MarchModel {

		public abstract string getMarchPath(bool inMarch);
		public static MarchModel create(BigMapMoveInfo info){
			MarchModel model = null;
			// Base and support moves share the army model; any other TID yields null.
			switch (info.moveTID) {
			
			case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
				model = new MarchResourceModel();
				break;
			
			case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
				model = new MarchArmyModel();
				break;
			case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
				model = new MarchScoutModel();
				break;
			
			case TID.TID_BIG_MAP_MOVABLE_BASE:
				model = new MarchArmyModel();
				break;
			
			case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
				model = new MarchArmyModel();
				break;
			}
			return model;
		}

		/// <summary>
		/// Default click behaviour, shared by all three models.
		/// </summary>
		public virtual void onClickHandler(GUIMarchButton GUIBtn){
			GUIBtn.loadSceneAndCheckBigMapFlags ();
		}
	}

	public class MarchScoutModel: MarchModel{
		public override string getMarchPath(bool inMarch){
			return inMarch?"gui/buttons/march_timers/ScoutMarch":"gui/buttons/march_timers/ScoutReady";
		}
	}

	public class MarchArmyModel: MarchModel {
		public override string getMarchPath(bool inMarch){
			return inMarch?"gui/buttons/march_timers/ArmyMarch":"gui/buttons/march_timers/ArmyReady";
		}
	}

	public class MarchResourceModel: MarchModel {
		public override string getMarchPath(bool inMarch){
			return inMarch?"gui/buttons/march_timers/village_resource_march_btn":"gui/buttons/march_timers/village_resource_ready_btn";
		}
	}
	
}
