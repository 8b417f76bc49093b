/*
 * A cart on the battle map that carries loot, a chest or a support squad, and expires on a timer.
 * init must run first, because it stores the grid slot and finds the sprite and timer GUI that the
 * initResourceCaravan, initTreasureCaravan and initSupportArmyCaravan variants use. moveTo starts
 * a delay; when the delay ends, Update interpolates the cart to its destination and raises
 * OnFinishMovement. After destroy() sets _removing, Update fades the sprite once the cart has
 * stopped and no popup is open, then destroys the GameObject. When the expiry planner completes,
 * it asks the main player's caravan manager to remove the cart by its slot.
 */
using System.Collections.Generic;

using UnityEngine;

public class Caravan : BattleMapGameEntity {
    public delegate void CaravanDestroy();

    public delegate void CaravanFinishMovement();

    public delegate void CaravanCollect(EResource res, int value);

    public delegate void CaravanCollectFinish();

    public event CaravanDestroy OnDestroy;

    public event CaravanCollectFinish OnFinishMovement;
    public event CaravanCollectFinish OnFinishCollect;


    public event CaravanCollect OnCollect;

    private int _pos;
    public CartModel _model;

    /// <summary>
    /// Seconds for the trip, the pause before it and the fade-out, set in the inspector or through
    /// the setters below.
    /// </summary>
    public float _timeMoving;
    public float _timeDelay;
    public float _timeToFadeOut;

    private bool _treasureCaravan;
    private Dictionary <EResource, int> _loot;
    private TID _treasure;
    private int _level;


    private bool _delayed;
    private bool _moving;
    private bool _removing;
    private bool _fading;

    /// <summary>
    /// Countdown shared by the delay, movement and fade phases; each phase resets it when it
    /// begins.
    /// </summary>
    private float _timeStamp;

    private SpriteRenderer _sprite;
    private float currentAlpha;

    private Transform _transform;
    private Vector3 _initPos;
    private Vector3 _destination;

    private SquadRepresentation squadRepresntation;
    private bool idleSetted = false;

    private TimePlanGUI timePlanGUI;

    private TimePlanner expiredPlan;

    public double arrivalTime;

    public void init(int pos, BattleMap battleMap, int ID) {
        init(ID, battleMap);
        timePlanGUI = GetComponentInChildren<TimePlanGUI>();
        _pos = pos;
        _transform = transform;
        _sprite = _transform.Find("Graphic").GetComponent<SpriteRenderer>();
    }

    public void initResourceCaravan(CartModel model, Dictionary<EResource,int>  loot, double completeTimeSec, int timerPlanID = -1) {
        _model = model;
        
        addExpireTime(completeTimeSec, timerPlanID);
        _loot = loot;
        _treasureCaravan = false;
        _sprite.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(model.ExportName, "FullAtlas/units_projectiles_carts");
    }

    public void initSupportArmyCaravan(CartModel model, UnitProfiles uph, double completeTimeSec, string playerName, int timerPlanID = -1)
    {
        _model = model;
        addExpireTime(completeTimeSec, timerPlanID);
        // Uses whatever endpoints moveTo stored; before moveTo runs they are zero vectors.
        createSquadRepresentation(uph, (Vector2)_initPos, (Vector2)_destination, true);
        RectTransform playerNameRect = transform.Search<RectTransform>("PlayerName");
        TMPro.TextMeshProUGUI tmp = playerNameRect.GetComponent<TMPro.TextMeshProUGUI>();
        
        tmp.text = playerName;
        tmp.enabled = true;
    }

    /// <summary>
    /// A previous planner id is unregistered first, so only the new expiry planner stays
    /// registered. The timer GUI then shows the expiry pretext on its own line above the tracked
    /// planner.
    /// </summary>
    private void addExpireTime(double completeTimeSec, int timerPlanID) {
        double duration = _model.getLifeTimeSec();
        if (timerPlanID != -1)
        {
            SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(timerPlanID);
        }
        expiredPlan = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanner(getID(), duration, completeTimeSec, new CaravanPlanComplete(this));
        string text = TextModel.findByNameAndReplaceLbs(TID.TID_CARAVAN_EXPIRE_TIME_PRETEXT) + "\n";
        timePlanGUI.setTextWraper(new TimePlanGUI.TextWrapper(text));
        timePlanGUI.trackPlanner(expiredPlan);
    }

    private void onPlanExireHandler() {
        DataPersistent.Instance.getMainPlayer().getCaravanM().removeCaravan( _pos);
    }

    public void initTreasureCaravan(CartModel model, TID chestTID, int level, double completeTimeSec, int timerPlanID = -1) {
        _model = model;
        addExpireTime(completeTimeSec, timerPlanID);
        _treasure = chestTID;
        _level = level;
        _treasureCaravan = true;
        _sprite.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(model.ExportName, "FullAtlas/units_projectiles_carts");
    }

    private void Update() {
        float tDelta = Time.deltaTime;
        // The squad animation is advanced every frame, moving or not, for support-army carts only.
        if (_model.TID == TID.TID_SUPPORT_ARMY_KART) {
            squadRepresntation.update(tDelta);
        }

        if (_moving) {
            _timeStamp -= tDelta;
            if (_delayed) {
                if (_timeStamp <= 0) {
                    // The first movement frame comes on the next Update, after startMovement
                    // resets the countdown.
                    startMovement();
                }
            } else {
                updatePosition();
            }
        } else {
            // Switches the squad to idle once, on the first frame it is found not moving.
            if (_model.TID == TID.TID_SUPPORT_ARMY_KART && !idleSetted) {
                idleSetted = true;
                squadRepresntation.setAnimation("idle");
            }
            if (_fading) {
                _timeStamp -= Time.deltaTime;
                if (_timeStamp <= 0) {
                    finishFading();
                } else {
                    updateFading();
                }
            } else if (_removing && !_fading &&!Singleton<GUIManager>.Instance.isSomePopUpOpen()) {
                starFading();
            }
        }
    }

    /// <summary>
    /// Sets the removal flag, raises OnDestroy, hides the player name on support-army carts, and
    /// detaches the expiry planner from the GUI and the global planner. The visible fade and the
    /// object's destruction happen later in Update.
    /// </summary>
    public override void destroy() {
        base.destroy();
        _removing = true;
		if (OnDestroy != null) {
			OnDestroy ();
		}
        if (_model.TID == TID.TID_SUPPORT_ARMY_KART)
        {
            RectTransform playerNameRect = transform.Search<RectTransform>("PlayerName");
            SwapVisibilityHelper.setVisibleRecursive(playerNameRect, false);
        }

        timePlanGUI.unTrackPlanner();
        SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(expiredPlan);
    }


    private void starFading() {
        _fading = true;
        _timeStamp = _timeToFadeOut;
    }

    private void updateFading() {
        // Alpha falls linearly with the countdown: with a 1 s fade and 0.25 s left, alpha is 0.25.
        CSSpriteRenderer.setAlpha(_sprite, _timeStamp / _timeToFadeOut);
    }

    private void finishFading() {
        Destroy(gameObject);
    }

    public void startMovement() {
        _delayed = false;
        _timeStamp = _timeMoving;
    }

    public void moveTo(Vector3 initPosition, Vector3 destination) {
        _initPos = _transform.position = initPosition;
        _destination = destination;
        _timeStamp = _timeDelay;
        _moving = true;
        _delayed = true;
    }

    private void updatePosition() {
        // t is 1 minus the remaining share, e.g. 0.5 s left of a 2 s trip gives 0.75. Once the
        // countdown goes negative, Lerp clamps t to 1, so the cart lands on the destination and
        // the check below ends the movement.
        _transform.position = Vector3.Lerp(_initPos, _destination, 1f - _timeStamp / _timeMoving);
        updateSortingLayer();

        // The threshold is a squared distance, so movement ends within about 0.032 units of the
        // target.
        if ((_transform.position - _destination).sqrMagnitude <= 0.001f) {
            finishMovement();
        }
    }

    private void finishMovement() {
        _moving = false;
        if (OnFinishMovement != null)
        {
            OnFinishMovement();
        }
    }

    // Getters-Setters.

    public bool isBeingRemoved() {
        return _removing;
    }
    public TID getTreasure() {
        return _treasure;
    }

    public int getTreasureLevel() {
        return _level;
    }
    /// <summary>
    /// Decided by the model's TID, so only the two chest kart types count.
    /// </summary>
    public bool isTreasureCaravan() {
        return (_model.TID == TID.TID_CHEST_UNITS_KART || _model.TID == TID.TID_CHEST_BUILDING_KART);
    }
    public void setPosition(Vector3 position) {
        _transform.position = position;
    }

    public bool isMoving() {
        return _moving;
    }

    public Status getStatus() {
        return state;
    }

    public void setTimeMoving(float timeMoving) {
        _timeMoving = timeMoving;
    }

    public void setTimeDelay(float timeDelay) {
        _timeDelay = timeDelay;
    }
	public void setTimeFadeOut(float timeToFadeOut) {
		_timeToFadeOut = timeToFadeOut;
	}
    /// <summary>
    /// Replaces both times rather than adding to them.
    /// </summary>
    public void setTimes(float timeMovingToAdd, float timeDelay) {
        _timeMoving = timeMovingToAdd;
        _timeDelay = timeDelay;
    }

    public int getPos() {
        return _pos;
    }

    /// <summary>
    /// Returns 0 for a resource missing from the loot. _loot must have been set by
    /// initResourceCaravan or setLoots.
    /// </summary>
    public int getResourceLoot(EResource res) {
        int gets = 0;
        _loot.TryGetValue(res, out gets);
        return gets;
    }

    public void setResourceLoot(EResource res, int amount) {
        _loot[res] = amount;
    }

    public Dictionary<EResource,int> getLoots() {
        return _loot;
    }

    public void setLoots(Dictionary<EResource, int> loot) {
        _loot = loot;
    }

    /// <summary>
    /// A cart can only be clicked when it has stopped and is not being removed.
    /// </summary>
    public bool canClick() {
        if (!_moving &&!_removing) {
            return true;
        }
        return false;
    }

    public void updateSortingLayer() {
        Point gridSpace = GridExtensions.worldSpaceToGridSpace(_transform.position, Constants.BATTLE_MAP_GRID_SPACE);        
        int sortOrder = TileUtils.calculateLayerSortingOrder(gridSpace,160);//160 is more that enough in city

        _sprite.sortingOrder = sortOrder;
        
    }

    public void collectResource(EResource res,int value) {
        if (OnCollect != null) {
        
            OnCollect(res, value);
        }
    }

    public void collectFinished() {
        if (OnFinishCollect != null) {
            OnFinishCollect();
        }
    }

    public void onSignalClickHandler() {
        DataPersistent.Instance.getMainPlayer().getCaravanM().clickInCaravan(this);
    }

    public TimePlanner getTimePlanner()
    {
        return expiredPlan;
    }

    public SquadRepresentation getSquadRepresentation()
    {
        return squadRepresntation;
    }

    /// <summary>
    /// Reads back the label text set in initSupportArmyCaravan.
    /// </summary>
    public string getPlayerName()
    {
        RectTransform playerNameRect = transform.Search<RectTransform>("PlayerName");
        TMPro.TextMeshProUGUI tmp = playerNameRect.GetComponent<TMPro.TextMeshProUGUI>();
        return tmp.text;
    }
    public void createSquadRepresentation(UnitProfiles uph, Vector2 from, Vector2 to,bool setWalk)
    {
        
        squadRepresntation = SquadRepresentation.create(null, uph, from, to, 0.25f, 0.25f, "Items", 0,true);
        squadRepresntation.transform.SetParent(gameObject.transform);
        // Parented at the cart's local origin, so the squad moves with the cart.
        CSTransform.setLocalPosition(squadRepresntation.transform,0f, 0f);
        if (setWalk)
        {
            squadRepresntation.setAnimation("walk");
        }
        else
        {
            squadRepresntation.setAnimation("idle");
        }
    }

    /// <summary>
    /// Callback the global planner runs when the caravan's expiry time completes. setCaravan can
    /// repoint or clear the cart; with null, only the message is shown.
    /// </summary>
    private class CaravanPlanComplete : TimePlanner.ITimePlannerComplete
    {
        private Caravan caravan;

        public CaravanPlanComplete(Caravan caravan)
        {
            this.caravan = caravan;
        }

        public void onTimeComplete()
        {
            if (caravan != null) {
                caravan.onPlanExireHandler();
            }
            // The expiry message appears only in the village or big-map scenes.
            if (Singleton<SceneManager>.Instance.isVillage() || Singleton<SceneManager>.Instance.isBigMapScene())
            {
                string text = TextModel.findByNameAndReplaceLbs(TID.TID_CARAVAN_EXPIRE);
                Singleton<BothGUIManager>.Instance.showMessage(text, Color.red);
            }
        }
        public void setCaravan(Caravan caravan) {
            this.caravan = caravan;
        }
    }
}
