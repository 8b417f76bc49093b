/*
 * Queues unit training in a building, tracks the housing space held by its queue against a
 * per-level limit, and pauses or resumes that queue around upgrades and population changes. In a
 * village scene, init hooks scene-loading, upgrade start/finish and population callbacks. The
 * production manager's per-unit and production-changed events are attached once the map scene has
 * loaded and detached when another starts loading; OnDestroy removes every hook. Adding or
 * removing a unit updates the shared capacity, charges or refunds the training resource and sends
 * a command; each finished unit frees its housing space from the capacity.
 */
using GarnoVik.Game;
using GarnoVik.Loading;
using Productions;
using System;

namespace CoL.Entities
{
	public class Barrack : Building
	{
		/// <summary>
		/// Assigned at the end of init, so adding, removing and finishing units all require init to
		/// have run.
		/// </summary>
		private UnitProductionManager	_prodMan;
		/// <summary>
		/// Housing space currently queued, with its maximum taken from
		/// buildingModel.UnitProduction; it is created only in a village scene.
		/// </summary>
		private CapacityResource		_productionCapacity;
		/// <summary>
		/// When false, finished units play no effect one by one; finishProduction clears it so that
		/// many units finishing at once play a single effect.
		/// </summary>
		private bool					_soundPerUnit = true;

		#region Events
		/// <summary>
		/// Raised around scene loads so subscribers can drop and re-attach their own listeners.
		/// </summary>
		public delegate void ListenersDependencies();
		public event ListenersDependencies OnRegisterListenersHandler;
		public event ListenersDependencies OnUnRegisterListenersHandler;

		/// <summary>
		/// Raised after each change to the queued capacity or to its maximum.
		/// </summary>
		public delegate void CapacityChange();
		public event CapacityChange OnCapacityChange;
		#endregion

		/// <summary>
		/// Listeners and capacity are set up only in a village scene.
		/// </summary>
		public override bool init(BattleMap world, BuildingModel buildingModel, Team team, Point cell, int level, int id) 
		{
			bool ret = base.init(world, buildingModel, team, cell, level, id);

			if (Singleton<SceneManager>.Instance.isVillage()) 
			{
				Singleton<SceneManager>.Instance.OnMapSceneStartLoading += onMapSceneStartLoading;
				Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;

				getController().getListeners().addStartUpgradeListener(handleStartUpgrade);
				getController().getListeners().addFinishUpgradeListener(handleFinishUpgrade);

				Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(EResource.POBLATION, onChangeInPoblation);

				_productionCapacity = new CapacityResource(buildingModel.UnitProduction);
				// Seeds the count from any production the manager already holds for this building.
				checkCapacity();
			}

			// When no scene is loading, the loaded event will not arrive, so the setup it triggers
			// runs now.
			if (! Singleton<SceneManager>.Instance.isLoadingScene()) 
			{
				onBattleMapSceneWasLoaded();
			}

			_prodMan = Singleton<UnitProductionManager>.Instance;

			return ret;
		}

		private void onBattleMapSceneWasLoaded()
		{
			if (Singleton<SceneManager>.Instance.isVillage()) 
			{
				if (OnRegisterListenersHandler != null) 
				{
					OnUnRegisterListenersHandler();
					OnRegisterListenersHandler();
				}

				// Removing each handler before adding it keeps a single subscription even when
				// this runs both from init and from the scene event.
				Singleton<UnitProductionManager>.Instance.OnProduceAUnit -= this.onProduceAUnitHandler;
				Singleton<UnitProductionManager>.Instance.OnProduceAUnit += this.onProduceAUnitHandler;
				Singleton<UnitProductionManager>.Instance.OnProductionChanged -= this.onProductionChanged;
				Singleton<UnitProductionManager>.Instance.OnProductionChanged += this.onProductionChanged;
				checkCapacity();
			}
		}

		private void onMapSceneStartLoading(IScene oldScene, IScene curScene)
		{
			if (OnUnRegisterListenersHandler != null)
			{
				OnUnRegisterListenersHandler();
			}

			Singleton<UnitProductionManager>.Instance.OnProduceAUnit       -= this.onProduceAUnitHandler;
			Singleton<UnitProductionManager>.Instance.OnProductionChanged  -= this.onProductionChanged;
		}

		/// <summary>
		/// Production is paused while the building upgrades; handleFinishUpgrade resumes it.
		/// </summary>
		public void handleStartUpgrade()
		{
			if (Singleton<UnitProductionManager>.Instance.isProductionOn(getID()))
			{
				Singleton<UnitProductionManager>.Instance.pauseProduction(getID(), true);
			}
		}

		public void handleFinishUpgrade(bool ok)
		{
            // The upgraded level's model may allow a different maximum.
            _productionCapacity.setMaxCapacity(buildingModel.UnitProduction);

            if (OnCapacityChange != null)
            {
                OnCapacityChange();
            }

            if (Singleton<UnitProductionManager>.Instance.isProductionOn(getID()))
            {
                Singleton<UnitProductionManager>.Instance.pauseProduction(getID(), false);
            }
        }

		/// <summary>
		/// The unit is ready at now plus its TrainingTime, in the planner's seconds.
		/// </summary>
		public void addUnitToProduction(UnitModel unitInfo)
		{
			_soundPerUnit = true;

			_prodMan.addProduction(getID(),
				                   buildingModel.Level,
								   AdminID.getNextValidID(),
								   unitInfo.TID,
								   unitInfo.Level,
								   -1, 
								   SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + unitInfo.TrainingTime,
								   false);

			_productionCapacity.add(unitInfo.HousingSpace);
			if (OnCapacityChange != null)
			{
				OnCapacityChange();
			}

			// The upper-cased resource name must match an EResource member, or Enum.Parse throws.
			EResource er = (EResource)Enum.Parse(typeof(EResource), unitInfo.TrainingResource.ToUpper());
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(er, -unitInfo.TrainingCost);

			Client.sendCmd(CMD.TrainUnit, this, new string[]{ getID().ToString(), 
															  ((int)unitInfo.TID).ToString() });
		}

		/// <summary>
		/// Mirrors addUnitToProduction: frees the housing space, refunds the cost and sends a
		/// cancel command for one unit.
		/// </summary>
		public void removeUnitToProduction(UnitModel unitInfo)
		{
			_prodMan.removePartOfTheProduction(getID(), buildingModel.Level, unitInfo.TID, unitInfo.Level);
			_productionCapacity.take(unitInfo.HousingSpace);
			if (OnCapacityChange != null)
			{
				OnCapacityChange();
			}

			EResource er = (EResource)Enum.Parse(typeof(EResource), unitInfo.TrainingResource.ToUpper());
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(er, unitInfo.TrainingCost);

			Client.sendCmd(CMD.CancelUnitProduction, this, new string[]{ getID().ToString(), 
															             ((int)unitInfo.TID).ToString(),
																		 1.ToString() } );
		}

		/// <summary>
		/// Finishes queued units one at a time while the next unit's housing space still fits under
		/// the population maximum, rereading population after each one. If each unit adds its
		/// space, then with 40 of 50 and 5-space units it finishes two and stops, since 50 + 5 &gt;
		/// 50. It also stops when the queue empties.
		/// </summary>
		public void finishProduction(int gemsToFinishNow)
		{
            UnitProduction uprod = (UnitProduction)_prodMan.getProduction(getID());
            UnitProfiles.UnitP uprodInProgress = uprod.getUnitProtoypeInProgress();
            UnitModel uInfo = UnitModel.getByTID(uprodInProgress.tid, uprodInProgress.level);

            ResourceManager rm = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM();

            _soundPerUnit = false;

			int currenPoblation = rm.getCurrentValue(EResource.POBLATION);
			int maxPobl = rm.getMaxValue(EResource.POBLATION);
			while (currenPoblation + uInfo.HousingSpace <= maxPobl) 
			{
				_prodMan.finishOneUnitOfTheProductionInProgress(getID());
				if (_prodMan.isProductionOn(getID())) 
				{
						uprodInProgress = uprod.getUnitProtoypeInProgress();

						// The model is reloaded only when the unit type changes, so the loop's
						// housing-space check matches the next unit.
						if (uprodInProgress.tid != uInfo.TID)
						{
							uInfo = UnitModel.getByTID(uprodInProgress.tid, uprodInProgress.level);
						}
				} 
				else
				{
					break;
				}
				currenPoblation = rm.getCurrentValue(EResource.POBLATION);
			}
				
			// Per-unit effects are restored, and one effect stands for the whole batch.
			_soundPerUnit = true;

			battleMap.addEffectAndPlay("TrainingFinished", 0.0f, 0.0f, 0.0f, 0.0f, 0.0f);

			Client.sendCmd(CMD.FinishNowTrainUnit, new string[]{ getID().ToString() } );
        }

        /// <summary>
        /// The manager raises this event for every building; isMyID keeps only this one's units.
        /// </summary>
        public void onProduceAUnitHandler(int buildingID, TID tid, int level, int unitID)
		{
			if (isMyID(buildingID))
			{
				UnitModel ui = UnitModel.getByTID(tid, level);
				_productionCapacity.take(ui.HousingSpace);
				if (OnCapacityChange != null)
				{
					OnCapacityChange();
				}

				if (_soundPerUnit)
				{
					battleMap.addEffectAndPlay("TrainingFinished", 0.0f, 0.0f, 0.0f, 0.0f, 0.0f);
                }
			}
		}

		/// <summary>
		/// Resumes a paused, unfinished production once population has room for the unit in
		/// progress.
		/// </summary>
		public void onProductionChanged(int buildingID, Production production)
		{
			if (isMyID(buildingID))
			{
				UnitProduction up = production as UnitProduction;
				if (up.isPaused() && !up.isCompleted())
				{
					int hs = UnitModel.getByTID(up.getUnitProtoypeInProgress().tid, up.getUnitProtoypeInProgress().level).HousingSpace;
					if (Singleton<Requirements>.Instance.haveEnoughEmptyResource(EResource.POBLATION, hs))
					{
						Singleton<UnitProductionManager>.Instance.pauseProduction(buildingID, false);
					}
				}
			}
		}

		public void onChangeInPoblation(int currentPob, int maxPob)
		{
			// Skipped during an upgrade so the pause from handleStartUpgrade is not undone.
			if (!getController().isUpgrading() && currentPob < maxPob)
			{
				if (Singleton<UnitProductionManager>.Instance.isProductionOn(getID()))
				{
					Singleton<UnitProductionManager>.Instance.pauseProduction(getID(), false);
				}
			}
		}


		/// <summary>
		/// Rebuilds the count from zero using the total housing space of the manager's production
		/// for this building, so it stays zero when nothing is queued.
		/// </summary>
		public void checkCapacity()
		{
			_productionCapacity.clear();

			if (Singleton<UnitProductionManager>.Instance.isProductionOn(getID()))
			{
				UnitProduction p = (UnitProduction)Singleton<UnitProductionManager>.Instance.getProduction(getID());
				int hs = p.getUnitProfiles().getHousingSpace();
				_productionCapacity.add(hs);
			}
		}

		/// <summary>
		/// With 20 queued and a maximum of 30, adding 10 fits and adding 11 does not.
		/// </summary>
		public bool canAddToProduction(int housingSpace)
		{
			return ((_productionCapacity.getCapacity() + housingSpace) <= _productionCapacity.getMaxCapacity());
		}

		public CapacityResource getCapacity()
		{
			return _productionCapacity;
		}

		/// <summary>
		/// Nothing is unsubscribed during a reload or while the application quits.
		/// </summary>
		private void OnDestroy()
		{
			if (StartGameFlow.reLoading  || GameApplication.quitting)
				return;

			Singleton<SceneManager>.Instance.OnMapSceneStartLoading        -= this.onMapSceneStartLoading;
			Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded    -= this.onBattleMapSceneWasLoaded;
			if (OnUnRegisterListenersHandler != null)
			{
				OnUnRegisterListenersHandler();
			}
			Singleton<UnitProductionManager>.Instance.OnProduceAUnit       -= this.onProduceAUnitHandler;
			Singleton<UnitProductionManager>.Instance.OnProductionChanged  -= this.onProductionChanged;
			Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(EResource.POBLATION, onChangeInPoblation);
			getController().getListeners().removeStartUpgradeListener(this.handleStartUpgrade);
			getController().getListeners().removeFinishUpgradeListener(this.handleFinishUpgrade);
		}

	}
}
