/// <summary>
/// Returns a zero cost estimate for any pair of graph nodes.
/// </summary>
public static class HeuristicDijkstra {
	public static double calculate(BigMapSparseGraph graph, int nd1, int nd2) {
		return 0;
	}
}
