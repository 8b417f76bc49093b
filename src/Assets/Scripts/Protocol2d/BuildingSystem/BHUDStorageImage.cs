/*
 * Shows a fill-level icon over a resource building (storage, collector or mine) and switches it
 * between low, mid and full sprites as the stored amount changes. registerAllListeners casts the
 * entity to BuildingResource. It then subscribes to the building's capacity event, to the global
 * building-destroyed event and to the can-build listener. Storages that are not collectors also
 * subscribe to the main player's resource manager for their resource. Capacity changes go to
 * checkCapacity, which works out the fill ratio and calls loadSprite; loadSprite builds a sprite
 * key, assigns the sprite and then places the icon through setStoragePosition.
 */
using UnityEngine;

public class BHUDStorageImage : BHUD {

    /// <summary>
    /// Fill bands; the lowercase name of each value becomes the last part of the sprite key, so any
    /// new value needs matching sprites in the cache.
    /// </summary>
    public enum TCapacity {
        LOW,
        MID,
        FULL
    }
    private SpriteRenderer _graphic;
    private BuildingResource _bRes;

    public override void init() {
        base.init();
        // The first SpriteRenderer under the building entity is the sorting reference; the icon is
        // drawn one order above it so it sits over the building.
        _graphic = _bmEntity.GetComponentInChildren<SpriteRenderer>();
        GetComponent<SpriteRenderer>().sortingLayerName = _graphic.sortingLayerName;
        GetComponent<SpriteRenderer>().sortingOrder = _graphic.sortingOrder + 1;
        setPositionInMiddleTop();
    }

    public override void setPositionInMiddleTop() {
        base.setPositionInMiddleTop();
        // Every placement starts at the LOW sprite and position; loadSprite reads _bRes, so
        // registerAllListeners must have assigned it before this runs.
        loadSprite(TCapacity.LOW);
    }

    public override void unRegisterAllListeners() {
        base.unRegisterAllListeners();

        _bRes.OnAddCapacity -= checkCapacity;
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().removeListener(_bRes.getResource(), checkCapacity);
        BattleMapGameEntity.BuildingDestroyedEvent -= OnBuildingDestroy;
        _bRes.getListenersInterface().removeCanBuildListener(moving);
    }

    protected override void registerAllListeners() {
        // A direct cast, so an entity that is not a BuildingResource throws InvalidCastException
        // here; this HUD only works on resource buildings.
        _bRes = (BuildingResource)_bmEntity;
        BattleMapGameEntity.BuildingDestroyedEvent += OnBuildingDestroy;
        _bRes.OnAddCapacity += checkCapacity;

        // Collectors are not tied to the player's resource totals, so only storages listen to the
        // player's resource manager.
        if (!_bRes.isBuildingCollector()) {
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().addListener(_bRes.getResource(), checkCapacity);
        }
        _bRes.getListenersInterface().addCanBuildListener(moving);
        // The first refresh happens only in the village scene; elsewhere the icon keeps the LOW
        // sprite until a capacity event arrives.
        if (Singleton<SceneManager>.Instance.isVillage()) {
            checkCapacity(0);
        }

    }

    /// <summary>
    /// The icon moves to the "ItemsGUI" layer at order 0 only when the spot is buildable and the
    /// touch controller is in MOVING_BUILDING state. In every other case it goes back to one order
    /// above the building sprite. The method always returns true.
    /// </summary>
    private bool moving(bool canBuild) {
        if (canBuild) {
            if (Singleton<TouchController>.Instance.getState() == TouchController.TouchState.MOVING_BUILDING) {
                GetComponent<SpriteRenderer>().sortingLayerName = "ItemsGUI";
                GetComponent<SpriteRenderer>().sortingOrder = 0;
            } else {
                GetComponent<SpriteRenderer>().sortingLayerName = _graphic.sortingLayerName;
                GetComponent<SpriteRenderer>().sortingOrder = _graphic.sortingOrder + 1;
            }
        } else {
            GetComponent<SpriteRenderer>().sortingLayerName = _graphic.sortingLayerName;
            GetComponent<SpriteRenderer>().sortingOrder = _graphic.sortingOrder + 1;
        }
        return true;
    }

    private void OnBuildingDestroy(Building building) {
        // A null _bRes matches any destroyed building, so the HUD still tears itself down;
        // otherwise only a destroyed building with this building's id triggers unsubscription and
        // deactivation.
        if (_bRes == null || building.getID() == _bRes.getID()) {
            unRegisterAllListeners();
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Adapter for the single-int event signature; the amount is ignored and the ratio is
    /// recomputed from the collector.
    /// </summary>
    private void checkCapacity(int amount) {
        checkCapacity(0, 0);
    }

    private void checkCapacity(int current, int max) {
        // The arguments are not used; the fill is read from the collector directly. For example,
        // an amount of 450 and a maximum of 1000 give 0.45, which is compared as 45 percent. An
        // amount of 0 with a maximum of 0 gives NaN, which fails every comparison below, so the
        // sprite stays unchanged.
        float percentage = (float)_bRes.getCollector().getAmount() / (float)_bRes.getCollector().getMaxCapacity();
        // At or below STORAGE_MEDIUM_START the band is LOW, at or below STORAGE_FULL_START it is
        // MID, and above that it is FULL. With thresholds of 30 and 90, a fill of 45 percent gives
        // MID.
        if (percentage * 100 <= BaseModel<GlobalsModel>.FindByName("STORAGE_MEDIUM_START").NumberValue) {
            loadSprite(TCapacity.LOW);
            return;
        }
        if (percentage * 100 <= BaseModel<GlobalsModel>.FindByName("STORAGE_FULL_START").NumberValue) {
            loadSprite(TCapacity.MID);
            return;
        }
        if (percentage * 100 > BaseModel<GlobalsModel>.FindByName("STORAGE_FULL_START").NumberValue) {
            loadSprite(TCapacity.FULL);
            return;
        }
    }

    private void loadSprite(TCapacity capacity) {
        // The key is the resource, the kind and the band, all lowercase and joined by underscores.
        // A GOLD collector at FULL gives "gold_mine_full", another collector gives
        // "<resource>_collector_<band>" and a storage gives "<resource>_storage_<band>".
        string spriteKey = _bRes.getResource().ToString().ToLower();
        spriteKey += "_" + (_bRes.isBuildingCollector() ? (_bRes.getResource() == EResource.GOLD ? "mine" : "collector") : "storage");
        spriteKey += "_" + capacity.ToString().ToLower();
        Sprite result = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(spriteKey);
        // A missing key is only logged; the renderer then receives a null sprite and shows
        // nothing.
        if (result == null) {
            Debug.Log("path not found " + spriteKey);
        }
        GetComponent<SpriteRenderer>().sprite = result;
        setStoragePosition(capacity);
    }

    /// <summary>
    /// Local offsets depend on the building kind. Collectors depend only on the resource, with FOOD
    /// placed lower. Stone storages depend on level, and levels above 2 match level 2. Other
    /// storages depend on band and level; outside LOW, y climbs from 0.343 at level 1 to 0.68 at
    /// level 8 and above.
    /// </summary>
    private void setStoragePosition(TCapacity capacity) {
        Vector3 position = Vector3.zero;
        if (_bRes.isBuildingCollector()) {
            if (_bRes.getResource() == EResource.FOOD) {
                position = new Vector3(-0.304f, 0.217f, 0);
            } else {
                position = new Vector3(-0.304f, 0.26f, 0);
            }
        } else {
            //Not collector
            if (_bRes.getResource() == EResource.STONES) {
                switch (_bRes.getCommonModel().getLevel()) {
                    case 1:
                        position = new Vector3(-0.02f, 0.59f, 0);
                        break;
                    case 2:
                        position = new Vector3(-0.02f, 0.68f, 0);
                        break;
                    default:
                        position = new Vector3(-0.02f, 0.68f, 0);
                        break;
                }
            } else {
                if (capacity == TCapacity.LOW) {
                    switch (_bRes.getCommonModel().getLevel()) {
                        case 1:
                        case 2:
                        case 3:
                            position = new Vector3(-0.02f, 0.561f, 0);
                            break;
                        default:
                            position = new Vector3(-0.02f, 0.685f, 0);
                            break;
                    }
                } else {
                    switch (_bRes.getCommonModel().getLevel()) {
                        case 1:
                            position = new Vector3(-0.02f, 0.343f, 0);
                            break;
                        case 2:
                            position = new Vector3(-0.02f, 0.369f, 0);
                            break;
                        case 3:
                            position = new Vector3(-0.02f, 0.41f, 0);
                            break;
                        case 4:
                            position = new Vector3(-0.02f, 0.51f, 0);
                            break;
                        case 5:
                            position = new Vector3(-0.02f, 0.56f, 0);
                            break;
                        case 6:
                            position = new Vector3(-0.02f, 0.61f, 0);
                            break;
                        case 7:
                            position = new Vector3(-0.02f, 0.64f, 0);
                            break;
                        case 8:
                            position = new Vector3(-0.02f, 0.68f, 0);
                            break;
                        default:
                            position = new Vector3(-0.02f, 0.68f, 0);
                            break;
                    }
                }
            }
        }
        // LOW adds 0.03 upward on top of the table value; for example, a level-2 LOW storage ends
        // at y 0.561 + 0.03 = 0.591.
        if (capacity == TCapacity.LOW) {
            position += Vector3.up * 0.03f;
        }
        transform.localPosition = position;
    }

    void OnDestroy() {
        // Unsubscribing is skipped while the game is reloading or quitting; otherwise every source
        // registered above is detached.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting) {
            return;
        }
        unRegisterAllListeners();
    }

}
