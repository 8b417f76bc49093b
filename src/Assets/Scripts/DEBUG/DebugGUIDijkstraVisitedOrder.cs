/*
 * Singleton list that records points in the order addPoint receives them; clear empties it. Awake
 * schedules the destruction of its own GameObject.
 */
using UnityEngine;
using System.Collections;
using Debug2 = CoreLog.Debug2;
using System.Collections.Generic;

public class DebugGUIDijkstraVisitedOrder : Singleton<DebugGUIDijkstraVisitedOrder> {

  public IList<Point> points = new List<Point>();
  void Awake()
  {
    Destroy(this.gameObject);
  }

  public void addPoint(Point p)
  {
    points.Add(p);
  }

  public void clear()
  {
    points.Clear();
  }

}
