/*
 * A save window for a Quest Guy node on the big map. Editing the name field renames the node at
 * once. Save refuses the EXAMPLE placeholder name. Otherwise it writes the JSON state of the
 * node's map sector to that sector's cell file, clears BigMapNodeCreator.debugOn and hides the
 * window.
 */
using UnityEngine;

public class BMQuestGuySaveWinDebug : BMNodeSaveWinDebug 
{
	protected override void saveWindowHandler (int windowID)
	{
		if(bigMapGraphNode == null)
		{
			return;
		}
		BigMapNodeInfo bigMapNodeInfo = bigMapGraphNode.getBigMapNodeInfo ();
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("Node name:");
		string tmp = playerName;
		playerName = GUILayout.TextField (playerName);
		// Renames only when this frame's edit changed the text, so an untouched field does not
		// reset the node name on every repaint.
		if(!tmp.Equals(playerName))
		{
			bigMapGraphNode.setName(playerName);
		}
		GUILayout.EndHorizontal ();

		GUILayout.BeginHorizontal ();
		GUILayout.Label ("Node type: ");
		GUILayout.Label (bigMapNodeInfo.model.Name);
		GUILayout.EndHorizontal ();

		GUILayout.BeginVertical ();
		GUILayout.Space (200);
		GUILayout.EndVertical ();
		GUILayout.BeginHorizontal ();
		if (GUILayout.Button (SAVE_NODE)) 
		{
			if(playerName.Equals(EXAMPLE))
			{
				Debug.Log ("Enter a Name for the Node!");
				return;
			}
			save();
			BigMapNodeCreator.debugOn = false;
			gameObject.SetActive(false);
		}
		if (GUILayout.Button ("Close")) 
		{
			close ();
		}
		
		GUILayout.EndHorizontal ();
	}
	
	public override void open(BigMapGraphNode bigMapGraphNode)
	{
		base.open (bigMapGraphNode);
	}
	
	public override void save()
	{
		// grabBigMapTier (indx of cells) of node
		Point gridSector_L2 = bigMapGraphNode.getPos().worldSpaceToGridSpace(Constants.BIG_MAP_SECTOR_GRID_SPACE);
		int cellID = gridSector_L2.cellToIndx(Constants.BIG_MAP_SECTOR_GRID_SPACE);
		SimpleJSON.JSONNode jsonNode = Singleton<JSONManager>.Instance.getBigMapCellIDState (cellID);
		string fullname = Constants.BIG_MAP_CELL_ID_DATA_FOLDER + Constants.BIG_MAP_CELL_ID_PATH + cellID.ToString (Constants.BIG_MAP_FORMAT) + ".json";
		InputOutputString.saveFile(fullname, jsonNode.ToString());
	} 
}
