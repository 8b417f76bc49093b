/*
 * Handles single-finger touches on the battle map to pick, select, drag and drop buildings, traps
 * and other map entities. onTouchBegan stores the entity under the finger in _battleMapEntity. If
 * that entity is already the selected building or trap, or is the building being created,
 * onTouchBegan arms a drag. onTouchMoved then shifts the selected entity in grid steps and
 * unblocks its map cells while it is lifted. onTouchReleased either drops it (checking placement,
 * reblocking cells and sending MoveBuilding) or turns the touched candidate into the selection.
 * init must run first, because it caches the managers and the map that the handlers use.
 */
using GarnoVik.Game;
using GarnoVik.Common.Extensions;
using GarnoVik.Common;
using GarnoVik.Bit.TexturePacker.Extensions;
using System.Collections.Generic;
using UnityEngine;
using GarnoVik.Common.Logic;
using GarnoVik.Common.Pathfinding.map.entity.mask;
using GarnoVik.Common.Pathfinding.map.entity;
using GarnoVik.Common.Pathfinding.map.grid.pathfinders;
using GarnoVik.Common.Pathfinding.map.grid;
using GarnoVik.Common.Pathfinding.map;
public class TouchOnBattleMapEntity : TouchDelegate
{
    /// <summary>
    /// Used only in init to reach its map; the handlers call BattleMap.Instance directly.
    /// </summary>
    private BattleMap _prototypeGame = null;

    /// <summary>
    /// True while the current touch drags the selected entity; onTouchMoved returns it so the
    /// controller treats the gesture as consumed.
    /// </summary>
    private bool _moveBuilding = false;

    /// <summary>
    /// The committed selection, also returned by getBuildingSelect; null when nothing is selected.
    /// </summary>
    public BattleMapGameEntity _battleMapEntitySelected = null;
    /// <summary>
    /// Candidate entity hit by the latest touch; set by the public checkClickInBattleMapEntity and
    /// cleared once a release turns it into the selection or discards it.
    /// </summary>
    private BattleMapGameEntity _battleMapEntity = null;
    /// <summary>
    /// Both hit-test overloads measure against this point, so it must be set before they are
    /// called.
    /// </summary>
    private Vector2 _worldPosClick;
    private Vector2 _pivotOffset = new Vector2();

    /// <summary>
    /// Cell where the selected entity last stood legally; recorded on selection and on a legal
    /// drop, and restored when it is deselected.
    /// </summary>
    private Point _lastPostitionValid;
    private BuildingManager _buildingManager = null;

    /// <summary>
    /// Grid point in hierarchy grid space from which the drag last advanced; each move step
    /// measures its delta from here.
    /// </summary>
    private Point _gridMovingReference = new Point();
    private bool _canBuild = false;
    private Point _auxPoint = new Point();

    private Map _map = null;
    /// <summary>
    /// True while the selected entity's cells are blocked in _map; a drag clears it on unblocking
    /// so that blockGrid(true) runs once on the drop or the deselection.
    /// </summary>
    private bool _buildingSelBlockedInMap = true;

    private bool _isScouting = false;
    
    
    /// <summary>
    /// Makes movingEntity(true) collect and hide HUD elements once per drag rather than on every
    /// grid step.
    /// </summary>
    private bool _alreadyMoving = false;
    /// <summary>
    /// HUD elements hidden by movingEntity(true); movingEntity(false) shows them again and empties
    /// the list.
    /// </summary>
    private List<BHUD> _elementsToShow = null;
    
    

    public TouchOnBattleMapEntity() : base()
    {

    }

    /// <summary>
    /// Must run before any touch handler, since it fills _buildingManager, _map and
    /// _elementsToShow, which the handlers dereference.
    /// </summary>
    public  override void init()
    {
        base.init();
        _isScouting = SceneManager.Instance.isScout();
        _prototypeGame = BattleMap.Instance;
        _buildingManager = BuildingManager.Instance;
        _map = _prototypeGame.map;
        _buildingSelBlockedInMap = true;

        if (_elementsToShow == null)
            _elementsToShow = new List<BHUD>();
    }


    /// <summary>
    /// Always returns false, so other delegates still receive the press; the drag only reports
    /// itself as consumed from onTouchMoved.
    /// </summary>
    public override bool  onTouchBegan(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        _moveBuilding = false;
        if (numberTouches > 1)
        {
            return false;
        }

        _worldPosClick = UnityEngine.Camera.main.ScreenToWorldPoint(touch[0].position);
        // While creating, only the building under construction is tested; the private overload
        // does not set _battleMapEntity, so it is assigned here by hand.
        if (state == TouchController.TouchState.CREATING_BUILDING)
        {

            if (checkClickInBattleMapEntity(BuildingManager.Instance.getCurrentBuilding()))
            {
                _moveBuilding = true;
                _battleMapEntity = BuildingManager.Instance.getCurrentBuilding();
                _battleMapEntitySelected = _battleMapEntity;
                


                // The drag reference uses the hierarchy grid space, while the hit test works in
                // BATTLE_MAP_GRID_SPACE.
                _gridMovingReference = GridExtensions.worldSpaceToGridSpace(_worldPosClick, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            }
        }
        else if (checkClickInBattleMapEntity(touch[0]))
        {
            // A press only arms a drag on the entity that is already selected, and only for
            // buildings and traps; a first tap selects it on release, and a later press can then
            // drag it.
            if (_battleMapEntitySelected != null && _battleMapEntitySelected == _battleMapEntity
                && (_battleMapEntitySelected.getCommonModel().getTID().isAnyBuilding() || _battleMapEntitySelected.getCommonModel().getTID().isAnyTrap()))
            {
                _moveBuilding = true;
                _gridMovingReference = GridExtensions.worldSpaceToGridSpace(_worldPosClick, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            }
        }
        else if (_battleMapEntity != null)
        {
            // The press missed every entity, so the release will deselect instead of selecting.
            _battleMapEntity = null;
        }
        



        return false;
    }
    public override bool onTouchMoved(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        // Army camps and scouting never drag; returning false leaves the gesture to the other
        // delegates.
        if (_isScouting || (_battleMapEntity != null && _battleMapEntity.getCommonModel().getTID() == TID.TID_BUILDING_ARMY_CAMP))
        {
            return false;
        }
        if (numberTouches > 1)
        {
            // With two fingers nothing moves, but an active drag still reports itself as consumed.
            return _moveBuilding;
        }
        
        if (_moveBuilding == true)
        {
            _auxPoint = GridExtensions.worldSpaceToGridSpace(UnityEngine.Camera.main.ScreenToWorldPoint(touch[0].position), Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            Point deltaInGrid = _auxPoint - _gridMovingReference;

            // Nothing happens until the finger crosses into another hierarchy grid cell.
            if (deltaInGrid.x != 0 || deltaInGrid.y != 0)
            {
                BattleMap.Instance.addEffectAndPlay("Moving");
                movingEntity(_battleMapEntitySelected, true);

                // The cells are unblocked only once per drag, and not for a pre-creating entity
                // unless it is upgrading.
                if (_battleMapEntitySelected.getController().isPreCreating() == false || _battleMapEntitySelected.getController().isUpgrading() == true)
                {
                    if (_buildingSelBlockedInMap == true)
                    {
                        _buildingSelBlockedInMap = false;
                        blockGrid(false);
                    }
                }
                // onTouchReleased branches on MOVING_BUILDING to treat the release as a drop.
                TouchController.Instance.setState(TouchController.TouchState.MOVING_BUILDING);
                _gridMovingReference = _auxPoint;

                // Each hierarchy grid step moves the cell by four; for example, a delta of (1,-2)
                // moves the cell by (4,-8).
                _battleMapEntitySelected.setCell(_battleMapEntitySelected.cell + (deltaInGrid *4));
                _battleMapEntitySelected.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
                _battleMapEntitySelected.updateCenter();

                // Placement validity is re-evaluated on every step so that the controller can show
                // whether the current spot is buildable.
                _canBuild = _buildingManager.checkIfCanBuild(_battleMapEntitySelected);
                _battleMapEntitySelected.getController().setCanBuild(_canBuild);

                if (GUIManager.Instance != null)
                {
                    GUIManager.Instance.hideButtons();
                }
            }
        }
        return _moveBuilding;
    }

    /// <summary>
    /// Returns true only when a dragged entity is released on an illegal spot; every other path
    /// returns false.
    /// </summary>
    public override bool onTouchReleased(TouchData[] touch, TouchController.TouchState state, int numberTouches)
    {
        _moveBuilding = false;
        bool isIllegalPosition = false;

        if (numberTouches > 1)
        {
            return _moveBuilding;
        }

        
        if (state == TouchController.TouchState.MOVING_BUILDING)
        {
            // The reblock check below reads getState() after this call, so this call must stay
            // ahead of it.
            TouchController.Instance.returnToLastState();
            _canBuild = _buildingManager.checkIfCanBuild(_battleMapEntitySelected);
            _battleMapEntitySelected.getController().setCanBuild(_canBuild);

            if (_canBuild == true)
            {
                BattleMap.Instance.addEffectAndPlay(_battleMapEntitySelected.getCommonEffectModel().getPlacingEffect());
                // A legal drop becomes the new restore point, so a later deselection leaves the
                // entity here.
                _lastPostitionValid = _battleMapEntitySelected.getCell();
                // Cells are reblocked only if this drag unblocked them, and not while a building
                // is still being created.
                if (_buildingSelBlockedInMap == false && TouchController.Instance.getState() != TouchController.TouchState.CREATING_BUILDING)
                {
                    blockGrid(true);
                    _buildingSelBlockedInMap = true;

                    _battleMapEntitySelected.getController().getListeners().executeBuildingLeftInARightPositionListeners();
                }   
                // A pre-creating entity skips both the MoveBuilding command and the button bar.
                if (_battleMapEntitySelected.getController().isPreCreating() == false)
                {
                    Client.sendCmd(CMD.MoveBuilding, _battleMapEntitySelected, _battleMapEntitySelected.getID().ToString(), _battleMapEntitySelected.cell.x.ToString(), _battleMapEntitySelected.cell.y.ToString());
                }

                
                if (GUIManager.Instance != null  && _battleMapEntitySelected.getController().isPreCreating() == false)
                {
                    GUIManager.Instance.showButtons(_battleMapEntitySelected, true);
                }
                movingEntity(_battleMapEntitySelected, false);

            }
            else
            {
                // The entity stays on the illegal cell with its cells unblocked; deselecting it
                // later snaps it back to _lastPostitionValid and reblocks it.
                isIllegalPosition = true;
                BattleMap.Instance.addEffectAndPlay("Illegal Position");
            }
        }
        else if (state != TouchController.TouchState.CREATING_BUILDING)
        {
            if (state == TouchController.TouchState.MOVING || state == TouchController.TouchState.ZOOMING)
            {
                // A pan or zoom gesture discards the candidate, so the selection is left
                // unchanged.
                _battleMapEntity = null;
            }
            else
            {
                if (_battleMapEntitySelected != null)
                {
                    if (_battleMapEntitySelected.getCommonModel().getTID().isAnyBuilding()
                        || _battleMapEntitySelected.getCommonModel().getTID().isAnyTrap())
                    {
                        // Shows again any HUD elements hidden by an earlier drag of the selected
                        // building or trap.
                        movingEntity(_battleMapEntitySelected, false);
                    }
                    
                }
                
                if (_battleMapEntity != null)
                {
                    if (_battleMapEntitySelected != null)
                    {
                        if (_battleMapEntitySelected == _battleMapEntity)
                        {
                            // Si soltamos el building en el mismo sitio, deselectionamos a menos que no lleguemos aqui desde el tablero movil
                            if (TouchController.Instance.getState() != TouchController.TouchState.MOVING_BUILDING
                                && TouchController.Instance.getState() != TouchController.TouchState.CREATING_BUILDING)
                            {
                                setBattleMapEntitySelection(false);
                                _battleMapEntity = null;

                            }
                        }
                        else
                        {
                            // Tapping a different entity first deselects the old one, which
                            // returns it to its last legal cell and reblocks it, and then selects
                            // the new one.
                            setBattleMapEntitySelection(false);
                            _battleMapEntitySelected = _battleMapEntity;
                            _battleMapEntity = null;
                            setBattleMapEntitySelection(true);
                            
                            // setBattleMapEntitySelection(true) sets the selection to null when
                            // the controller refuses it, so this check is needed.
                            if (_battleMapEntitySelected != null)
                            {
                                BattleMap.Instance.addEffectAndPlay(_battleMapEntitySelected.getCommonEffectModel().getPickUpEffect());

                            }
                        }
                    }
                    else
                    {
                        _battleMapEntitySelected = _battleMapEntity;
                        _battleMapEntity = null;
                        // The pick-up effect plays only if the controller accepted the selection;
                        // scouting plays a fixed effect instead.
                        if(setBattleMapEntitySelection(true) == true)
                        {
                            if (!SceneManager.Instance.isScout())
                            {
                                BattleMap.Instance.addEffectAndPlay(_battleMapEntitySelected.getCommonEffectModel().getPickUpEffect());
                            }
                            else
                            {
                                BattleMap.Instance.addEffectAndPlay("Scout Pick Up");
                            }
                        }
                    }
                }
                else if (_battleMapEntitySelected != null)
                {
                    // A tap on empty ground deselects the current entity.
                    setBattleMapEntitySelection(false);
                }
            }
        }
       
        return isIllegalPosition;
    }

    /// <summary>
    /// First, a 2D raycast on the Building layer decides the hit outright. Otherwise every entity
    /// gets the ellipse test, and the hit whose centre lies nearest to _worldPosClick wins, except
    /// that reaching the selected entity takes it without a distance check. A later hit that is
    /// closer can still replace the selected entity. _battleMapEntity is written only on a hit; on
    /// a miss it keeps its old value and the method returns false.
    /// </summary>
    public bool checkClickInBattleMapEntity(TouchData touch)
    {
        BattleMapGameEntity entity = null;
        float shortest = float.MaxValue;
        Vector2 currenctEntityCenter;

        bool isVillage = SceneManager.Instance.isVillage();
        Ray ray = UnityEngine.Camera.main.ScreenPointToRay(touch.position);

        RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, 20, 1 << LayerMask.NameToLayer("Building"));
        if (hit.collider != null)
        {
            _battleMapEntity = hit.transform.GetComponentInParent<Building>();
            return true;
        }

        IList<BattleMapGameEntity> entities = BattleMapGameEntity.getAllEntities();
        for (int i = 0; i < entities.Count; i++)
        {
            BattleMapGameEntity currentEntity = entities[i];
            // Environment entities are skipped outside the village, and inside it unless they are
            // Interactuable; the cast assumes every environment entity is an EnvironmentEntity.
            if (currentEntity.getCommonModel().getTID().isAnyEnvironment() && (isVillage == false || ((EnvironmentEntity)currentEntity).envModel.Interactuable == false))
            {
                continue;
            }
            if (checkClickInBattleMapEntity(currentEntity))
            {
                currenctEntityCenter = currentEntity.getCenter();
                if (entity != null)
                {
                    if (currentEntity == _battleMapEntitySelected)
                    {
                        entity = _battleMapEntitySelected;
                    }
                    else if ((_worldPosClick - currenctEntityCenter).sqrMagnitude < shortest)
                    {
                        shortest = (_worldPosClick - currenctEntityCenter).sqrMagnitude;
                        entity = currentEntity;
                    }
                }
                else
                {
                    shortest = (_worldPosClick - currenctEntityCenter).sqrMagnitude;
                    entity = currentEntity;
                }
            }
        }

        if (entity != null)
        {
            _battleMapEntity = entity;
            return true;
        }
        else
        {
            return entity != null;
        }
    }

    /// <summary>
    /// Hit test in BATTLE_MAP_GRID_SPACE: the radius is 0.6*width*0.5 + height*0.5, scaled by 0.85
    /// for army camps and 1.75 for walls and traps, then truncated to int. For example, a 3x3 trap
    /// gives 0.9+1.5 = 2.4, then 2.4*1.75 = 4.2, which becomes 4; a 3x3 army camp gives 2.04, which
    /// becomes 2.
    /// </summary>
    private bool checkClickInBattleMapEntity(BattleMapGameEntity entity)
    {
        Vector2 entityWorldSpaceCenter = entity.getCenter();

        Point entityGridSpaceCenter = GridExtensions.worldSpaceToGridSpace(entityWorldSpaceCenter , Constants.BATTLE_MAP_GRID_SPACE);
        Point touchGridSpace = GridExtensions.worldSpaceToGridSpace(_worldPosClick, Constants.BATTLE_MAP_GRID_SPACE);

        float _positionIdMultiPixel = 1f;
        float rangeX;

        if (entity.getCommonModel().getTID() == TID.TID_BUILDING_ARMY_CAMP)
        {
            _positionIdMultiPixel = 0.85f;
        }
        else if (entity.getCommonModel().getTID() == TID.TID_BUILDING_WALL)
        {
            _positionIdMultiPixel = 1.75f;
        }
        else if (entity.getCommonModel().getTID().isAnyTrap())
        {

            _positionIdMultiPixel = 1.75f;
        }

        rangeX = ((float)0.6 * entity.getWidth() * (float)0.5) + (entity.getHeight() * (float)0.5);
        rangeX *= _positionIdMultiPixel;

        return TileUtils.insideRangeEllipse(entityGridSpaceCenter, 0, 0, touchGridSpace, 0, 0, (int)rangeX, Comparation.lessOrEqual);
    }

    public void unselectAll()
    {
        if (_battleMapEntitySelected != null)
        {
            setBattleMapEntitySelection(false);
        }
    }

    public void onEntityTick()
    {
        // After a tick, the cells count as blocked, so the next drop or deselection does not
        // reblock until a drag unblocks them again.
        this._buildingSelBlockedInMap = true;
        BattleMap.Instance.recreateSpawnProtectionArea();
    }

    /// <summary>
    /// Acts on _battleMapEntitySelected, so a selection must exist. Blocking also notifies the
    /// workers manager and rebuilds the spawn protection area; unblocking does neither.
    /// </summary>
    public void blockGrid(bool block)
    {
        if (block == true)
        {
            _buildingManager.getWorkersManager().entityMoved(_battleMapEntitySelected);
            _map.blockFromCenter(_battleMapEntitySelected);
            BattleMap.Instance.recreateSpawnProtectionArea();
        }
        else
        {
            _map.unblockFromCenter(_battleMapEntitySelected);
        }
    }

    /// <summary>
    /// Does not update the centre; callers call updateCenter themselves where the hit test needs
    /// it.
    /// </summary>
    public void setGridPosition(Point gridPosition)
    {
        _battleMapEntitySelected.setCell(gridPosition);
        _battleMapEntitySelected.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
    }

    /// <summary>
    /// Returns true only when the entity ends up selected. Every false path with a selection resets
    /// z, re-evaluates canBuild for buildings and traps, hides the buttons and sets
    /// _battleMapEntitySelected to null. A null selection returns false at once.
    /// </summary>
    public bool setBattleMapEntitySelection(bool select)
    {
        bool returnToLastPosition = false;
        if (_battleMapEntitySelected == null)
        {
            return false;
        }

        if (!select && GUIManager.Instance != null)
        {
            GUIManager.Instance.showSharedNameText(_battleMapEntitySelected, false);
            GUIManager.Instance.showSharedLevelText(_battleMapEntitySelected, false);
        }

        // If the controller refuses the request, it is forced to unselected and the deselect path
        // runs without moving the entity back.
        if (_battleMapEntitySelected.getController().setSelected(select) == false)
        {
            _battleMapEntitySelected.getController().setSelected(false);
            select = false;
            returnToLastPosition = true;
        }

        if (select)
        {
            // Recorded so that a later deselection can return the entity here after a drag.
            _lastPostitionValid = _battleMapEntitySelected.getCell();

            if (GUIManager.Instance != null)
            {
                GUIManager.Instance.setEntity(_battleMapEntitySelected);
                GUIManager.Instance.showSharedNameText(_battleMapEntitySelected, true);
                GUIManager.Instance.showSharedLevelText(_battleMapEntitySelected, true);
            }

            if (_battleMapEntitySelected.getController().isPreCreating() == false && SceneManager.Instance.isVillage())
            {
                GUIManager.Instance.showButtons(_battleMapEntitySelected, true);
            }
            return true;
        }
        else
        {
            CSTransform.setZ(_battleMapEntitySelected.transform, 0);
            if (returnToLastPosition == false)
            {
                // Snaps back to the last legal cell and reblocks if a drag left the cells
                // unblocked.
                setGridPosition(_lastPostitionValid);
                _battleMapEntitySelected.updateCenter();

                if (_buildingSelBlockedInMap == false)
                {
                    blockGrid(true);
                    _buildingSelBlockedInMap = true;
                }
            }

            if (_battleMapEntitySelected.getCommonModel().getTID().isAnyBuilding()
               || _battleMapEntitySelected.getCommonModel().getTID().isAnyTrap())
            {

                _canBuild = _buildingManager.checkIfCanBuild(_battleMapEntitySelected);
                _battleMapEntitySelected.getController().setCanBuild(_canBuild);
            }
            if (GUIManager.Instance != null)
            {
                GUIManager.Instance.hideButtons();
            }
            _battleMapEntitySelected = null;
            return false;
        }
    }


    /// <summary>
    /// The current entity is deselected first, so its snap-back and reblock act on it before the
    /// field is replaced.
    /// </summary>
    public void setEntitySelect(BattleMapGameEntity entity)
    {
        if (_battleMapEntitySelected != null)
        {
            setBattleMapEntitySelection(false);
        }
        _battleMapEntitySelected = entity;
        setBattleMapEntitySelection(true);
    }

    public BattleMapGameEntity getBuildingSelect()
    {
        return _battleMapEntitySelected;
    }
    
    
    
    
    /// <summary>
    /// When a drag starts, it hides each visible BHUD on the other buildings and each visible
    /// shared upgrade bar, and remembers them. When the drag ends, it shows the remembered ones
    /// that are not null and resets the guard.
    /// </summary>
    public void movingEntity(BattleMapGameEntity entitySel, bool moving)
    {
        if (moving == true)
        {
            if (_alreadyMoving == false) // ESTO SE CHECKEA PORQUE CUANDO SE CONSTRUYE UNA BUILDING MANTIENE EL SELECT PERO MUEVE, ESPERANDO QUE SUELTES PARA QUE SE QUEDE CONSTRUIDO
            {
                _alreadyMoving = true;

                _elementsToShow.Clear();

                foreach (Building building in BattleMap.Instance.getAllBuidings())
                {
                    // The dragged entity's own building keeps its HUD, matched by ID.
                    if (entitySel.getID() == building.getID())
                        continue;

                    foreach (BHUD BHUD in building.GetComponentsInChildren<BHUD>())
                    {
                        if (BHUD.isVisible() == true)
                        {
                            string pp = BHUD.name.ToLower();

                            // Names containing "rodu" or "stora" are hidden only if they also
                            // contain "tra" or "storagefu"; every other visible BHUD is hidden.
                            if (pp.Contains("rodu") || pp.Contains("stora"))
                            {
                                if (pp.Contains("tra") || pp.Contains("storagefu"))
                                {
                                    _elementsToShow.Add(BHUD);
                                    BHUD.hide();
                                }
                            }
                            else
                            {
                                _elementsToShow.Add(BHUD);
                                BHUD.hide();
                            }
                        }
                    }
                }

                if (GUIManager.Instance != null)
                {
                    foreach (BHUDUpgradeBarParent sharedUpgradeBar in GUIManager.Instance.getAllSharedUpgradeBar())
                    {
                        if (sharedUpgradeBar.isVisible() == true)
                        {
                            _elementsToShow.Add(sharedUpgradeBar);
                            sharedUpgradeBar.hide();
                        }
                            
                    }
                }
            }
        }
        else
        {
            foreach (BHUD BHUD in _elementsToShow)
            {
                if (BHUD != null)
                {
                    BHUD.show();
                }
            }
            _elementsToShow.Clear();

            _alreadyMoving = false;
        }
    }
}
