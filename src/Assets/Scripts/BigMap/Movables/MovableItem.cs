/*
 * Drives one march on the big map as a scene component. init places it on the segment between the
 * origin and destination nodes. After that, update runs a state machine (NotStarted,
 * GoToDest/GoToOrigin, WaitAtDest, ToBeDestroyed) whose progress is recomputed each frame from
 * moveInfo.completeTime through GlobalTimePlanner rather than by adding up dt. updateItem moves
 * the sprite, squad and step line and raises a time string about once per second. Arrival and
 * cancel go through MovableItemFinishBehaviour, which switches the item to ToBeDestroyed; update
 * later removes it through the move controller. refreshState copies server data into the shared
 * moveInfo and rebuilds the visuals.
 */
using UnityEngine;
using System;

public class MovableItem : BaseGameEntity {
	/// <summary>
	/// Arrival, start, cancel and recall notifications. arrivedAtDest raises
	/// OnBigMapMoveArrivedAtOrigin and then drops every handler on all eight events, while
	/// waitAtDest raises OnBigMapMoveArrivedAtDest.
	/// </summary>
	public delegate void BigMapMoveStateChanged(MovableItem move);
	public event BigMapMoveStateChanged OnBigMapMoveArrivedAtOrigin;
	public event BigMapMoveStateChanged OnBigMapMoveArrivedAtDest;
	public event BigMapMoveStateChanged OnBigMapMoveStarted;
	public event BigMapMoveStateChanged OnBigMapMoveCanceled;
	public event BigMapMoveStateChanged OnBigMapMoveRecall;
	public delegate void BigMapMovePosChanged(Vector2 pos);
	public event BigMapMovePosChanged OnBigMapMovePosChanged;
	public delegate void MovableItemSelectedChanged(bool selected);
	public event MovableItemSelectedChanged OnMovableItemSelectedChanged;
	public delegate void TimeChanged(string newTime);
	public event TimeChanged OnTimeChanged;

    /// <summary>
    /// Returned by getBoundingRadius, which hides the base class method with new, so it only
    /// applies when called through a MovableItem reference.
    /// </summary>
    public const float MOVABLE_ITEM_BOUNDING_RADIUS = 0.5f;

    public BigMapMoveInfo moveInfo;
	protected BigMap bigMap;
	/// <summary>
	/// endPos and startP are the ends of the drawn path, each pulled 0.6 world units in from its
	/// node centre along the travel direction.
	/// </summary>
	private Vector2 endPos;
	private Vector2 startP;
	private bool selected;
	/// <summary>
	/// Countdown to the next OnTimeChanged. It is reset to 1 after firing, and setting it to 0
	/// makes the next updateItem fire at once.
	/// </summary>
	private float secElapsed;
	private MovableItemLine bigMapQuadStepsLine;
	private MoveController moveController;
	/// <summary>
	/// Makes the WaitAtDest snap to endPos happen once per wait rather than every frame.
	/// </summary>
	private bool waitAtDestPosSetted;
	private SquadRepresentation squadRepresentation;

	/// <summary>
	/// squadRepresentation is null for resource moves; it is only used for the four unit or base
	/// TIDs checked below.
	/// </summary>
	public bool init(BigMap bigmap, BigMapMoveInfo moveInfo, int ID, SquadRepresentation sq) {
        this.init(ID);
        this.moveInfo = moveInfo;
		this.moveController = bigmap.getMoveController();
		this.bigMap = bigmap;
		squadRepresentation = sq;

        // The step line is a separate scene object, not a child of this one, so OnDestroy destroys
        // it explicitly.
        bigMapQuadStepsLine = (UnityEngine.Object.Instantiate(Resources.Load<GameObject>("items/big_map/BigMapQuadStepsLine")) as GameObject).GetComponent<MovableItemLine>();
        bigMapQuadStepsLine.init(this);

        Vector2 startCoordinates = moveInfo.origin.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
        Vector2 endCellCoordinates = moveInfo.dest.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
        // Example: origin at world (0,0) and dest at (10,0) give dir (1,0), startP (0.6,0) and
        // endPos (9.4,0). If both cells map to the same point, normalized yields zero and both
        // ends sit on the node centre.
        Vector2 dirNodes = (endCellCoordinates - startCoordinates).normalized;
        this.startP = startCoordinates + dirNodes * .6f;
        this.endPos = endCellCoordinates - dirNodes * .6f;


        // Resumes a march already under way: elapsed 30 of duration 60 gives 0.5, so the position
        // is (5,0) in the example above. The value is not clamped, so progression above 1 lands
        // past endPos.
        float startProgression = this.moveInfo.elapsedMove / this.moveInfo.durationMove;
        Vector2 pos = this.startP + (this.endPos - this.startP) * startProgression;
        this.setPos(pos);

        if(this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT
        || this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_BASE
        || this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY
        || this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT) {
            // A march that has already used its full duration starts idle instead of walking.
            if(startProgression < 1.0f) {
                squadRepresentation.setAnimation("walk");
            } else {
                squadRepresentation.setAnimation("idle");
            }
        }

        this.waitAtDestPosSetted = false;
        GUIMarchButtonsDispatcher.dispatchMove(this);

        return true;
    }

    /// <summary>
    /// Each frame first advances the state from wall-clock times and then, unless the item is
    /// ToBeDestroyed, refreshes the visuals through updateItem.
    /// </summary>
    public void update(float dt) {
        switch (this.moveInfo.moveState) {

            case BigMapMoveInfo.MoveState.NotStarted:
                // A march starts when it is ReadyToSend, or when it is SendWhenBigMapLoads and the
                // big map is open. toDest picks which leg it is on.
                var readyToSend = this.moveInfo.actionOnStart == BigMapMoveInfo.Action.ReadyToSend;
                var sendWhenBigMapLoaded = this.moveInfo.actionOnStart == BigMapMoveInfo.Action.SendWhenBigMapLoads
                                         && this.bigMap.bigMapOpen;
                if(readyToSend || sendWhenBigMapLoaded) {
                    this.moveInfo.moveState = this.moveInfo.toDest() ? BigMapMoveInfo.MoveState.GoToDest : BigMapMoveInfo.MoveState.GoToOrigin;
                    if (this.OnBigMapMoveStarted != null) this.OnBigMapMoveStarted(this);
                }
                break;

            case BigMapMoveInfo.MoveState.GoToDest:
            case BigMapMoveInfo.MoveState.GoToOrigin:
                // With WaitThenReturn, completeTime includes the wait, so travel ends waitSec
                // earlier. Example: completeTime 1000, waitSec 30, duration 60 and now 950 leave
                // 20 s to 970, so elapsed is 40.
                var waitThenReturn = this.moveInfo.actionOnComplete == BigMapMoveInfo.Action.WaitThenReturn;
                if (waitThenReturn) {
                    var waitSec = GlobalsModel.FindByName("BIG_MAP_MOVE_WAIT_SEC", 1).FloatValue;
                    this.moveInfo.elapsedMove = this.moveInfo.durationMove -
                        (float)GlobalTimePlanner.Instance.remainingTimeSec(this.moveInfo.completeTime - waitSec);
                } else {
                    this.moveInfo.elapsedMove = this.moveInfo.durationMove -
                        (float)GlobalTimePlanner.Instance.remainingTimeSec(this.moveInfo.completeTime);
                }

                // After arrivedAtDest the state is already ToBeDestroyed. The updateItem call
                // below then matches no case for the rest of this frame.
                if (this.moveInfo.elapsedMove >= this.moveInfo.durationMove) {
                    if (waitThenReturn) {
                        this.waitAtDest();
                    } else {
                        this.arrivedAtDest();
                    }
                }
                break;

            case BigMapMoveInfo.MoveState.WaitAtDest:
                var remSec = GlobalTimePlanner.Instance.remainingTimeSec(this.moveInfo.completeTime);
                // After the wait runs out, cancel ends the march through the cancel path, for
                // example returning units.
                if (remSec < 0) { this.cancel(); }
                break;

            case BigMapMoveInfo.MoveState.ToBeDestroyed:
                // MovableItemFinishBehaviour has reset completeTime to now plus its dead-zone
                // seconds, so the hidden item lingers that long before removal.
                if (GlobalTimePlanner.Instance.isComplete(this.moveInfo.completeTime)) {
                    this.moveController.removeAndDestroyMovableItem(this);
                }
                // Returns rather than breaks so a hidden item never redraws.
                return;
        }

        this.updateItem(dt);
    }

    /// <summary>
    /// The state is set first so that any updateItem call, here or at the end of update, takes the
    /// WaitAtDest branch and snaps to endPos. completeMovement zeroes the timer so the label
    /// switches to the wait countdown at once.
    /// </summary>
    private void waitAtDest() {
        this.moveInfo.moveState = BigMapMoveInfo.MoveState.WaitAtDest;
        if (this.bigMap.bigMapOpen) { this.completeMovement(); }
        if (this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT
        ||  this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_BASE
        ||  this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY
        || this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT) {
            this.squadRepresentation.setAnimation("idle");
        }
        if (!GameInfo.Instance.playingTutorial && this.moveInfo.isMainPlayer()) {//Unit Arrived sound for individual units
            BattleMap.Instance.addEffectAndPlay("Unit Arrived");
        }
        // A followed, selected item hands the camera a final position and ends the follow. getPos
        // is endPos only if the snap ran, which needs the big map to be open.
        if (this.selected) {
            if (!this.waitAtDestPosSetted) { this.updateItem(0); }
            var touchCameraInertiaTest = (Camera.main.GetComponent(typeof(TouchCameraInertiaTest))) as TouchCameraInertiaTest;
            if (touchCameraInertiaTest.isFollowing()) {
                touchCameraInertiaTest.moveCameraToPosition((Vector3)this.getPos(), false);
                touchCameraInertiaTest.stopFollow();
            }
        }

        if (this.OnBigMapMoveArrivedAtDest != null) this.OnBigMapMoveArrivedAtDest(this);
    }

    private void arrivedAtDest() {
        // The constructor alone marks the item ToBeDestroyed, hides it and clears selection;
        // moveArrivedDestination then applies the arrival to game state.
        var movableItemBehaviour = new MovableItemFinishBehaviour(this);
        movableItemBehaviour.moveArrivedDestination();
        if (this.OnBigMapMoveArrivedAtOrigin != null) this.OnBigMapMoveArrivedAtOrigin(this);

        this.OnBigMapMoveArrivedAtOrigin = null;
        this.OnBigMapMoveArrivedAtDest = null;
        this.OnBigMapMoveStarted = null;
        this.OnBigMapMoveCanceled = null;
        this.OnBigMapMoveRecall = null;
        this.OnBigMapMovePosChanged = null;
        this.OnMovableItemSelectedChanged = null;
        this.OnTimeChanged = null;
    }
	
	/// <summary>
	/// Position, squad and line updates only run while the big map is open, but the countdown text
	/// keeps ticking on dt either way.
	/// </summary>
	public void updateItem (float dt)
	{

        switch (this.moveInfo.moveState) {
            case BigMapMoveInfo.MoveState.GoToDest:
            case BigMapMoveInfo.MoveState.GoToOrigin:

                if (this.bigMap.bigMapOpen) {
                    // Same interpolation as init, using the elapsedMove that update just
                    // recomputed.
                    var startProgression = (this.moveInfo.elapsedMove / this.moveInfo.durationMove);
                    Vector2 pos = this.startP + (this.endPos - this.startP) * startProgression;
                    this.setPos(pos);

                    if (this.selected && OnBigMapMovePosChanged != null) {
                        OnBigMapMovePosChanged(pos);
                    }

                    if (this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT
                    || this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_BASE
                    || this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY
                    || this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT) {
                        SquadRepresentation squad = squadRepresentation;
                        squad.update(dt);
                    }

                    bigMapQuadStepsLine.update (dt);
                }

                // Timer
                secElapsed -= dt;
                if (secElapsed < 0)
                {
                    secElapsed = 1.0f;
                    OnTimeChanged (TimeUtils.getTimeString (this.moveInfo.durationMove - this.moveInfo.elapsedMove));
                }

                break;

            case BigMapMoveInfo.MoveState.WaitAtDest:
                if (this.bigMap.bigMapOpen) {
                    if (!this.waitAtDestPosSetted)
                    {
                        this.waitAtDestPosSetted = true;
                        this.setPos(this.endPos);
                        
                        if (this.selected && OnBigMapMovePosChanged != null) {
                            OnBigMapMovePosChanged(this.endPos);
                        }
                    }

                    bigMapQuadStepsLine.update (dt);
                }

                // Timer
                this.secElapsed -= dt;
                if (this.secElapsed < 0)
                {
                    this.secElapsed = 1.0f;
                    double time = GlobalTimePlanner.Instance.remainingTimeSec(this.moveInfo.completeTime);
                    time = time > 0 ? time : 0;
                    OnTimeChanged(TimeUtils.getTimeString(time));
                }

                break;
        }
	}

	/// <summary>
	/// Returns 0 for NotStarted and ToBeDestroyed. The WaitAtDest value is not clamped and can be
	/// negative.
	/// </summary>
	public float getTimeSec ()
	{
		float timeSec = 0.0f;
		switch (moveInfo.moveState)
		{
		case BigMapMoveInfo.MoveState.GoToDest:
		case BigMapMoveInfo.MoveState.GoToOrigin:

            timeSec = this.moveInfo.durationMove - this.moveInfo.elapsedMove;
			break;
		case BigMapMoveInfo.MoveState.WaitAtDest:
                timeSec = (float)GlobalTimePlanner.Instance.remainingTimeSec(this.moveInfo.completeTime);
			break;
		}

		return timeSec;
	}

	public BigMapMoveInfo getMoveInfo ()
	{
		return moveInfo;
	}

	public void applyBoost ()
	{
	}

	/// <summary>
	/// Does not change state itself: it moves completeTime so the next update sees elapsedMove at
	/// or above durationMove and takes the normal arrival or wait path. With a wait of 30,
	/// completeTime becomes now+30, whose travel end is exactly now.
	/// </summary>
	public void finishNow ()
	{
		if (moveInfo.moveState == BigMapMoveInfo.MoveState.ToBeDestroyed || moveInfo.moveState == BigMapMoveInfo.MoveState.WaitAtDest)  {
			return;
		}

		var waitThenReturn = this.moveInfo.actionOnComplete == BigMapMoveInfo.Action.WaitThenReturn;
		if (waitThenReturn) {
			var waitSec = GlobalsModel.FindByName("BIG_MAP_MOVE_WAIT_SEC", 1).FloatValue;
			moveInfo.completeTime = (float)GlobalTimePlanner.Instance.nowSec() + waitSec;
		} else {
			moveInfo.completeTime = GlobalTimePlanner.Instance.nowSec();
		}
	}

	/// <summary>
	/// The ToBeDestroyed check stops a second call from re-running moveCanceled and handing units
	/// back twice.
	/// </summary>
	public void cancel()
	{
		if (this.moveInfo.moveState != BigMapMoveInfo.MoveState.ToBeDestroyed) {
			var movableItemBehaviour = new MovableItemFinishBehaviour(this);
			movableItemBehaviour.moveCanceled();

			if (OnBigMapMoveCanceled != null)
				OnBigMapMoveCanceled(this);
		}
	}

	/// <summary>
	/// A zero countdown makes the next updateItem raise OnTimeChanged immediately.
	/// </summary>
	public void completeMovement()
	{
		secElapsed = 0;
	}

	new public float getBoundingRadius ()
	{
		return MOVABLE_ITEM_BOUNDING_RADIUS;
	}

	/// <summary>
	/// Repeated calls with the same value do nothing. update(0) runs the full state machine without
	/// advancing the timer, so it can also trigger a pending state change.
	/// </summary>
	public void setSelected (bool sel)
	{
		if (selected == sel) return;
		
		selected = sel;

        if(selected) {
            BattleMap.Instance.addEffectAndPlay("Generic Pick Up");
        }

		update(0);
		if (OnMovableItemSelectedChanged != null)
			OnMovableItemSelectedChanged (selected);

        var checkSelectParamaters = new PVEMovableItemSelected(this);
    }

	public bool isSelected()
	{
		return selected;
	}

	public bool waitAtDestNode() {
		return this.moveInfo.moveState == BigMapMoveInfo.MoveState.WaitAtDest;
	}

    /// <summary>
    /// Skipped during a reload or quit; otherwise the step line, which lives outside this object,
    /// is destroyed with it.
    /// </summary>
    private void OnDestroy(){
        if (GarnoVik.Loading.StartGameFlow.reLoading
            || GameApplication.quitting)
            return;

        Destroy(this.bigMapQuadStepsLine.gameObject);
    }

	public void refreshState (BigMapMoveInfo newMoveInfo)
	{
        // Keep destroied state
        if (this.moveInfo.moveState == BigMapMoveInfo.MoveState.ToBeDestroyed) return;

        // Keeps the touch selection and entity ID pointing at this item when the server reassigns
        // the move ID.
        if(this.selected && this.moveInfo.moveID != newMoveInfo.moveID) {
            TouchController.Instance.getTouchOnBigMap().replaceMoveId(this.moveInfo.moveID, newMoveInfo.moveID);
            this.setID(newMoveInfo.moveID);
        }

		// A recall is detected as a change of origin node and must be read before the fields below
		// are overwritten.
		var moveRecalled = this.moveInfo.nodeOriginID != newMoveInfo.nodeOriginID;

		// Fields are copied into the existing moveInfo object rather than replacing the reference.
		this.moveInfo.playerID = newMoveInfo.playerID;
		this.moveInfo.name = newMoveInfo.name;
		this.moveInfo.moveID = newMoveInfo.moveID;
		this.moveInfo.moveTID = newMoveInfo.moveTID;
		this.moveInfo.actionOnComplete = newMoveInfo.actionOnComplete;
		this.moveInfo.actionOnStart = newMoveInfo.actionOnStart;
		this.moveInfo.nodeOriginID = newMoveInfo.nodeOriginID;
		this.moveInfo.nodeDestinationID = newMoveInfo.nodeDestinationID;
		this.moveInfo.origin = newMoveInfo.origin;
		this.moveInfo.dest = newMoveInfo.dest;
		this.moveInfo.moveState = newMoveInfo.moveState;
		this.moveInfo.completeTime = newMoveInfo.completeTime;
		this.moveInfo.durationMove = newMoveInfo.durationMove;
		this.moveInfo.elapsedMove = newMoveInfo.elapsedMove;
		this.moveInfo.boostsTimeStamps = newMoveInfo.boostsTimeStamps;
		this.moveInfo.comingBack = newMoveInfo.comingBack;
		this.moveInfo.applyBoostNextFrame = newMoveInfo.applyBoostNextFrame;
		this.moveInfo.boostTimes = newMoveInfo.boostTimes;
        this.moveInfo.posGroup = newMoveInfo.posGroup;

		if (moveRecalled) {
		 	this.secElapsed = 0;
			if (this.OnBigMapMoveRecall != null) { this.OnBigMapMoveRecall(this); }
		}

		this.updatedVisuals(moveRecalled);
	}

    /// <summary>
    /// Rebuilds the path ends from the current cells. On a recall the squad is rebuilt because
    /// SquadRepresentation.create takes the start and end coordinates.
    /// </summary>
    public void updatedVisuals (bool moveRecalled) {
		var startCoordinates = moveInfo.origin.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		var endCellCoordinates = moveInfo.dest.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		var dirNodes = (endCellCoordinates - startCoordinates).normalized;
		startP = startCoordinates + dirNodes * .6f;
		endPos = endCellCoordinates - dirNodes * .6f;

		if (moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT
		||  this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_BASE
		||  this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY
		 || this.moveInfo.moveTID == TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT) {

			if(moveRecalled) {
				Destroy(squadRepresentation.gameObject);
				squadRepresentation = MovableItemFactory.createUnitSpritesOfMovableItem(gameObject, moveInfo, this);
			}

			string anim = (moveInfo.moveState == BigMapMoveInfo.MoveState.WaitAtDest) ? "idle" : "walk";
			squadRepresentation.setAnimation(anim);
		}

        // Re-initialises the step line so it follows the new path.
        bigMapQuadStepsLine.init(this);

		this.secElapsed = 0;
    }

    public MovableItemLine getMovableItemLine() {
        return bigMapQuadStepsLine;
    }

	public Vector2 getEndPos (){
		return endPos;
	}
}
