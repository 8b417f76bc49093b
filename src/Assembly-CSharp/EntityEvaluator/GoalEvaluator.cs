using UnityEngine;

/// <summary>
/// Base for goal evaluators: each scores desirability for a unit and, when chosen, pushes its goal
/// through setGoal.
/// </summary>
public abstract class GoalEvaluator {
	/// <summary>
	/// Personality weight given at construction. Only some subclasses multiply their score by it.
	/// </summary>
	protected float dCharacterBias;

	public GoalEvaluator (float CharacterBias) {
		dCharacterBias = CharacterBias;
	}

	/// <summary>
	/// returns a score between 0 and 1 representing the desirability of the 
 	/// strategy the concrete subclass represents
	/// </summary>
	public abstract float calculateDesirability(Unit pUnit);

	/// <summary>
	/// This is called by an agent when the move to goal is used to do what a
	/// goal evaluator wants to do. For example, a  healthgoalevaluator
	/// will simply call pUnit.getBrain().addGoalGetItem(ObjectEnumerations.type_health);
	/// </summary>
	public abstract void setGoal(Unit pUnit);

	/// <summary>
	/// This method is implemented by subclasses to provide visual feedback about
	/// the desirabilities for goals.
	/// </summary>
	public abstract void renderInfo(Vector2 Position, Unit pUnit);
}
