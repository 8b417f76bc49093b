/*
 * Distance, direction and level helpers for big map cells, plus a neighbour test that reads the
 * BigMap singleton's graph.
 */
using GarnoVik.Game;
using UnityEngine;

/// <summary>
/// Big map node extensions.
/// </summary>
public static class BigMapNodeExtensions {

	/// <summary>
	/// Straight-line world-space length between the two cells' positions, scaled by valueDone; for
	/// example, 0.5 gives half of it.
	/// </summary>
	public static float distance(this Point origin, Point dest, float valueDone = 1) {
		Vector2 originV = origin.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		Vector2 destV = dest.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		return (destV - originV).magnitude * valueDone;
	}

	public static Vector2 dir(this Point origin, Point dest) {
		Vector2 originV = origin.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		Vector2 destV = dest.gridSpaceToWorldSpace(Constants.BIG_MAP_GRID_SPACE);
		return (destV - originV).normalized;
	}

	/// <summary>
	/// Grid distance scaled by valueDone and truncated toward zero.
	/// </summary>
	public static int tileDistancePoints(Point nodeID1Pos, Point nodeID2Pos, float valueDone = 1) {
		return (int)(nodeID1Pos.dist(nodeID2Pos) * valueDone);
	}


	/// <summary>
	/// Level is player level plus the difficulty offset, clamped to at least 1. For example, level
	/// 3 with offset -5 gives 1.
	/// </summary>
	public static int getNodePWL(int nodeDiffLevel, int playerLevel) {
		int level = playerLevel + nodeDiffLevel;
		
		level = Mathf.Max(1, level);
		return level;
	}

	public static int getNodePWL(int nodeDiffLevel) {
		
		int playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
		int level = playerLevel + nodeDiffLevel;
		
		level = Mathf.Max(1, level);
		return level;
	}
	
	/// <summary>
	/// Checks the eight cells around cell, but not cell itself, and returns true at the first
	/// neighbour that is PVP or a flag.
	/// </summary>
	public static bool isThereAnyNeighbourNodeAt(this Point cell) {
		Point[] neighbours = new[]{
			//cross
				new Point(cell.x + 1, cell.y)
			  , new Point(cell.x - 1, cell.y)
			  , new Point(cell.x	, cell.y + 1)
			  , new Point(cell.x	, cell.y - 1)
			//diag
			  , new Point(cell.x + 1	, cell.y + 1)
			  , new Point(cell.x - 1 	, cell.y - 1)
			  , new Point(cell.x + 1	, cell.y - 1)
			  , new Point(cell.x - 1	, cell.y + 1)
			
		};

		BigMapSparseGraph graph = Singleton<BigMap>.Instance.getGraph();
		for (int i = 0; i < neighbours.Length; i++) {
			BigMapNodeInfo info = graph.getNodeInfo(neighbours[i]);
			if (info != null) {
				if (info.model.isPVP() ||
					info.model.TID == TID.TID_BIG_MAP_NODE_FLAG) {
					return true;
				}
			}
		}
		return false;
	}
}
