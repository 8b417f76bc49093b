/*
 * Holds one pointer sample (id, screen position and a reduced phase), built either from a Unity
 * Touch or from explicit values for mouse input, or empty so TouchController can preallocate
 * entries and fill them in place.
 */
using UnityEngine;

public class TouchData
{
	public enum TouchPhase : int
	{
		Began,
		Moved,
		Release,
		Size
	};
	public int buttonId;
	public Vector2 position;
	public TouchPhase phase;

	public TouchData(int buttonId, Vector2 position, TouchPhase phase)
	{
		this.buttonId = buttonId;
		this.position = position;
		this.phase = phase;
	}
	public TouchData(Touch touch)
	{
		buttonId = touch.fingerId;
		position = touch.position;
		phase = fromPhaseUnityToPhase(touch.phase);
	}
	public TouchData()
	{

	}
	/// <summary>
	/// Stationary maps to Moved, so a held finger keeps producing move events; Canceled maps to
	/// Release, so an interrupted touch still ends. Any other value yields Size.
	/// </summary>
	public static TouchData.TouchPhase fromPhaseUnityToPhase(UnityEngine.TouchPhase phase)
	{
		switch (phase)
		{
			case UnityEngine.TouchPhase.Began:
				return TouchData.TouchPhase.Began;
			case UnityEngine.TouchPhase.Moved:
			case UnityEngine.TouchPhase.Stationary:
				return TouchData.TouchPhase.Moved;
			case UnityEngine.TouchPhase.Ended:
			case UnityEngine.TouchPhase.Canceled:
				return TouchData.TouchPhase.Release;
		}
		return TouchData.TouchPhase.Size;
	}
	public override string ToString()
	{
		return "Touch: id " + buttonId + " Pos: " + position + " Phase " + phase;
	}
}
