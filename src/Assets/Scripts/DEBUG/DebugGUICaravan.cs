/*
 * On Start, computes a rectangle one tenth of the screen wide and high at the top edge, starting
 * six tenths across.
 */
using UnityEngine;
using Debug2 = CoreLog.Debug2;

public class DebugGUICaravan : MonoBehaviour
{

  private Rect _createCaravanRect;

  private bool _showGUI = false;
  private Rect _showGUIRect;

  void Start()
  {
    // Integer division: at 1920x1080, sw = 192 and sh = 108, so the rectangle sits at x = 1152
    // with size 192x108.
    var sw = Screen.width / 10;
    var sh = Screen.height / 10;

    _createCaravanRect = new Rect(sw * 6, 0, sw, sh);

  }

}
