/*
 * Detects a unit moving back and forth along its path by remembering the edges it has taken and
 * counting each next edge that reverses one of them. One reversal reaches the limit for more A*
 * steps, and three reach the limit for a new target. setState restarts the count but keeps the
 * recorded edges, while reset clears both.
 */
using System.Collections.Generic;

public class BackAndFowardCheck {

	public const short STATE_GOING_BACK_AND_FOWARD_NORMAL_ASTAR_STEPS = 0;
	public const short STATE_GOING_BACK_AND_FOWARD_INCREASED_ASTAR_STEPS = 1;
	
	public const short MAX_TIMES_TO_INCREASE_THE_PATH_ASTAR_STEPS = 1;
	public const short MAX_TIMES_TO_CHANGE_TARGET = 3;

	public short state = STATE_GOING_BACK_AND_FOWARD_NORMAL_ASTAR_STEPS;
	public List<PathEdge> pathEdges;
	public ushort count = 0;

	/// <summary>
	/// Stack.Peek throws on an empty path. A reversing edge is counted but not recorded. Example:
	/// with A→B recorded, B→A makes count 1.
	/// </summary>
	public bool isDoingBackAndFoward(Stack<PathEdge> path) {
		PathEdge edge = path.Peek();
		if (pathEdges != null && checkBackAndFoward(edge)) {
			count ++;
			return true;
		} else {
			if (pathEdges == null) {
				pathEdges = new List<PathEdge>();
			}
			pathEdges.Add(edge);
		}
		return false;
	}
	
	private bool checkBackAndFoward(PathEdge nextPathEdge) {
		for (int i = 0; i < pathEdges.Count; i ++) {
			if (nextPathEdge.destination == pathEdges[i].source && nextPathEdge.source == pathEdges[i].destination) {
				return true;
			}
		}
		return false;
	}

	public bool needsToIncreasePathSteps() {
		return count >= MAX_TIMES_TO_INCREASE_THE_PATH_ASTAR_STEPS; 
	}

	public bool needsToChangeTarget() {
		return count >= MAX_TIMES_TO_CHANGE_TARGET; 
	}

	public void setState(short state) {
		this.state = state;
		this.count = 0;
	}

	public void reset() {
		this.state = STATE_GOING_BACK_AND_FOWARD_NORMAL_ASTAR_STEPS;
		if (this.pathEdges != null) {
			this.pathEdges.Clear();
		}
		this.count = 0;
	}
}
