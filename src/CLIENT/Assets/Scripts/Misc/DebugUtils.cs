/*
 * Static helpers for asserts, logging and debug drawing of lines, points, crosses, rectangles,
 * circles, grid cells and Bezier curves, most of them built on drawLine. Each shape can go to
 * Unity's debug line drawing, to a screen-space list, or both, and bDebugMode set to false turns
 * all drawing off. The second class turns world positions into screen positions and appends them
 * to a static list, but only while its static flag is on; Awake copies that flag from the scene
 * object named DebugUtilsDrawScreenLine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Cocos2D;

public class DebugUtils
{
	public static int figureSides = 3;
	
	public static float figureSize = 0.02f;
	
	
	public static bool bDebugMode = true;


	public static Vector3 pointOffset = new Vector3 (0.02f, 0.02f, 0f);
	public static Vector3 pointOffset2 = new Vector3 (0.02f, -0.02f, 0f);
	public static Vector3 crossOffset = new Vector3 (0.1f, 0.1f, 0f);
	public static Vector3 crossOffset2 = new Vector3 (0.1f, -0.1f, 0f);

	/// <summary>
	/// Throws a plain Exception when the condition is false; it is an ordinary method, so it also
	/// runs in release builds.
	/// </summary>
	public static void Assert(bool condition)
	{
		if (!condition)
			throw new Exception();
	}
	
	public static void Assert(bool condition, string description)
	{
		if (!condition)
			throw new Exception(description);
	}
	
	/// <summary>
	/// Gizmo output goes through Debug.DrawLine, which shows a line for a single frame when
	/// duration is 0; screen output is queued in the static list.
	/// </summary>
	public static void drawLine(Vector3 start, Vector3 end, Color color, float duration = 0, bool drawOnScreen = false, bool drawOnGuizmos = true)
	{
		if (bDebugMode)
		{	
			if (drawOnGuizmos)
				Debug.DrawLine (start, end, color, duration);
			if (drawOnScreen)
				DebugUtilsDrawScreenLine.drawLineOnScreen (start, end, color, duration);
		}
	}

	/// <summary>
	/// Draws an X whose two diagonals run from start minus to start plus each offset, 0.04 units
	/// across per axis. The drawLine calls keep drawOnScreen at its false default, so the screen
	/// copies are queued separately and each diagonal is added only once.
	/// </summary>
	public static void drawPoint(Vector3 start, Color color, float duration = 0, bool drawOnScreen = false, bool drawOnGuizmos = true)
	{
		if (bDebugMode)
		{
			if (drawOnGuizmos)
				drawLine(start-pointOffset, start+pointOffset, color, duration);
			
			if (drawOnGuizmos)
			drawLine(start-pointOffset2, start+pointOffset2, color, duration);
			
			if (drawOnScreen)
				DebugUtilsDrawScreenLine.drawLineOnScreen (start-pointOffset, start+pointOffset, color, duration);
			
			if (drawOnScreen)
			DebugUtilsDrawScreenLine.drawLineOnScreen (start-pointOffset2, start+pointOffset2, color, duration);
		}
	}

	/// <summary>
	/// Works like drawPoint but takes the half-diagonals from the caller and has no duration, so
	/// gizmo lines last one frame.
	/// </summary>
	public static void drawCross(Vector3 start, Color color, Vector3 offset, Vector3 offset2, bool drawOnScreen = false, bool drawOnGuizmos = true)
	{
		if (bDebugMode)
		{
			if (drawOnGuizmos)
				drawLine (start-offset, start+offset, color);
			
			if (drawOnGuizmos)
			drawLine (start-offset2, start+offset2, color);

			if (drawOnScreen)
				DebugUtilsDrawScreenLine.drawLineOnScreen (start-offset, start+offset, color, 0f);

			if (drawOnScreen)
			DebugUtilsDrawScreenLine.drawLineOnScreen (start-offset2, start+offset2, color, 0f);
		}
	}
	
	/// <summary>
	/// The corners are passed as Vector2, so z is dropped and every edge lies at z = 0. Edges are
	/// drawn in the order left, top, right, bottom.
	/// </summary>
	public static void drawRect(Vector3 botLeft, Vector3 topRight, Color color, float duration = 0, bool drawOnScreen = false, bool drawOnGuizmos = true)
	{
		if (bDebugMode)
		{
			drawLine(new Vector2(botLeft.x, botLeft.y), new Vector2(botLeft.x, topRight.y), color, duration, drawOnScreen, drawOnGuizmos);
			drawLine(new Vector2(botLeft.x, topRight.y), new Vector2(topRight.x, topRight.y), color, duration, drawOnScreen, drawOnGuizmos);
			drawLine(new Vector2(topRight.x, topRight.y), new Vector2(topRight.x, botLeft.y), color, duration, drawOnScreen, drawOnGuizmos);
			drawLine(new Vector2(topRight.x, botLeft.y), new Vector2(botLeft.x, botLeft.y), color, duration, drawOnScreen, drawOnGuizmos);
		}
	}
	
	/// <summary>
	/// Places points vertices evenly around the circle from angle 0 and closes back to the first
	/// one. With points = 4 and rad 1 the outline is a diamond through (1,0), (0,1), (-1,0), (0,-1)
	/// relative to center. With points of 1 or less the loop draws nothing and only a zero-length
	/// closing line is drawn. Every segment ends up at z = 0.
	/// </summary>
	public static void drawCircle(Vector3 center, float rad, Color color, int points = 10, float duration = 0, bool drawOnScreen = false, bool drawOnGuizmos = true)
	{
		if (bDebugMode)
		{
			float theta = 0.0f;
			float x = 0.0f;
			float y = 0.0f;
			
			float prevX = rad * Mathf.Cos(theta) + center.x;//calculate the x component
			float prevY = rad * Mathf.Sin(theta) + center.y;//calculate the y component
			
			for (int i = 1; i < points; i++)
			{
				theta = (float)(2.0 * Math.PI * i / points);//get the current angle
				
				x = rad * Mathf.Cos(theta) + center.x;//calculate the x component
				y = rad * Mathf.Sin(theta) + center.y;//calculate the y component
				
				drawLine(new Vector2(x, y), new Vector2(prevX, prevY), color, duration, drawOnScreen, drawOnGuizmos);
				
				
				prevX = x;
				prevY = y;
			}
			
			theta = 0.0f;
			x = rad * Mathf.Cos(theta) + center.x;//calculate the x component
			y = rad * Mathf.Sin(theta) + center.y;//calculate the y component
			
			drawLine(new Vector2(x, y), new Vector2(prevX, prevY), color, duration, drawOnScreen, drawOnGuizmos);
		}
	}
	
	/// <summary>
	/// Converts a battle-map cell to world space first and keeps the default screen and gizmo
	/// flags.
	/// </summary>
	public static void drawCircle(Point cell, float rad, Color color, int points = 10, float duration = 0)
	{
        drawCircle(GridExtensions.gridSpaceToWorldSpace(cell, Constants.BATTLE_MAP_GRID_SPACE), rad, color, points, duration);
	}
	
	/// <summary>
	/// Each point becomes a five-sided circle of radius 0.02 that stays for 30 seconds.
	/// </summary>
	public static void drawPoints(IList<Point> points, Color c, GridSpace gridSpace)
	{
		for (int i = 0; i<points.Count; i++)
        {
            drawCircle(GridExtensions.gridSpaceToWorldSpace(points[i], gridSpace), 0.02f, c, 5, 30f);
		}
	}
	
	public static void drawPointsIndexes(IList<int> pointsIndexes, Color c, GridSpace gridSpace)
	{
		for (int i = 0; i<pointsIndexes.Count; i++)
		{
			// Turns the linear index back into a cell using the grid's column and row counts.
			Point p = pointsIndexes[i].indxToCell(gridSpace.numCols, gridSpace.numRows);
			drawCircle (GridExtensions.gridSpaceToWorldSpace (p, gridSpace), 0.02f, c, 5, 30f);
		}
	}
	
	public static void drawTargetCross(Vector3 center, float rad, Color color, int points = 10)
	{
		if (bDebugMode)
		{
			drawCircle(center, rad, color, points);
			drawCross(center, color, crossOffset, crossOffset2);
		}
	}
	
	/// <summary>
	/// Draws circles only on the outer ring of a size.x by size.y block and skips the inner cells,
	/// so a 3 by 3 block gives 8 circles.
	/// </summary>
	public static void drawBuildingBorder(Vector3 botLeft, Vector2 size, Vector2 ToBlock, Color color, int duration = 0)
	{
		if (bDebugMode)
		{
			for (int j = 0; j < size.y; j++)
			{
				for (int i = 0; i < size.x; i++)
				{
					
					if (i != 0 && i != size.x-1 && j != 0 && j != size.y-1)
						continue;
					
					// i moves the point up and j moves it right, so size.x counts along y and
					// size.y along x.
					Vector3 point = Vector3.up*i*0.275f + Vector3.right*j*0.16375f;
					
					drawCircle(botLeft + point, 0.1f, color, 10, duration);
					
				}
				
			}
		}
	}
	
	public static void Log(string txt)
	{
		Debug.Log (txt);
	}
	
	/// <summary>
	/// The curve is relative to startPos because bezierat starts at 0 and each result is added to
	/// startPos. Samples step by 1/npoints up to (npoints+1)/npoints, so sampling can run a little
	/// past t = 1. The first segment has zero length because it goes from startPos to itself.
	/// </summary>
	public static void drawBezierCurve(Vector2 startPos, CCBezierConfig bezConfig, Color c, int npoints = 10, float duration = 0, bool drawOnScreen = false, bool drawOnGuizmos = true)
	{
		var endPosition = startPos;
		var startPosition = startPos;		
		float t = 1.0f / npoints;
		float totalTime = t * (npoints + 1);

		for( float n = 0.0f; n <= (totalTime); n += t )	
		{
			var xa = CCBezierBy.bezierat(0f, bezConfig.ControlPoint1.x, bezConfig.ControlPoint2.x, bezConfig.EndPosition.x, n );
			var xb = CCBezierBy.bezierat(0f, bezConfig.ControlPoint1.y, bezConfig.ControlPoint2.y, bezConfig.EndPosition.y, n );
			endPosition = new Vector2(startPos.x + xa, startPos.y + xb);
			drawLine((Vector3)startPosition, (Vector3)endPosition, c, duration, drawOnScreen, drawOnGuizmos);
			startPosition = endPosition;
		}

		// mark starting point
		drawCircle((Vector3)startPos, 0.03f, Color.blue, 10, duration);
	}
}


public class DebugUtilsDrawScreenLine : MonoBehaviour
{
	public struct DebugLine
	{
		public Vector2 screenStartPos;
		public Vector2 screenEndPos;
		public Color color;
		public float duration;
	}

	public bool drawOnScreen;
	/// <summary>
	/// Static, so lines from all callers share one list.
	/// </summary>
	public static IList<DebugLine> screenDebugLines = new List<DebugLine> ();
	
	public static bool drawOnScreenStatic = false;
	
	/// <summary>
	/// If no object with that name is found, the static flag keeps its current value.
	/// </summary>
	private void Awake()
	{
		if (GameObject.Find ("DebugUtilsDrawScreenLine") != null) {
			drawOnScreenStatic = GameObject.Find ("DebugUtilsDrawScreenLine").GetComponent<DebugUtilsDrawScreenLine> ().drawOnScreen;
		}
	}
	
	public static void drawLineOnScreen(Vector3 startWorldPos, Vector3 endWorldPos, Color color, float duration = 0)
	{
		if (drawOnScreenStatic)
		{
			Vector3 screenStartPos = Camera.main.WorldToScreenPoint (startWorldPos);
			Vector3 screenEndPos = Camera.main.WorldToScreenPoint (endWorldPos);
			
			// Moves the origin to the top-left; on a 768 px high screen, y = 100 becomes 668.
			screenStartPos.y = Screen.height - screenStartPos.y;
			screenEndPos.y = Screen.height - screenEndPos.y;
			
			DebugLine debugLine;
			debugLine = new DebugLine ();
			debugLine.screenStartPos = (Vector2) screenStartPos;
			debugLine.screenEndPos = (Vector2) screenEndPos;
			debugLine.color = color;
			debugLine.duration = duration;
			screenDebugLines.Add(debugLine);
		}
	}
}
