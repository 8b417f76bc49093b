/*
 * Holds a frequency setting and a method that logs the seconds since the level loaded; Start only
 * checks whether the frequency is positive.
 */
using Debug2 = CoreLog.Debug2;
using UnityEngine;

public class DebugGarbageCollector : MonoBehaviour
{

  public float _frecuency;
  private int _idTime;


  void Start()
  {
    if (_frecuency > 0)
    {
    }
  }

  void cleanGarbageCollector()
  {
    Debug.Log("testing " + Time.timeSinceLevelLoad);

  }



}
