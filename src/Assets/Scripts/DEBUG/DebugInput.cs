/*
 * Debug keyboard shortcuts polled in Update. Each key tested with GetKeyDown runs its own block,
 * which changes the main player's data, battle map buildings, big map nodes or the GUI directly,
 * and a few blocks also send a command through the game client. The blocks are independent ifs, so
 * one key can run two of them: M shifts army camps and also loads the big map, and X zeroes mana
 * and gems and also subtracts gold, food and stones. _amountToAdd and _newUserName are Inspector
 * inputs shared by several keys, and _debugCounter grows with each Z press.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using Debug2 = CoreLog.Debug2;

public class DebugInput : MonoBehaviour
{
  public int _amountToAdd;
  public string _newUserName;

  int _debugCounter;

  void Start()
  {


  }

  void Update()
  {

    // Skips the frame unless a key went down this frame or is held, before any player lookup is
    // made.
    if (!Input.anyKeyDown && !(Input.anyKey))
    {
      return;
    }

    saveAndLoad();

    if (Input.GetKeyDown(KeyCode.K))
    {
      Singleton<BattleMap>.Instance.addEffectAndPlay("Collect Gold", 0, 0, 0, 0, 0);


      Debug.Log("full?: " + Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().isFull());
    }

    if (Input.GetKeyDown(KeyCode.U))
    {
      // Each direct child of the DebugGUI object must carry a UIList; each one is repositioned and
      // then resized.
      foreach (Transform child in GameObject.Find("DebugGUI").transform)
      {
        child.GetComponent<UIList>().Reposition(true);
        child.GetComponent<UIList>().resize(0, 100);
      }
    }

    if (Input.GetKeyDown(KeyCode.I))
    {
      QuestSys quest = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().getQuestSys();
      if (quest.isDoingAQuest())
      {
        quest.doActionDebug();
      }
    }
    if (Input.GetKeyDown(KeyCode.M))
    {
      var arms = Singleton<BattleMap>.Instance.getAllBuidings();
      for (int i = 0; i < arms.Count; i++)
      {
        if (arms[i] is ArmyCamp)
        {
          var bman = (ArmyCamp)arms[i];
          // Shifts each army camp 7 columns right, recomputes its world position from the new
          // cell, then notifies it of the move; N repeats this with -7.
          bman.cell += new Point(7, 0);
          bman.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
          bman.armyCampMoved();
        }
      }
    }
    if (Input.GetKeyDown(KeyCode.N))
    {

      var arms = Singleton<BattleMap>.Instance.getAllBuidings();
      for (int i = 0; i < arms.Count; i++)
      {
        if (arms[i] is ArmyCamp)
        {
          var bman = (ArmyCamp)arms[i];
          bman.cell += new Point(-7, 0);
          bman.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
          bman.armyCampMoved();
        }
      }
    }





    if (Input.GetKeyDown(KeyCode.W))
    {
      int cont = 0;

      foreach (Item values in Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().getAllItems())
      {

        // Logs index, name and empty flag for up to six items (indices 0 to 5). After the sixth,
        // cont is 6 and the return leaves Update, so no later key is checked this frame.
        Debug.Log((cont++) + " - " + values.getName() + " - " + values.isEmpty());

        if (cont > 5)
        {
          return;
        }
      }

    }

    if (Input.GetKeyDown(KeyCode.Q))
    {
      Point bigCell = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();
      // Converts the player's big map cell into sector grid coordinates, then into a flat sector
      // index that is shown on screen.
      Point cellSector = GridExtensions.gridSpaceToGridSpace(bigCell, Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
      int gridId = GridExtensions.cellToIndx(cellSector, Constants.BIG_MAP_SECTOR_GRID_SPACE);

      Singleton<BothGUIManager>.Instance.showMessage("sector id: " + gridId, Color.white);

    }



    if (Input.GetKeyDown(KeyCode.A) && Singleton<SceneManager>.Instance.isBigMapScene())
    {
      // Big map scene only: the graph node at the player's cell gets 1000 more honor points and
      // clan honor, the changed info is written back by cell, and the node's GUI is initialised
      // again to show it.
      var node = Singleton<BigMap>.Instance.getGraph().getNode(Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell());
      if (node != null)
      {
        var baseNode = node.getBigMapNodeInfo();

        baseNode.honorPoints += 1000;
        baseNode.clanHonor += 1000;


        Singleton<BigMap>.Instance.getGraph().updateNodeByCell(baseNode.cell, baseNode);
        node.GetComponent<BigMapGraphNodeGUI>().init();
        Debug.Log(" nodeINFO " + baseNode.honorPoints);

      }

    }




    if (Input.GetKeyDown(KeyCode.M))
    {
      // Same key as the army camp shift above; both blocks run on one press.
      Singleton<SceneManager>.Instance.loadBigMapScene();
    }






    if (Input.GetKeyDown(KeyCode.S))
    {

      Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().DEBUGsomeOneKickOutYou();

    }

    if (Input.GetKeyDown(KeyCode.C))
    {
      // Sends a ChangeName command through the game client, then puts the same _newUserName into
      // the local player info and the PlayerName label.
      GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.ChangeName, new string[] { this._newUserName });
      Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerName(this._newUserName);
      Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setPlayerName(this._newUserName);
      GameObject.Find("PlayerName").GetComponent<TextMeshProUGUI>().text = this._newUserName;


    }
    if (Input.GetKeyDown(KeyCode.V))//crowns
    {
      var crowns = Singleton<DataPersistent>.Instance.getMainPlayer().getHonor().getPoints();
      // Adds _amountToAdd to the honor points and passes the current collectables back unchanged.
      Singleton<DataPersistent>.Instance.getMainPlayer().getHonor().setHonor(crowns + _amountToAdd, Singleton<DataPersistent>.Instance.getMainPlayer().getHonor().getCollectables());


      // Refreshes the crowns badge, then the first BuildingTHGraphic found: its honor display, and
      // its sorting order computed from its building's blocking pivot cell.
      GameObject.Find("CrownsCounter").GetComponent<GUICrownCounter>().updateNotificationBadge();

      //upodateGUI
      var buildings = UnityEngine.Object.FindObjectOfType<BuildingTHGraphic>();
      buildings.setupHonor();
      var sorting = TileUtils.calculateLayerSortingOrder((buildings.getEntity() as Building).getBlockingPivotCell(), 160);
      buildings.setSoringOrder(sorting);

      GameObject.Find("ExpCounter").GetComponent<PlayerExpCounter>().setLeagueAndTitleDebug(0);


    }

    if (Input.GetKeyDown(KeyCode.X))
    {
      // Sets mana and gems to zero; the later X block also subtracts _amountToAdd from gold, food
      // and stones on the same press.
      Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().setCurrentValue(EResource.MANA, 0);
      Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().setCurrentValue(EResource.GEMS, 0);
      Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().setCurrentValue(EResource.GEMS, 0);

    }
    if (Input.GetKeyDown(KeyCode.Z))
    {
      Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.GOLD, _amountToAdd, null);
      Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.FOOD, _amountToAdd, null);
      Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.GEMS, _amountToAdd, null);
      Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.STONES, _amountToAdd, null);
      // Tells the game client about the change, passing the amount as three strings.
      GarnoVik.Game.Client.sendCmd(GarnoVik.Game.CMD.AddResource, this, new string[] { _amountToAdd.ToString(), _amountToAdd.ToString(), _amountToAdd.ToString() });

      // The post-increment uses the old counter: with _amountToAdd at 1000, crowns become 0, then
      // 100, then 200 on successive presses. Integer division drops the remainder, so any amount
      // below 10 always gives 0.
      Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setCrowns(_amountToAdd / 10 * _debugCounter++);
      Debug.Log("Adding crowns!");

      GameObject.Find("ExpCounter").GetComponent<PlayerExpCounter>().setLeagueAndTitleDebug(0);

    }

    if (Input.GetKeyDown(KeyCode.X))
    {
      Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.GOLD, -_amountToAdd, null);
      Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.FOOD, -_amountToAdd, null);
      Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.STONES, -_amountToAdd, null);
    }
    if (Input.GetKeyDown(KeyCode.E))
    {
      var cont = 0;
      var buildings = Singleton<BattleMap>.Instance.getAllBuidings();
      for (int i = 0; i < buildings.Count; i++)
      {
        if (buildings[i] is Wall)
        {
          cont++;
          // Only the second Wall in building order moves. It is unblocked on the map grid, shifted
          // 7 columns, repositioned and blocked again at the new cell, so grid occupancy follows
          // the wall; break stops the loop after it.
          if (cont != 2)
          {
            continue;
          }


          var wall = (Wall)(buildings[i]);
          Singleton<BattleMap>.Instance.map.unblockFromCenter(wall);
          wall.cell += new Point(7, 0);
          wall.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
          Singleton<BattleMap>.Instance.map.blockFromCenter(wall);
          break;
        }
      }

    }

    if (Input.GetKeyDown(KeyCode.D))
    {
      Singleton<GUIManager>.Instance.openDialog("GUIClanDialog");
    }

    if (Input.GetKeyDown(KeyCode.F))
    {


      var honor = Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().getClanInfo().honor;

      // Sets clan honor to the points of the next level model. With no model for the current honor
      // it starts from the model named "0"; otherwise a model named "3" leads to "4".
      var levelModel = ClanHonorModel.getHonorModel(honor);
      if (levelModel == null)
      {
        levelModel = BaseModel<ClanHonorModel>.FindByName("0");
      }
      else
      {
        levelModel = BaseModel<ClanHonorModel>.FindByName("" + (int.Parse(levelModel.Name) + 1));
      }

      Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().getClanInfo().honor = levelModel.Points;
      GameObject.Find("ExpCounter").GetComponent<PlayerExpCounter>().updateData();
    }

    if (Input.GetKeyDown(KeyCode.O))
    {
      // Shows _amountToAdd in the full time format, then twice in the one-line format, the second
      // time in red.
      var str = TimeUtils.getFullTimeString(_amountToAdd);
      Singleton<BothGUIManager>.Instance.showMessage(str, Color.white);

      str = TimeUtils.getTimeString(_amountToAdd, false, TimeUtils.ETimeFormatOneLine.ALL);
      Singleton<BothGUIManager>.Instance.showMessage(str, Color.white);

      str = TimeUtils.getTimeString(_amountToAdd, false, TimeUtils.ETimeFormatOneLine.ALL);
      Singleton<BothGUIManager>.Instance.showMessage(str, Color.red);
    }

    if (Input.GetKeyDown(KeyCode.L))
    {
      // Toggles the OldGuy GUI by showing it with the opposite of its current visibility.
      var element = Singleton<BothGUIManager>.Instance.getOtherGUIByName("OldGuy");

      Singleton<BothGUIManager>.Instance.showOtherGUIByName("OldGuy", !element.isVisible());
    }



    // Runs only when the player has a caravan manager. It adds four resource-kart caravans: 100
    // gold; 100 food; gold and food; then gold, food and gems, at 100 each.
    if (Input.GetKeyDown(KeyCode.G) && Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM() != null)
    {
      var cartmodel = BaseModel<CartModel>.getByTID(TID.TID_RESOURCE_KART);
      Dictionary<EResource, int> goods;

      goods = new Dictionary<EResource, int>();
      goods.Add(EResource.GOLD, 100);

      Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM().addCaravanResource(cartmodel, goods);

      cartmodel = BaseModel<CartModel>.getByTID(TID.TID_RESOURCE_KART);
      goods = new Dictionary<EResource, int>();
      goods.Add(EResource.FOOD, 100);
      Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM().addCaravanResource(cartmodel, goods);


      cartmodel = BaseModel<CartModel>.getByTID(TID.TID_RESOURCE_KART);
      goods = new Dictionary<EResource, int>();
      goods.Add(EResource.GOLD, 100);
      goods.Add(EResource.FOOD, 100);
      Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM().addCaravanResource(cartmodel, goods);


      cartmodel = BaseModel<CartModel>.getByTID(TID.TID_RESOURCE_KART);
      goods = new Dictionary<EResource, int>();
      goods.Add(EResource.GOLD, 100);
      goods.Add(EResource.FOOD, 100);
      goods.Add(EResource.GEMS, 100);
      Singleton<DataPersistent>.Instance.getMainPlayer().getCaravanM().addCaravanResource(cartmodel, goods);


      var units = new UnitProfiles();
      units.addUnits(TID.TID_FOOTMAN, 1, 2);
      units.addUnits(TID.TID_ARCHER, 1, 3);
      units.addUnits(TID.TID_TANK, 1, 5);
    }
    if (Input.GetKeyDown(KeyCode.J))
    {
    }

    if (Input.GetKeyDown(KeyCode.H))
    {
    }
    if (Input.GetKeyDown(KeyCode.KeypadPlus))
    {

      // Credits the experience to the first research lab on the battle map if one exists,
      // otherwise to null; the minus key always passes null.
      Building building = null;
      if (Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_RESEARCH_LAB).Count > 0)
      {
        building = Singleton<BattleMap>.Instance.getAllBuidingsByType(TID.TID_BUILDING_RESEARCH_LAB)[0];
      }

      Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.EXPERIENCE, _amountToAdd, building);
    }

    if (Input.GetKeyDown(KeyCode.KeypadMinus))
    {
      Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().modifyCurrentValue(EResource.EXPERIENCE, -_amountToAdd, null);



    }

    if (Input.GetKeyDown(KeyCode.R))

    {
      // R flips DebugConstants.hideGUI and Y flips drawGUI, so two presses of the same key restore
      // the setting.
      Singleton<DebugConstants>.Instance.hideGUI = !Singleton<DebugConstants>.Instance.hideGUI;


    }
    if (Input.GetKeyDown(KeyCode.Y))
    {
      Singleton<DebugConstants>.Instance.drawGUI = !Singleton<DebugConstants>.Instance.drawGUI;
    }

    if (Input.GetKeyDown(KeyCode.P))
    {
      GarnoVik.Game.Client.disconnect();
    }
  }

  void saveAndLoad()
  {

  }



}
