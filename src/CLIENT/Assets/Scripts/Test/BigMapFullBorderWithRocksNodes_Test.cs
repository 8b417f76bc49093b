/*
 * Fills the big map's outer border with nodes, choosing each node's model at random from six, and
 * saves the sectors it touched. A static counter lets only the first instance start the coroutine.
 * The coroutine walks the grid one row per frame and, for each empty border cell, adds the node
 * and its representation and records the cell's sector index once. After the last row it calls
 * autoSave for each recorded sector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GarnoVik.Tests
{
	public class BigMapFullBorderWithRocksNodes_Test
	{
		MonoBehaviour test;
		private IList<int> cellsIDToSave;
		
		public BigMapFullBorderWithRocksNodes_Test (float delay = 0)
		{
			
			cellsIDToSave = new List<int> (20);
			// count starts at 1, so the first instance tests 1 > 0 and runs while leaving count at
			// 0; later instances fail the test and do nothing.
			if (count-- > 0)
				Singleton<SceneManager>.Instance.StartCoroutine (execute2 ());
		}
		
		
		static int count = 1;
	
		System.Collections.IEnumerator execute2 ()
		{
			BigMap bm = Singleton<BigMap>.Instance;
			
			GridSpace gridSpace = Constants.BIG_MAP_GRID_SPACE;
			// A cell counts as border when its column or row lies inside these margins; for
			// example, with 300 rows fromTop is 300 - 89 = 211, so rows 211 and above qualify.
			int fromTop = gridSpace.numRows - 74 - 10 - 5;
			int fromBottom = 89;
			int fromRight = gridSpace.numCols - 74 - 5 - 5;
			int fromLeft = 83;
			
			for (int i = 0; i<gridSpace.numRows; i++)
			{
				for (int j = 0; j<gridSpace.numCols; j++)
				{
					if (
						(j <= fromLeft) ||
						(j >= fromRight) ||
						(i <= fromBottom) ||
						(i >= fromTop)
						)
					{
						
						BigMapNodeInfo nodeInfo = new BigMapNodeInfo ();
						nodeInfo.area = string.Empty;
						nodeInfo.playerName = string.Empty;
						nodeInfo.cell = new Point (j, i);
						nodeInfo.ID = Guid.NewGuid ().ToString ();
						int rnd = UnityEngine.Random.Range (0, 6);
						
						nodeInfo.model = BigMapNodeModel.getByTID((TID)(70018 + rnd));
						
						// Many border cells map to the same sector, so the index is added to the
						// list only the first time it appears.
						Point cellL1 = nodeInfo.cell.gridSpaceToGridSpace (Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
						int cellID = cellL1.cellToIndx (Constants.BIG_MAP_SECTOR_GRID_SPACE);
						if (bm.getGraph ().getNode (nodeInfo.cell) == null)
						{
							bm.getGraph ().addNodeInfo (nodeInfo);
							
							
							bm.getGraph ().createRepresentation (nodeInfo.cell);
							
							// Check if already added id
							if (!cellsIDToSave.Contains (cellID))
							{
								cellsIDToSave.Add (cellID);
							}
						}
					}
					
				}
				// Yields once per row so the work is spread over frames.
				yield return 0;
			}
			
			for (int i = 0; i< cellsIDToSave.Count; i++)
			{
				Singleton<BigMapNodeCreator>.Instance.autoSave (cellsIDToSave [i]);
			}
			
			yield return 0;
		}
		
		
		System.Collections.IEnumerator waitForTransition (float waitForSec)
		{
			yield return new UnityEngine.WaitForSeconds (waitForSec);
		}
	}
}
