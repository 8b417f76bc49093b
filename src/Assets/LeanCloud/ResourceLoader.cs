/*
 * Shows the per-building HUD widgets on the battle map: a barrack's production timer, its "train"
 * prompt and the icon of the unit being trained, plus a collector boost marker, the accept/decline
 * buttons for placing a building, a defense army capacity counter and two signal icons. Each
 * widget derives from BHUD, works on the building held in _bmEntity, places itself above that
 * building, subscribes in registerAllListeners to events from the building or from a manager
 * singleton, and switches its graphic with show and hide. The three barrack widgets share one
 * UnitProductionManager and drop its events unless the event's building ID equals their own
 * building's ID. Several of them also re-read production state from the manager when the battle
 * map scene finishes loading, instead of relying only on events. Every OnDestroy override here
 * returns early while the game is reloading or quitting, which skips all of its unsubscribing.
 */
using System.Collections.Generic;
using Productions;
using UnityEngine;
using UnityEngine.UI;

    /// <summary>
    /// Fill bar and countdown for the unit a barrack is training. Update polls the manager every
    /// frame while the component is enabled, so the handlers below turn the `enabled` flag on and
    /// off together with show and hide to start and stop that polling.
    /// </summary>
    public class BHUDBarrackProductionTimeBar : BHUD
    {
        private TMPro.TextMeshProUGUI _text;
        private Image _bar;
        /// <summary>
        /// Set on the first init call so that later calls return at once.
        /// </summary>
        private bool _initialized = false;
        /// <summary>
        /// Production for this building, cached by the start handler or by the scene-load handler;
        /// Update reads its completion state every frame.
        /// </summary>
        private UnitProduction _unitProduction;
        private UnitProductionManager _prodM;
        /// <summary>
        /// Time snapshot most recently read in Update.
        /// </summary>
        private TimePrototypeHelper.TimePrototype _time;

        public override void init()
        {
            // init can run more than once; only the first call finds the label and bar and decides
            // visibility.
            if (_initialized)
            {
                return;
            }
            base.init();
            // Cached for onBattaleMapLoaded and Update, which use this field rather than the
            // singleton accessor.
            _prodM = UnitProductionManager.Instance;
            _initialized = true;
            _text = GetComponentInChildren<TMPro.TextMeshProUGUI>();
            _text.color = Color.white;
            // The label starts as the building's localized name, with an empty replacement list;
            // onRemainingSecChanged overwrites it once Update runs.
            _text.text = TextModel.findByNameAndReplaceLbs(_bmEntity.getCommonModel().getNameTID(), new KeyValuePair<string, string>[0]);
            // Needs a child named "ProductionBarSprite" that has an Image; only its fillAmount is
            // changed later.
            _bar = transform.Find("ProductionBarSprite").GetComponent<Image>();

            // Only barracks get their visibility decided here; any other building type keeps the
            // state base.init left.
            if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK)
            {
                // Visible only when production is on and not paused. For example, production that
                // is on but paused gives false, so the widget is hidden and disabled.
                bool isVisible = Singleton<UnitProductionManager>.Instance.isProductionOn(_bmEntity.getID());
                isVisible &= !Singleton<UnitProductionManager>.Instance.isProductionPaused(_bmEntity.getID());
                if (isVisible)
                {
                    // Runs the start handler directly so _unitProduction is cached before Update
                    // first dereferences it.
                    onOnProductionStart(_bmEntity.getID(), Singleton<UnitProductionManager>.Instance.getProduction(_bmEntity.getID()));
                }

                if (isVisible)
                {
                    show();
                }
                else
                {
                    hide();
                    // Disabling the component stops Update, so a hidden bar does not poll the
                    // timer.
                    enabled = false;
                }
            }
        }

        /// <summary>
        /// Subscribes to the barrack's own register and unregister hooks, so the manager
        /// subscriptions follow whatever the barrack raises, and to the scene-load event. It then
        /// registers the manager handlers at once instead of waiting for the barrack's hook.
        /// </summary>
        protected override void registerAllListeners()
        {
            setPositionInMiddleTop();
            if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK)
            {
                Barrack barrack = (Barrack)_bmEntity;
                barrack.OnRegisterListenersHandler += onRegisterListenersHandler;
                barrack.OnUnRegisterListenersHandler += onRemoveListenersHandler;
                Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattaleMapLoaded;
                onRegisterListenersHandler();
                return;
            }
        }

        private void onRegisterListenersHandler()
        {
            // Removing first keeps a single copy of each handler when the barrack raises its
            // register hook more than once. In C#, removing a delegate that is not subscribed
            // changes nothing.
            onRemoveListenersHandler();
            Singleton<UnitProductionManager>.Instance.OnProductionStart += onOnProductionStart;
            Singleton<UnitProductionManager>.Instance.OnProductionFinish += onProductionFinishHandler;
            Singleton<UnitProductionManager>.Instance.OnProductionPaused += onProductionPaused;
        }

        private void onRemoveListenersHandler()
        {
            // When the manager instance is null there is nothing to unsubscribe from, so the body
            // is skipped.
            if (UnitProductionManager.Instance!=null)
            {
                Singleton<UnitProductionManager>.Instance.OnProductionStart -= onOnProductionStart;
                Singleton<UnitProductionManager>.Instance.OnProductionFinish -= onProductionFinishHandler;
                Singleton<UnitProductionManager>.Instance.OnProductionPaused -= onProductionPaused;
            }

            
        }

        /// <summary>
        /// Rebuilds visibility from the manager after the battle map loads. It does nothing until
        /// init has cached _prodM.
        /// </summary>
        private void onBattaleMapLoaded()
        {
            if (_prodM != null)
            {
                if (_prodM.isProductionOn(_bmEntity.getID()))
                {
                    if (_unitProduction == null)
                    {
                        // Fetches the production only when neither init nor the start handler has
                        // cached one.
                        _unitProduction = (UnitProduction)_prodM.getProduction(_bmEntity.getID());
                    }
                    if (!_unitProduction.isPaused())
                    {
                        enabled = true;
                        show();
                    }
                    else
                    {
                        enabled = false;
                        hide();
                    }
                }
                else
                {
                    hide();
                }
            }
        }

        private void onOnProductionStart(int buildingID, Production production)
        {
            // The manager raises this event for every building; the ID check drops all others.
            if (buildingID == _bmEntity.getID())
            {
                _unitProduction = (UnitProduction)production;
                if (!_unitProduction.isPaused())
                {
                    // Skips show when the widget is already visible, so a repeated start event
                    // does not show it a second time.
                    if (!isVisible())
                    {
                        enabled = true;
                        show();
                    }
                }
                else
                {
                    enabled = false;
                    hide();
                }
            }
        }

        /// <summary>
        /// Treats the event as a toggle and reads the production's paused flag to decide: paused
        /// hides and stops polling, resumed shows and restarts it.
        /// </summary>
        private void onProductionPaused(int buildingID, Production production)
        {
            if (buildingID == _bmEntity.getID())
            {
                if (production.isPaused())
                {
                    enabled = false;
                    hide();
                }
                else
                {
                    if (!isVisible())
                    {
                        enabled = true;
                        show();
                    }
                }
            }
        }

        /// <summary>
        /// Any finish for this barrack stops polling and hides the bar.
        /// </summary>
        private void onProductionFinishHandler(int buildingID, Production production)
        {
            if (buildingID == _bmEntity.getID())
            {
                enabled = false;
                hide();
            }
        }
        
        /// <summary>
        /// Reads the time snapshot fresh from the manager each frame; the cached _unitProduction is
        /// used only for the completion check.
        /// </summary>
        void Update()
        {
            if (!_unitProduction.isCompleted())
            {
                _time = (_prodM.getProduction(_bmEntity.getID()) as UnitProduction).getTimeProtoypeInProgress();
                float remainingSec = _time.remainingSecPerUnit;
                int totalSec = _time.totalSecPerUnit;
                onRemainingSecChanged(remainingSec, totalSec);
            }
        }

        public override void setPositionInMiddleTop()
        {
            base.setPositionInMiddleTop();
        }

        /// <summary>
        /// Fill is the completed fraction: 1 - remaining/total. For example, 15 s left of 60 gives
        /// 1 - 0.25 = 0.75, so the bar is three-quarters full. With float division, a total of zero
        /// gives infinity or NaN.
        /// </summary>
        private void onRemainingSecChanged(float remainingSec, float totalSec)
        {
            float total = 1 - remainingSec / totalSec;
            _bar.fillAmount = total;
            // The label switches from the building name to the remaining time as formatted by
            // TimeUtils.
            string time = TimeUtils.getTimeString(remainingSec, false, 2);
            _text.text = time;
        }

        /// <summary>
        /// Outside reload and quit, removes the manager handlers, the barrack hooks and the
        /// scene-load handler before the base teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
                return;
            onRemoveListenersHandler();
            if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK)
            {
                Barrack barrack = (Barrack)_bmEntity;
                barrack.OnRegisterListenersHandler -= onRegisterListenersHandler;
                barrack.OnUnRegisterListenersHandler -= onRemoveListenersHandler;
            }
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattaleMapLoaded;
            base.OnDestroy();
        }

        /// <summary>
        /// Unity calls this with false when the app resumes; running Update once then refreshes the
        /// bar and text without waiting for the next frame.
        /// </summary>
        void OnApplicationPause(bool paused)
        {
            if (!paused)
                Update();
        }
    }
    /// <summary>
    /// Prompt over an idle barrack. It is shown only when the barrack is not selected, not
    /// upgrading or being created, has no production, and population is not full.
    /// </summary>
    public class BHUDBarrackProductionTrain : BHUD
    {
        /// <summary>
        /// Tint applied to the widget's Image in init; public, so it can be set in the Inspector.
        /// </summary>
        public Color _defaultColor = Color.white;

        public override void init()
        {
            base.init();
            hide();
            // Each call to this override doubles the size again, so it is called only here in
            // init.
            setPositionInMiddleTop();
            GetComponent<Image>().color = _defaultColor;
           
        }

        public override void setPositionInMiddleTop()
        {
            base.setPositionInMiddleTop();
            // Doubles the size set by the base placement; for example, 40x40 becomes 80x80.
            Vector2 a = GetComponent<RectTransform>().sizeDelta * 2;
            GetComponent<RectTransform>().sizeDelta = a;
        }

        protected override void registerAllListeners()
        {
            if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK)
            {
                // Removing and then adding keeps exactly one scene-load subscription if
                // registerAllListeners runs again.
                Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
                Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += battleMapLoaded;
                // In the village, the listeners are attached right away instead of only when the
                // scene-load event fires.
                if (Singleton<SceneManager>.Instance.isVillage())
                {
                    battleMapLoaded();
                }
                
                return;
            }
        }

        /// <summary>
        /// Attaches the selection, upgrade, production, capacity and population listeners, then
        /// settles the first visibility by evaluating the barrack as deselected.
        /// </summary>
        private void battleMapLoaded()
        {
            _bmEntity.getListenersInterface().addSelectedListener(setSelected, 1);
            _bmEntity.getListenersInterface().addStartUpgradeListener(startUpgrade);
            _bmEntity.getListenersInterface().addFinishUpgradeListener(finishUpgrade);
            Singleton<UnitProductionManager>.Instance.OnProductionStart += onOnProductionStart;
            Singleton<UnitProductionManager>.Instance.OnProductionFinish += onProductionFinishHandler;
            Singleton<UnitProductionManager>.Instance.OnProductionPaused += onProductionPaused;
            if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK)
            {
                Barrack _barrack = (Barrack)_bmEntity;
                _barrack.OnCapacityChange += onCapacityChange;
            }

            // The population listener is attached only when the main player has a resource
            // manager.
            if(Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM() != null)
            {
                Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(EResource.POBLATION, onChangeInResource);
            }
            
            setSelected(false);
        }

        /// <summary>
        /// Reverses battleMapLoaded and also drops the scene-load subscription.
        /// </summary>
        private void onRemoveListenersHandler()
        {
            _bmEntity.getListenersInterface().removeSelectedListener(setSelected);
            _bmEntity.getListenersInterface().removeStartUpgradeListener(startUpgrade);
            _bmEntity.getListenersInterface().removeFinishUpgradeListener(finishUpgrade);
            Singleton<UnitProductionManager>.Instance.OnProductionStart -= onOnProductionStart;
            Singleton<UnitProductionManager>.Instance.OnProductionFinish -= onProductionFinishHandler;
            Singleton<UnitProductionManager>.Instance.OnProductionPaused -= onProductionPaused;
            if (_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK)
            {
                Barrack _barrack = (Barrack)_bmEntity;
                _barrack.OnCapacityChange -= onCapacityChange;
            }
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(EResource.POBLATION, onChangeInResource);
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;

        }

        /// <summary>
        /// Starting production means the barrack is busy, so the prompt is hidden.
        /// </summary>
        private void onOnProductionStart(int buildingID, Production production)
        {
            if (buildingID == _bmEntity.getID())
            {
               setShow(false);
            }
        }

        /// <summary>
        /// Both pause and resume hide the prompt, because either way a production exists for this
        /// barrack.
        /// </summary>
        private void onProductionPaused(int buildingID, Production production)
        {
            if (buildingID == _bmEntity.getID())
            {
                setShow(false);
            }
        }

        /// <summary>
        /// The prompt returns only when the finished production is not paused, the barrack is not
        /// selected and population has room. For example, a finish with population full (isFull
        /// true) calls setShow(false).
        /// </summary>
        private void onProductionFinishHandler(int buildingID, Production production)
        {
            if (buildingID == _bmEntity.getID())
            {
                if (!production.isPaused())
                {
                    if (!_bmEntity.getController().isSelected())
                    {
                        bool full = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().isFull(EResource.POBLATION);
                        setShow(!full);
                    }
                    else
                    {
                        setShow(false);
                    }
                }
                else
                {
                    setShow(false);
                }
            }
        }
        /// <summary>
        /// A change of capacity runs the deselected check again, unless the player is looking at
        /// the barrack.
        /// </summary>
        public void onCapacityChange()
        {
            Barrack _barrack = (Barrack)_bmEntity;
            if (!_barrack.getController().isSelected())
            {
                setSelected(false);
            }
        }

        /// <summary>
        /// In both branches an unselected barrack is checked again through setSelected(false),
        /// which does its own population-full test.
        /// </summary>
        public void onChangeInResource(int currentPoblation, int maxPoblation)
        {
            if (currentPoblation < maxPoblation)
            {
                if (!_bmEntity.getController().isSelected())
                {
                    setSelected(false);
                }
            }
            else
            {
                if (!_bmEntity.getController().isSelected())
                {
                    setSelected(false);
                }
            }
        }

        public void startUpgrade()
        {
            setShow(false);
        }

        /// <summary>
        /// After an upgrade ends, the deselected check runs again so the prompt can come back.
        /// </summary>
        public void finishUpgrade(bool ok)
        {
            if (!_bmEntity.getController().isSelected())
            {
                setSelected(false);
            }
        }

        /// <summary>
        /// Selection listener, also called directly to re-evaluate. Selecting always hides the
        /// prompt; deselecting runs the checks below. It returns true on every path.
        /// </summary>
        public bool setSelected(bool selected)
        {
            if (selected)
            {
                setShow(false);
            }
            else
            {
                // While the building is upgrading or being created, it returns without changing
                // the current visibility.
                if (_bmEntity.getController().isUpgrading() || _bmEntity.getController().isCreating())
                {
                    return true;
                }
                bool hasProductionOn = false;
                // Any non-null production counts as busy, whether it is paused or running.
                Production production = Singleton<UnitProductionManager>.Instance.getProduction(_bmEntity.getID());
                if (production != null)
                {
                    hasProductionOn = true;
                }
                if (!hasProductionOn)
                {
                    if (!Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().isFull(EResource.POBLATION))
                    {
                        // Shows the prompt only when the GameObject is not active itself, so an
                        // already active prompt is not shown again.
                        if (!gameObject.activeSelf)
                        {
                            setShow(true);
                        }
                    }
                    else
                    {
                        setShow(false);
                    }
                }
                else
                {
                    setShow(false);
                }
                
            }

            return true;
        }
        public void setShow(bool showGraphic)
        {
            if (showGraphic)
                show();
            else
                hide();
        }

        /// <summary>
        /// Removes the scene-load handler, runs the base teardown, then unregisters both the base
        /// listeners and the ones attached in battleMapLoaded.
        /// </summary>
        protected override void OnDestroy()
        {
            if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
                return;
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
            base.OnDestroy();
            this.unRegisterAllListeners();
            onRemoveListenersHandler();
           
        }

    }
    /// <summary>
    /// Icon of the unit type a barrack is currently training. It is visible while production is on,
    /// and its sprite changes whenever the manager reports a new unit in progress.
    /// </summary>
    public class BHUDBarrackProductionUnitImage : BHUD
    {
        /// <summary>
        /// Set on the first init call so that the scene-load subscription below is added only once.
        /// </summary>
        private bool _initialized = false;

        public override void init()
        {
            if (_initialized)
            {
                return;
            }

            base.init();

            _initialized = true;
            // Unlike the timer bar, this checks only whether production is on, not whether it is
            // paused. The show override also loads the unit icon.
            bool isVisible = Singleton<UnitProductionManager>.Instance.isProductionOn(_bmEntity.getID());
            if (isVisible)
            {
                show();
            }
            else
            {
                hide();
            }
            setPositionInMiddleTop();
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
        }

        protected override void registerAllListeners()
        {
            if(_bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_BARRACK)
            {
                Barrack barrack = (Barrack)_bmEntity;
                barrack.OnRegisterListenersHandler += onRegisterListenersHandler;
                barrack.OnUnRegisterListenersHandler += onRemoveListenersHandler;
                onRegisterListenersHandler();
            }
        }

        private void onRegisterListenersHandler()
        {
            Singleton<UnitProductionManager>.Instance.OnProductionStart += onProductionStart;
            Singleton<UnitProductionManager>.Instance.OnProductionFinish += onProductionFinishHandler;
            Singleton<UnitProductionManager>.Instance.OnProductionPaused += onProductionPauseHandler;
            Singleton<UnitProductionManager>.Instance.OnUnitPrototypeInProgressChanged += onUnitPrototypeInProgressChanged;
        }

        private void onRemoveListenersHandler()
        {
            Singleton<UnitProductionManager>.Instance.OnProductionStart -= onProductionStart;
            Singleton<UnitProductionManager>.Instance.OnProductionFinish -= onProductionFinishHandler;
            Singleton<UnitProductionManager>.Instance.OnProductionPaused -= onProductionPauseHandler;
            Singleton<UnitProductionManager>.Instance.OnUnitPrototypeInProgressChanged -= onUnitPrototypeInProgressChanged;
        }

        /// <summary>
        /// Same check as the timer bar's scene-load handler, but it reads the production fresh from
        /// the manager each time.
        /// </summary>
        private void onBattleMapLoaded()
        {
            UnitProductionManager unitProductionManager = Singleton<UnitProductionManager>.Instance;
            if (unitProductionManager != null)
            {
                bool contains = unitProductionManager.isProductionOn(_bmEntity.getID());
                if (contains)
                {
                    
                    Production production = unitProductionManager.getProduction(_bmEntity.getID());
                    if (!production.isPaused())
                    {
                        
                        enabled = true;
                        show();
                    }
                    else
                    {
                        enabled = false;
                        hide();
                    }
                }
                else
                {
                    hide();
                    
                }
            }
        }
        private void onProductionStart(int buildingID, Production production)
        {
            if (buildingID == _bmEntity.getID())
            {
                // imageSetted stops repeated start events from calling show again; pause and
                // finish clear it.
                if (!imageSetted)
                {
                    imageSetted = true;
                    show();
                }
            }
        }

        private void onProductionPauseHandler(int buildingID, Production production)
        {
            if (buildingID == _bmEntity.getID())
            {
                // Pause and resume arrive on the same event; the production's paused flag decides
                // between them.
                if (production.isPaused())
                {
                    imageSetted = false;
                    hide();
                }
                else
                {
                    if (!isVisible())
                    {
                        show();
                    }
                }
            }
        }

        private void onProductionFinishHandler(int buildingID, Production production)
        {
            if (buildingID == _bmEntity.getID())
            {
                hide();
                // Clearing the flag lets the next start event show the icon again.
                imageSetted = false;
            }            
        }

        /// <summary>
        /// Switches the icon when the manager moves on to a different unit, skipping a null or
        /// completed production.
        /// </summary>
        private void onUnitPrototypeInProgressChanged(int buildingID, Production production)
        {
            if (buildingID == _bmEntity.getID())
            {
                if (production != null && !production.isCompleted())
                {
                    UnitProfiles.UnitP unit = ((UnitProduction)production).getUnitProtoypeInProgress();
                    setImage(unit.tid, unit.level);
                }
            }    
        }

        public override void setPositionInMiddleTop()
        {
            base.setPositionInMiddleTop();
            // Moves the icon one world unit to the left of the base top-middle spot.
            transform.position += Vector3.right * -1;
        }

        /// <summary>
        /// Expects the manager to hold a UnitProduction for this building whenever show is called,
        /// because it reads the unit in progress straight away.
        /// </summary>
        public override void show()
        {
            base.show();
            UnitProduction up = Singleton<UnitProductionManager>.Instance.getProduction(_bmEntity.getID()) as UnitProduction;
            UnitProfiles.UnitP unit = up.getUnitProtoypeInProgress();
            setImage(unit.tid, unit.level);
        }

        /// <summary>
        /// TID of the icon on display; until the first setImage call it holds the enum's default
        /// value.
        /// </summary>
        private TID _currentTID;
        private bool imageSetted = false;
        /// <summary>
        /// Reloads the sprite only when the TID changes. Because only the TID is compared, a change
        /// of level alone keeps the current sprite.
        /// </summary>
        private void setImage(TID tid, int level)
        {
            if (_currentTID != tid)
            {
                _currentTID = tid;
                // Looks up the sprite by the IconExportName of the unit model for this TID and
                // level.
                Sprite image = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(BaseModel<UnitModel>.getByTID(tid, level).IconExportName);
                transform.Find("UnitImage").GetComponent<Image>().sprite = image;
            }
        }

        protected override void OnDestroy()
        {
            if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
                return;

            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapLoaded;

            onRemoveListenersHandler();
            base.OnDestroy();
        }
    }
    /// <summary>
    /// Marker over a resource building, switched by the building's OnBoost event.
    /// </summary>
    public class BHUDBoostCollector : BHUD
    {
        public override void init()
        {
            base.init();
            setPositionInMiddleTop();
            hide();
        
        }
        protected override void registerAllListeners()
        {
            BuildingResource res = (BuildingResource)_bmEntity;
            // Removing and then adding keeps a single OnBoost subscription if listeners are
            // registered again.
            res.OnBoost -= setShow;
            res.OnBoost += setShow;    
          
        }

        public void setShow(bool showSignal)
        {
            if (showSignal)
                show();
            else
                hide();
        }

        protected override void OnDestroy()
        {
            if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
                return;
            base.OnDestroy();
            BuildingResource res = (BuildingResource)_bmEntity;
            res.OnBoost -= setShow;
        }
    }
    /// <summary>
    /// Accept and decline buttons shown while a building is being placed. The accept button is
    /// greyed out while the current spot cannot be built on.
    /// </summary>
    public class BHUDConstruction : BHUD
    {
        public override void init()
        {
            Button a = transform.FindChild("ConstructionAcceptSprite").GetComponent<Button>();
            Button b = transform.FindChild("ConstructionDeclineSprite").GetComponent<Button>();
            //clear all listener tied to
            a.onClick.RemoveAllListeners();
            b.onClick.RemoveAllListeners();

            // Each button gets a brand-new click event holding one handler. RemoveAllListeners
            // clears only listeners added at runtime, so replacing onClick also drops any handlers
            // wired in the Inspector.
            Button.ButtonClickedEvent click = new Button.ButtonClickedEvent();
            click.AddListener(clickOnAcceptButton);
            a.onClick = click;

            click = new Button.ButtonClickedEvent();
            click.AddListener(clickOnDeclineButton);
            b.onClick = click;
        }

        /// <summary>
        /// Binds the widget to a building. Passing selected true places it, registers the can-build
        /// listener and re-enables the buttons; passing false unregisters and hides it.
        /// </summary>
        public void setupWith(BattleMapGameEntity battleMapEntity, bool selected = false)
        {
            _bmEntity = battleMapEntity;
            if (selected)
            {
                setPositionInMiddleTop();
                this.registerAllListeners();
                setEnableButtons(true);
            }
            else
            {
                this.unRegisterAllListeners();
                this.hide();
            }
        }

        protected override void registerAllListeners()
        {
            // The can-build listener is attached only while the entity is pre-creating and the
            // touch controller is in the creating-building state.
            if (_bmEntity.getController().isPreCreating() && Singleton<TouchController>.Instance.getState() == TouchController.TouchState.CREATING_BUILDING)
            {
                _bmEntity.getListenersInterface().addCanBuildListener(updateCanBuild, 1);
            }
            // Deactivating and then reactivating the GameObject makes Unity run OnDisable and then
            // OnEnable on its components.
            gameObject.SetActive(false);
            gameObject.SetActive(true);
        }

        public override void unRegisterAllListeners()
        {
            base.unRegisterAllListeners();
            if (_bmEntity != null)
            {
                _bmEntity.getListenersInterface().removeCanBuildListener(updateCanBuild);
            }
        }
        
        /// <summary>
        /// The y position is the building's center plus half its height in tiles times half the
        /// tile height, plus _offsetYPosition. For example, a height of 4 tiles with a tile height
        /// of 2 adds 4 * 0.5 * 1 = 2 above the center.
        /// </summary>
        public override void setPositionInMiddleTop()
        {
            Point pi = _bmEntity.getCommonModel().getTotalSize();
            float xpos = _bmEntity.getCenter().x;
            float ypos = _bmEntity.getCenter().y + (pi.y * 0.5f* (Constants.BATTLE_MAP_TILE_SIZE_Y * 0.5f)) + _offsetYPosition;
            CSTransform.setPosition(transform, xpos, ypos);
        }

        /// <summary>
        /// Can-build listener. It repositions the buttons on every call so they follow the
        /// building, and greys out and blocks the accept button while building is not allowed. A
        /// null entity tears the widget down.
        /// </summary>
        private bool updateCanBuild(bool canBuild)
        {
            if(_bmEntity == null)
            {
                setupWith(null, false);
                return true;
            }
            setPositionInMiddleTop();
            // Returns early only when both tests fail: the entity is not pre-creating and the
            // touch state is not creating-building.
            if (!_bmEntity.getController().isPreCreating() && Singleton<TouchController>.Instance.getState() != TouchController.TouchState.CREATING_BUILDING)
            {
                return true;
            }

            Image confirmImage = transform.Find("ConstructionAcceptSprite/Button").GetComponent<Image>();
            Button button = transform.Find("ConstructionAcceptSprite").GetComponent<Button>();
            if (canBuild)
            {
                confirmImage.color = Color.white;
                button.interactable = true;
            }
            else
            {
                confirmImage.color = Color.grey;
                button.interactable = false;
            }

            return true;
        }

        public void clickOnAcceptButton()
        {
            // Disabling the buttons makes further clicks do nothing until setupWith(…, true)
            // enables them again.
            setEnableButtons(false);
            Singleton<BattleMap>.Instance.addEffectAndPlay("GUIButtonEffect", 0.0f, 0.0f, 0.0f, 0.0f, 0.0f);
            Singleton<BuildingManager>.Instance.addCurrentEntity();
        }

        public void clickOnDeclineButton()
        {
            setEnableButtons(false);
            Singleton<BattleMap>.Instance.addEffectAndPlay("GUIButtonEffect", 0.0f, 0.0f, 0.0f, 0.0f, 0.0f);
            // Declining hides the shared confirmation buttons and the move arrow, then deletes the
            // pending entity.
            Singleton<GUIManager>.Instance.showSharedConfirmationButtons(_bmEntity, false);
            Singleton<GUIManager>.Instance.showSharedBuildingMoveArrow(null, false);
            Singleton<BuildingManager>.Instance.deleteCurrentEntity();
        }

        private void setEnableButtons(bool enable)
        {
            // GetComponentsInChildren without arguments skips inactive children, so buttons on
            // inactive objects keep their enabled state.
            Button[] comps = GetComponentsInChildren<Button>();
            foreach (Button b in comps)
            {
                b.enabled = enable;
            }
        }

        protected override void OnDestroy()
        {
            if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
                return;
            base.OnDestroy();
            _bmEntity.getListenersInterface().removeCanBuildListener(updateCanBuild);
        }
    }
    /// <summary>
    /// Forwards clicks on a collider to the parent BHUDConstruction; _accept chooses between its
    /// accept and decline actions.
    /// </summary>
    public class BHUDConstructionAcceptAndDecline : MonoBehaviour
    {
        public bool _accept;
        private BHUDConstruction _construction;
        private void Start()
        {
            _construction = GetComponentInParent<BHUDConstruction>();
        }
        /// <summary>
        /// Unity calls this when the mouse button is released over the same collider it was pressed
        /// on.
        /// </summary>
        private void OnMouseUpAsButton()
        {
            if(_accept)
            {
                _construction.clickOnAcceptButton();
            }
            else
            {
                _construction.clickOnDeclineButton();
            }
        }
    }
    /// <summary>
    /// "current/max" text over a building, shown only while the building is selected and not
    /// pre-creating.
    /// </summary>
    public class BHUDDefArmyCounter : BHUD
    {
        private TextMesh _text;
        public Color _defaultColor = Color.white;

        /// <summary>
        /// Last string written to the TextMesh, kept so the text is not reassigned when it has not
        /// changed.
        /// </summary>
        private string _currentText;

        public override void init()
        {
            base.init();
            _text = GetComponent<TextMesh>();
            _text.color = _defaultColor;
            // The starting values come from the building's collector, so init needs a
            // BuildingResource; for example, an amount of 12 and a capacity of 30 give "12/30".
            int current = ((BuildingResource)_bmEntity).getCollector().getAmount();
            int max = ((BuildingResource)_bmEntity).getCollector().getMaxCapacity();
            _text.text = _currentText = current + "/" + max;
            selectedListener(_bmEntity.getController().isSelected());
            // The offset is set before placement so that setPositionInMiddleTop uses it.
            _offsetYPosition = 0.8f;
            setPositionInMiddleTop();
        }

        protected override void registerAllListeners()
        {
            _bmEntity.getListenersInterface().addSelectedListener(selectedListener,1);
            // Only DefenseArmy entities send housing-space updates; any other building keeps the
            // text set in init.
            if (_bmEntity is DefenseArmy)
            {
                ((DefenseArmy)_bmEntity).OnHousingSpaceChange += changeInCapacity;
            }
        }

        private bool selectedListener(bool selected)
        {
            if (selected && !_bmEntity.getController().isPreCreating())
                show();
            else
                hide();
            return true;
        }

        /// <summary>
        /// For example, current 15 and max 30 give "15/30", and the TextMesh is written only when
        /// that differs from the cached text.
        /// </summary>
        private void changeInCapacity(int current, int max)
        {
            string text = current + "/" + max;
            if (_currentText != text)
            {
                _currentText = _text.text = text;
            }
        }
    }
    /// <summary>
    /// Signal over a DefenseArmy, shown or hidden by the army's OnShowSignal event.
    /// </summary>
    public class BHUDDefenseArmySignal : BHUD
    {
        private DefenseArmy _defenseArmy;
        private bool _hadTrained;

        public override void init()
        {
            base.init();
            setPositionInMiddleTop();
        }

        protected override void registerAllListeners()
        {
            _defenseArmy = (DefenseArmy)_bmEntity;
            _defenseArmy.OnShowSignal += setShow;
        }

        public void setShow(bool showGraphic)
        {
            if (showGraphic)
            {
                changeSpriteTotrainOrRefill();
                show();
            }
                
            else
                hide();
        }

        public void changeSpriteTotrainOrRefill()
        {
        }
    }
    /// <summary>
    /// Signal icon that is visible only while the army asks for it (_showing) and the building is
    /// not selected (_selected). Each of the two setters updates its own flag and then reads the
    /// other.
    /// </summary>
    public class BHUDHeroDeadSignal : BHUD
    {
        public bool _showing = false;
        public bool _selected = false;
        public override void init()
        {
            base.init();
            hide();
            setPositionInMiddleTop();
            

        }

        protected override void registerAllListeners()
        {
            // Looks up the DefenseArmy on the parent hierarchy rather than casting _bmEntity.
            DefenseArmy defenseArmy = GetComponentInParent<DefenseArmy>();
            defenseArmy.OnShowSignal += setShowing;
            defenseArmy.getController().getListeners().addSelectedListener(setSelected,1);
        }

        /// <summary>
        /// For example, with _showing true, selecting the building hides the icon and deselecting
        /// shows it again; with _showing false, selection changes nothing. It returns true on every
        /// path.
        /// </summary>
        public bool setSelected(bool selected)
        {
            _selected = selected;
            if(selected)
            {
                if(_showing)
                    setShow(false);
            }
            else
            {
                if(_showing)
                {
                    setShow(true);
                }
            }
            return true;
        }

        /// <summary>
        /// A request to show waits while the building is selected; setSelected(false) then shows
        /// the icon, because _showing is stored here.
        /// </summary>
        public void setShowing(bool showing)
        {
            _showing = showing;
            if (showing)
            {
                if(!_selected)
                    setShow(true);
            }
            else
            {
                if (!_selected)
                    setShow(false);
            }
        }

        public void setShow(bool showGraphic)
        {
            if (showGraphic)
                show();
            else
                hide();
        }
    }
