/*
 * Links one movable item on the big map to the on-screen panel named below, and turns that panel's
 * button presses into game actions. The constructor finds the panel, hands it this handler, and
 * either hides its buttons or shows the item's info, depending on whether the item is selected.
 * The battle, scout and recall handlers share the pressed flag, so each instance starts at most
 * one of those actions. The cancel, finish-now and boost handlers do not check that flag. Boosting
 * opens a confirmation dialog through the nested BoostHandler, which charges gems only when the
 * player accepts.
 */
using System;
using UnityEngine;
using SimpleJSON;
using GarnoVik.Game;

public class PVEMovableItemSelected
{
    public const string PVEMovableItemSelectedGUI = "PVEMovableItemSelectedGUI";
	private MovableItem _item;
	/// <summary>
	/// Set only after a battle, scout or recall action goes through, and checked first in those
	/// three handlers, so further taps on this instance do nothing.
	/// </summary>
	bool pressed = false;

	public PVEMovableItemSelected (MovableItem item)
	{

		_item = item;
		this.pressed = false;
		// GameObject.Find returns null when no active object has this name; the handler is then
		// built but no panel is wired to it.
		GameObject pveMovableItemSelected = GameObject.Find (PVEMovableItemSelectedGUI);
		if (pveMovableItemSelected != null) {
			PVEMovableItemSelectedGUI pveMovableItemSelectedGUI = pveMovableItemSelected.GetComponent<PVEMovableItemSelectedGUI> ();
			// The panel gets its reference to this handler before it hides or shows anything.
			pveMovableItemSelectedGUI.init (this);
			if (!item.isSelected ()) {
				pveMovableItemSelectedGUI.hideButtons ();
			}else {
				pveMovableItemSelectedGUI.showInfo (item);
			}
		}
	}

	public void onInfoHandler ()
    {
        Debug.Log("onInfoHandler");
    }
    public void removeShield()
    {

        // Clears the shield counter locally, sends RemoveShield, then emits a NodeUpdate for the
        // player's map cell with "sct" set to the string "0".
        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().setShieldCT(0);
        Client.sendCmd(CMD.RemoveShield);

        Point cell = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getMapCell();

        // Shape of the payload: {"i": player id, "m": {"x","y"} as strings, "n": {"sct": "0"}};
        // SimpleJSON creates the nested "m" and "n" objects when their keys are first assigned.
        JSONNode node = JSONNode.Parse("{}").AsObject;
        node["i"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        node["m"]["x"] = cell.x.ToString();
        node["m"]["y"] = cell.y.ToString();
        node["n"]["sct"] = "0";
        Client.emitCmd(CMD.NodeUpdate, node.ToString());
    }
    public void onEnterBattleHandler()
    {
        if (pressed) {
            return;
        }
        // The destination is looked up by nodeDestinationID; a missing node info returns without
        // setting pressed, so the button can be tried again.
        BigMapNodeInfo mapNodeInfo = Singleton<BigMap>.Instance.getGraph().getNode(_item.getMoveInfo().nodeDestinationID).getBigMapNodeInfo();
        if (mapNodeInfo == null)
        {
            return;
        }
        AttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
        SupportSys supportSys = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys();
        // Constraints are checked before any state changes, so a failed check leaves the move, the
        // selection and pressed untouched.
        bool checkConstraints = ActionConstraints.checkOnEnterBattleConstraints(mapNodeInfo, attackSys, supportSys);
        if (!checkConstraints)
        {
            return;
        }
        // Order: put the attack move on standby, remember the node, load the battle scene in
        // Attack mode, then drop the map selection of the attack move (by the attack system's move
        // id, not by _item).
        attackSys.setMovementToStandBy();
        Singleton<BigMap>.Instance.setLastVisitedNodeInfo(mapNodeInfo);
        string nodeID = mapNodeInfo.ID;
        Singleton<SceneManager>.Instance.loadScene(new BattleMapScene(nodeID, EScene.Attack));
        Singleton<TouchController>.Instance.getTouchOnBigMap().removeMoveSelection(attackSys.getMoveInfo().moveID);
        pressed = true;
    }
    public void onEnterScoutHandler()
    {
        if (pressed)
        {
            return;
        }
        // Unlike the battle path, the node info is looked up from the move's dest rather than from
        // nodeDestinationID.
        BigMapNodeInfo mapNodeInfo = Singleton<BigMap>.Instance.getGraph().getNodeInfo(_item.getMoveInfo().dest);
        if (mapNodeInfo == null)
        {
            return;
        }
        ScoutSys scoutSys = Singleton<DataPersistent>.Instance.getMainPlayer().getScoutSys();
        bool checkConstraints = ActionConstraints.checkOnEnterScoutConstraints(mapNodeInfo, scoutSys);
        if (!checkConstraints)
        {
            return;
        }
        Singleton<BigMap>.Instance.setLastVisitedNodeInfo(mapNodeInfo);
        BigMapNodeModel model = mapNodeInfo.model;
        IScene scene = null;
        // PVE and PVP nodes open the battle map in Scout mode; quest-guy nodes open the quest
        // scene.
        if (model.isPVE() || model.isPVP())
        {
            scene = new BattleMapScene(mapNodeInfo.ID, EScene.Scout);
        }
        else if (model.isQuestGuy())
        {
			scene = new QuestGuyScene(mapNodeInfo.ID);
        }
		// StartScout is sent and pressed is set before the scene starts loading.
		Client.sendCmd(CMD.StartScout, mapNodeInfo.ID);
        pressed = true;
		Singleton<SceneManager>.Instance.loadScene(scene);
		Singleton<TouchController>.Instance.getTouchOnBigMap().removeMoveSelection(scoutSys.getMoveInfo().moveID);
    }
    public void onCallBackHandler()
    {
        if (pressed)
        {
            return;
        }
		// The move's type id picks which of the player's units systems handles the recall.
		UnitsSys unitsSys = Singleton<DataPersistent>.Instance.getMainPlayer().getUnitSys(_item.moveInfo.moveTID);
        MovableItem outItem = null;
        // The created return move comes back through outItem; the camera follows it and pressed is
        // set only when the call returns true.
        bool result = unitsSys.sendUnitMoveToMyBase(ref outItem, BigMapMoveInfo.Action.ReadyToSend, BigMapMoveInfo.Action.MoveRecall);
        if (result)
        {
            Camera.main.GetComponent<TouchCameraInertiaTest>().setFollow(outItem.transform, 0.2f);
            pressed = true;
        }
    }
	public void onCancelHandler ()
	{
		UnitsSys unitsSys = Singleton<DataPersistent>.Instance.getMainPlayer().getUnitSys(_item.moveInfo.moveTID);
		unitsSys.doCancel();
	}
    public void onFinishNowHandler()
    {
        UnitsSys unitsSys = Singleton<DataPersistent>.Instance.getMainPlayer().getUnitSys(_item.moveInfo.moveTID);
        unitsSys.doFinishNow();
    }
    public void onBoostHandler()
    {
        // Creating the handler is enough, because its constructor shows the dialog, and the dialog
        // keeps the accept and cost delegates.
        BoostHandler boostH = new BoostHandler(_item.getMoveInfo());
    }


    public MovableItem getItem ()
	{
		return _item;
	}

	internal class BoostHandler
	{
		BigMapMoveInfo moveInfo;
		int cost;

		public BoostHandler(BigMapMoveInfo moveInfo)
		{
			this.moveInfo = moveInfo;
			// The cost shown in the text fills the "<current>" placeholder, and buttonAmountMethod
			// lets the dialog ask for the amount again while it is open.
			cost = getBigmapmoveinfocost();
			GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
			info.oneButton = true;
			info.headerText = TID.TID_MARCH_BOOST_CONF_DIALOG_TITLE;
			info.mainText = TID.TID_MARCH_BOOST_CONF_DIALOG_TEXT;
			info.mainTextParameters.Add (new System.Collections.Generic.KeyValuePair<string, string> ("<current>", cost.ToString ()));
            info.acceptMethod = onAcceptHandler;
            info.buttonAmountMethod = getBigmapmoveinfocost;
            Singleton<BothGUIManager>.Instance.showConfirmationDialog(info);
		
		}
        public int getBigmapmoveinfocost()
        {
           return BigMapExtensions.getBigMapMoveInfoCost (moveInfo);
        }
		void onAcceptHandler()
		{		
			// The cost is worked out again on accept, so the charge follows the move info at that
			// moment and not the amount shown when the dialog opened.
			cost = getBigmapmoveinfocost();
			// Nothing else happens if spendGems returns false.
			bool didISpent = Singleton<GUIManager>.Instance.spendGems (cost);

			if (didISpent){
				// After payment the move is flagged to boost on the next frame, any position group
				// is boosted now, a confirmation message is shown, and BoostMove is sent with the
				// move id.
				moveInfo.applyBoostNextFrame = true;
				if(moveInfo.posGroup != null){
					moveInfo.posGroup.applyBoost();
				}
                Singleton<BothGUIManager>.Instance.showMessage(TextModel.findByNameAndReplaceLbs(TID.TID_MARCH_BOOSTED), Color.white);
				Client.sendCmd (CMD.BoostMove, new string[]{ moveInfo.moveID.ToString ()});
			}
		}

		int onUpdateHandler ()
		{
			return cost;
		}
	}
}
