/*
 * Shows the training queue of the selected barrack. It reads production state from the
 * `UnitProductionManager` singleton and keeps one `GUIBarrackProductionElemnt` per queued unit
 * type. `init` must run first to look up the UI parts; `updateData` then binds a barrack,
 * subscribes to production, population and capacity events, and builds the view. Each event
 * handler refreshes the capacity labels and, when the event concerns this barrack, rebuilds the
 * queue through `checkProducting`. While producing, `Update` redraws the current unit's progress
 * bar and the total time and gem cost every frame. The finish-now button uses the gem cost and the
 * population room computed by these refreshes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Productions;
using GarnoVik.Loading;

public class GUIBarrackProduction : MonoBehaviour {

    private GUIBarrackDialog			_barrackDialog;
	private	GUIBarrackProductionElemnt			_prefabElemnt;
	private Barrack 					_barrack;
	private UnitProductionManager		_prodMan;

	private	UIList										_prodList;
	/// <summary>
	/// Queue rows keyed by unit TID, so each unit type appears once with a count;
	/// `createProduction` reconciles it with the manager's list.
	/// </summary>
	private	Dictionary<TID, GUIBarrackProductionElemnt>	_productonList;
    private Transform _finishElements;

    private TMPro.TextMeshProUGUI _remainingTotalTime;
    private TMPro.TextMeshProUGUI _costToFinish;
    private Transform _pauseProductionText;
    private TMPro.TextMeshProUGUI _trainingQueue;
    private TMPro.TextMeshProUGUI _housingSpaceAfterTraining;

    private GameObject _noProductionText;
    private GameObject _production;
    private Image _bar;
    private TMPro.TextMeshProUGUI _remainingTime;



    /// <summary>
    /// Gates the per-frame refresh in `Update`; `pauseProduction` can show the paused state without
    /// clearing it.
    /// </summary>
    private bool				_producing;
	/// <summary>
	/// `_timeStamp` and `_totalCurUnit` hold a local countdown for the unit in training, used only
	/// when `_readingAllFrames` is false.
	/// </summary>
	private float				_timeStamp;
    private float				_totalCurUnit;

    /// <summary>
    /// When true, time values are read from the production on every refresh instead of counted down
    /// locally.
    /// </summary>
    private bool _readingAllFrames = true;
    private UnitProduction _curProd;

    /// <summary>
    /// Gem cost last computed by `checkTotalTimeAndCost`, and the amount charged by
    /// `clickInFinishNow`.
    /// </summary>
    private int _gemsToFinish;

    private float _tempDebug = 999999;

    private UIButton _finishNowButton;

    private bool _canFinishNow = false;

    public GUIBarrackProduction()
    {
    }

    public void init(GUIBarrackDialog barrackDialog, GUIBarrackProductionElemnt _prefab)
    {
        _barrackDialog = barrackDialog;
        _prefabElemnt = _prefab;
        _prodMan = Singleton<UnitProductionManager>.Instance;
        _productonList = new Dictionary<TID, GUIBarrackProductionElemnt>();

        _prodList = transform.Find("Production/UnitList").GetComponent<UIList>();
        _pauseProductionText = transform.Find("Production/PauseProductionText");

        _finishElements = transform.Find("Production/FinishElemnts");
        _remainingTotalTime = transform.Find("Production/FinishElemnts/RemainingTime").GetComponent<TMPro.TextMeshProUGUI>();
        _costToFinish = transform.Find("Production/FinishElemnts/FinishButton/Text").GetComponent<TMPro.TextMeshProUGUI>();
        _finishNowButton = transform.Find("Production/FinishElemnts/FinishButton").GetComponent<UIButton>();

        _trainingQueue = transform.Find("Production/TrainingQueue").GetComponent<TMPro.TextMeshProUGUI>();
        _housingSpaceAfterTraining = transform.Find("Production/HousingAfterTraining").GetComponent<TMPro.TextMeshProUGUI>();

        _noProductionText = transform.Find("NoProductionText").gameObject;
        _production = transform.Find("Production").gameObject;
        _bar = transform.Find("Production/Bar/bar").GetComponent<Image>();
        _remainingTime = transform.Find("Production/Bar/Text/Text").GetComponent<TMPro.TextMeshProUGUI>();

    }

	/// <summary>
	/// The rows describe one barrack's queue, so switching to a different barrack ID destroys the
	/// old rows before rebinding.
	/// </summary>
	public void updateData(BattleMapGameEntity entity)
	{
        gameObject.SetActive(true);
		if(_barrack != null && _barrack.getID() != entity.getID())
			clearProduction();

		_barrack = entity as Barrack;
		// Subscribes before the first build so that no event raised after this point is missed.
		addListeners();
		checkProducting();
	}

	public void checkProducting()
	{
        checkCapacity();

		// With no production the rows are destroyed; otherwise they are rebuilt or updated in
		// place.
		if(!_prodMan.isProductionOn(_barrack.getID()))
		{
			_production.gameObject.SetActive(false);
			_noProductionText.gameObject.SetActive(true);
			_producing = false;
			clearProduction();
		}
		else
		{
			_producing = true;
			_production.gameObject.SetActive(true);
			_noProductionText.gameObject.SetActive(false);
			createProduction();
		}
	}

	private void clearProduction()
	{
		foreach(KeyValuePair<TID, GUIBarrackProductionElemnt> kvp in _productonList)
		{
			// The row is detached before `Destroy`, because Unity destroys objects only at the end
			// of the frame and the list would otherwise still lay it out.
			kvp.Value.transform.SetParent(null);
			GameObject.Destroy(kvp.Value.gameObject);
		}

		_productonList.Clear();
	}

	/// <summary>
	/// Reconciles rows with the manager's unit list: existing TIDs only update their count, new
	/// TIDs get a row, and rows whose TID is gone are destroyed.
	/// </summary>
	private void createProduction()
	{
        _finishElements.gameObject.SetActive(true);
        _pauseProductionText.gameObject.SetActive(false);

        _curProd = _prodMan.getProduction(_barrack.getID()) as UnitProduction;

        GUIBarrackProductionElemnt temp;
		List<UnitProfiles.UnitP> unitsProto = _curProd.getUnitPrototypes();
		// Starts with every current key; each TID still in production is removed from it, so what
		// is left must be destroyed.
		List<TID> listToDestroyTmp = new List<TID>(_productonList.Keys);
		for(int i = 0; i < unitsProto.Count; i++)
		{
			listToDestroyTmp.Remove(unitsProto[i].tid);

			if(_productonList.TryGetValue(unitsProto[i].tid, out temp))
			{
				temp.setAmount(unitsProto[i].count);
			}
			else
			{
				temp = generateElement(BaseModel<UnitModel>.getByTID(unitsProto[i].tid, unitsProto[i].level), _prodList.transform);
				temp.updateData(unitsProto[i].count);
				_productonList.Add(unitsProto[i].tid, temp);
			}
		}

		for(int i = 0; i < listToDestroyTmp.Count; i++)
		{	
			GameObject aux = _productonList[listToDestroyTmp[i]].gameObject;
			aux.transform.SetParent(null);
			GameObject.Destroy(aux);
			_productonList.Remove(listToDestroyTmp[i]);
		}

		// With local counting, the countdown is seeded from the production here; otherwise the
		// bar, totals and capacity are refreshed straight away.
		if(!_readingAllFrames)
		{
			if(_curProd.getTimePrototypes().Count > 0)
			{
				_timeStamp = _curProd.getTimeProtoypeInProgress().remainingSecGroup;
				_totalCurUnit = _curProd.getTimeProtoypeInProgress().totalSecPerUnit;
			}
		}

		else if(_curProd.getTimePrototypes().Count > 0)
		{
			checkTimeAndBar();
			checkTotalTimeAndCost();
            checkCapacity();
		}
        _prodList.Reposition(true);

        // Run last so that a lack of housing room can switch the footer to the paused text after
        // the rebuild.
        checkFinishNowButton();

    }

    private void checkFinishNowButton()
    {
        if (_prodMan.isProductionOn(_barrack.getID()))
        {
            _curProd = _prodMan.getProduction(_barrack.getID()) as UnitProduction;

            // Only the first queued unit is checked: if its housing space does not fit, the queue
            // is shown as paused while `_producing` stays as it is.
            UnitProfiles.UnitP uProto = _curProd.getUnitPrototypes()[0];
            int unitCost = BaseModel<UnitModel>.getByTID(uProto.tid, uProto.level).HousingSpace;
            if (!Singleton<Requirements>.Instance.haveEnoughEmptyResource(EResource.POBLATION, unitCost))
            {
                pauseProduction(true, false);
            }
        }

    }

    /// <summary>
    /// With `isPause` true, the finish elements are swapped for the paused text and `_producing` is
    /// cleared only when `stopProducing` is true. With `isPause` false, only `_producing` may
    /// change; the finish elements come back in `createProduction`.
    /// </summary>
    public void pauseProduction(bool isPause, bool stopProducing = true)
    {
        if(isPause)
        {
            if(!_pauseProductionText.gameObject.activeSelf)
            {
                _finishElements.gameObject.SetActive(false);
                _pauseProductionText.gameObject.SetActive(true);
            }

            _producing = stopProducing ? false : _producing;
        }
        else
        {
            _producing = stopProducing ? true : _producing;
        }        
    }

	private void addListeners()
	{
		// Removing first keeps the manager handlers from being attached twice when `updateData`
		// runs again.
		removeListener();
		_prodMan.OnProductionStart += handleOnProductionStart;
		_prodMan.OnProductionFinish += handleOnProductionFinish;
		_prodMan.OnUnitPrototypeInProgressChanged += handleOnUnitPrototypeInProgressChanged;
		_prodMan.OnProduceAUnit += handleOnProduceAUnit;
		_prodMan.OnProductionChanged += handleOnProductionChanged;
        _prodMan.OnProductionPaused += handleOnProductionPaused;

        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(EResource.POBLATION, handleOnChangePoblation);
        _barrack.OnCapacityChange += checkCapacity;
    }

    public void removeListener()
	{
		_prodMan.OnProductionStart -= handleOnProductionStart;
		_prodMan.OnProductionFinish -= handleOnProductionFinish;
		_prodMan.OnUnitPrototypeInProgressChanged -= handleOnUnitPrototypeInProgressChanged;
		_prodMan.OnProduceAUnit -= handleOnProduceAUnit;
		_prodMan.OnProductionChanged -= handleOnProductionChanged;
        _prodMan.OnProductionPaused -= handleOnProductionPaused;

        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(EResource.POBLATION, handleOnChangePoblation);
        _barrack.OnCapacityChange -= checkCapacity;
    }

    
    public void handleOnProductionPaused(int buildingID, Productions.Production production)
    {
        checkCapacity();

        if (buildingID == _barrack.getID())
            pauseProduction(_curProd.isPaused());
    }
    
    public void handleOnProductionChanged(int buildingID, Productions.Production production)
	{
        checkCapacity();

        if (buildingID == _barrack.getID())
			checkProducting();
	}

	/// <summary>
	/// A produced unit lowers its row's count by one. A row whose count is already zero triggers a
	/// full rebuild instead.
	/// </summary>
	public void handleOnProduceAUnit(int buildingID, TID tid, int level, int unitID)
	{
        checkCapacity();

        if (buildingID == _barrack.getID())
		{
			GUIBarrackProductionElemnt temp;
			if(_productonList.TryGetValue(tid, out temp))
			{
				//dissminuir a producao na somatoria (se fo o ultimo, atualizar a producao)
				if(temp.getAmount() > 0)
                {
                    checkFinishNowButton();
                    temp.modifyAmount(-1);
					if(!_readingAllFrames)
						_timeStamp = _curProd.getTimeProtoypeInProgress().remainingSecPerUnit;
				}
                else
					checkProducting();
			}
		}
	}

	public void handleOnUnitPrototypeInProgressChanged(int buildingID, Productions.Production production)
        {
            checkCapacity();

            if (buildingID == _barrack.getID())
				checkProducting();
		}

	public void handleOnProductionFinish(int buildingID, Productions.Production production)
        {
            checkCapacity();
            if (buildingID == _barrack.getID())
				checkProducting();
		}

	public void handleOnProductionStart(int buildingID, Productions.Production production)
        {
            checkCapacity();
            if (buildingID == _barrack.getID())
				checkProducting();
		}

	/// <summary>
	/// A full population does not stop production; it only shows the paused footer.
	/// </summary>
	public void handleOnChangePoblation(int current, int max)
	{
        checkCapacity();

        if (current >= max)
        {
            pauseProduction(true, false);
        }
	}

	private GUIBarrackProductionElemnt generateElement(UnitModel info, Transform parent)
	{
		GUIBarrackProductionElemnt newObject;

		newObject =  GameObject.Instantiate(_prefabElemnt) as GUIBarrackProductionElemnt;
		newObject.transform.SetParent(parent);
		newObject.transform.localScale = Vector3.one;

        newObject.init(_barrackDialog, info);

        return newObject;
	}

	/// <summary>
	/// Fill is the completed fraction of the current unit. For example, 5 seconds left of 20 gives
	/// 1 - 5/20 = 0.75.
	/// </summary>
	private void checkTimeAndBar()
	{
		float time;
		float totalUnit;

		if(_readingAllFrames)
		{
			time = _curProd.getTimeProtoypeInProgress().remainingSecPerUnit;
			totalUnit = _curProd.getTimeProtoypeInProgress().totalSecPerUnit;
		}
		else
		{
			// The local countdown is decremented by the frame time and clamped so the bar never
			// passes full.
			time = Mathf.Max((_timeStamp -= Time.deltaTime), 0);
			totalUnit = _totalCurUnit;
		}

        _remainingTime.text = TimeUtils.getTimeString(time, false, 2);
		_bar.fillAmount = 1 - (time/totalUnit);
	}

	/// <summary>
	/// Totals the queue's remaining time: the first unit counts only its remaining seconds and each
	/// further unit its full training time. For example, three units of 20 s with 5 s left gives 5
	/// + 20 + 20 = 45, shown as 46.
	/// </summary>
	private void checkTotalTimeAndCost()
	{
		float totalTimeTrainning = 0.0f;
		IList<TimePrototypeHelper.TimePrototype> timePrototypes = _curProd.getTimePrototypes();
		List<UnitProfiles.UnitP> unitsPrototypes = _curProd.getUnitPrototypes();

		ResourceManager resM = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();
		UnitModel info;
		bool first = true;
		int housingSpace = resM.getCurrentValue(EResource.POBLATION);

        bool stop = false;
		for(int i = 0; i < unitsPrototypes.Count && !stop; i++)
		{
			info = BaseModel<UnitModel>.getByTID(unitsPrototypes[i].tid, unitsPrototypes[i].level);
			for(int j = 0; j < unitsPrototypes[i].count && !stop; j++)
			{
                housingSpace += info.HousingSpace;
                if (first)
                {
                    totalTimeTrainning += timePrototypes[0].remainingSecPerUnit;
                    first = false;
                }
                else
                {
                    totalTimeTrainning += info.TrainingTime;
                }
            }
		}
        // One extra second is added to the total before it is displayed and priced.
        totalTimeTrainning++;
		_remainingTotalTime.text = TimeUtils.getTimeString(totalTimeTrainning, false, 2);
		// The gem price comes from the resource manager's time-to-gems rule, applied to the padded
		// total.
		_gemsToFinish = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().gemsForTime(totalTimeTrainning);
		_costToFinish.text = string.Empty + ( _gemsToFinish);
	}

	/// <summary>
	/// Writes the queue fill as "used/max" and projects population after training. The projection
	/// adds the housing of every queued unit in all barracks to the current population; for
	/// example, current 10 plus three queued units of space 2 shows 16/max.
	/// </summary>
	public void checkCapacity()
	{
		_trainingQueue.text = _barrack.getCapacity().getCapacity() + "/" + _barrack.getCapacity().getMaxCapacity();
		int maxPob = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.POBLATION);
		int currentPob = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.POBLATION);

        UnitProduction prod;
        foreach (Building b in Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_BARRACK))
        {
            // Other barracks are counted only after this view has bound a production of its own.
            if (_prodMan.isProductionOn(b.getID()) && _curProd != null)
            {
                prod = (UnitProduction)Singleton<UnitProductionManager>.Instance.getProduction(b.getID());

                foreach(UnitProfiles.UnitP u in prod.getUnitPrototypes())
                currentPob += BaseModel<UnitModel>.getByTID(u.tid, u.level).HousingSpace * u.count;
            }
        }

        _housingSpaceAfterTraining.text = currentPob + "/" + maxPob;

        checkFinishNow();
    }

    /// <summary>
    /// The button is greyed, and finishing refused, when the whole queue's housing space does not
    /// fit in the free population.
    /// </summary>
    public void checkFinishNow()
    {
        Productions.UnitProduction prod = Singleton<UnitProductionManager>.Instance.getProduction(_barrack.getID()) as UnitProduction;
        if (prod != null)
        {
            if (!Singleton<Requirements>.Instance.haveEnoughEmptyResource(EResource.POBLATION, prod.getUnitProfiles().getHousingSpace()))
            {
                if (_finishNowButton.image.color != Color.gray)
                    _finishNowButton.image.color = Color.gray;

                _canFinishNow = false;
            }
            else
            {
                if (_finishNowButton.image.color != Color.white)
                    _finishNowButton.image.color = Color.white;

                _canFinishNow = true;
            }
        }
    }

    /// <summary>
    /// Per frame while producing: a running queue refreshes its timers, and a queue the manager
    /// reports as paused switches to the paused state, which also clears `_producing`.
    /// </summary>
    void Update()
	{
		if(_producing)
		{
            if (!_curProd.isPaused())
            {
                if (_curProd.getTimePrototypes().Count > 0)
                {
                    checkTimeAndBar();
                    checkTotalTimeAndCost();
                }
            }
            else
            {
                pauseProduction(true, true);
            }
        }
	}

    /// <summary>
    /// Gems are spent through the GUI manager first; the dialog is told to finish only if spending
    /// succeeds. Without room, a red message is shown instead.
    /// </summary>
    public void clickInFinishNow()
    {
        if(Singleton<GUIManager>.Instance != null)
        {
            if (_canFinishNow)
            {
                if (Singleton<GUIManager>.Instance.spendGems(_gemsToFinish))
                {
                    _barrackDialog.clickInFinishNow(_gemsToFinish);
                }
            }
            else
            {
                string text = TextModel.findByNameAndReplaceLbs(TID.TID_BARRACK_PRODUCTION_CANNOT_FINISH_NOW);
                Singleton<BothGUIManager>.Instance.showMessage(text, Color.red);
            }
        }
    }
}
