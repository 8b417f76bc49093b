/*
 * Big map graph edge that passes its endpoints and cost to GraphEdge.
 */
using System.Collections.Generic;

public class BigMapGraphEdge : GraphEdge {
	public BigMapGraphEdge (int from, int to, double cost) : base(from, to, cost) {
	}
	
	private IList<BigMapMoveInfo> bigMapMovements;
}
