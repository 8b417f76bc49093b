/*
 * The graph overload returns 0. The vector overload returns distance times 10, so (0,0) to (3,4)
 * gives 50.
 */
using UnityEngine;

public static class HeuristicEuclid {
	
	public static double calculate(BigMapSparseGraph graph, int nd1, int nd2) {
		return 0;
	}
	
	public static float calculate(Vector2 v1, Vector2 v2) {
		return (float)((v2 - v1).magnitude * 10.0);
	}
}
