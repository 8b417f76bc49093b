/*
 * On Start, lays out two rectangles on a grid of twentieths of the screen, both in the rightmost
 * column (19 twentieths across), one in row 2 and one just below it in row 3.
 */
using UnityEngine;
using Debug2 = CoreLog.Debug2;

public class DebugLevelUp : MonoBehaviour
{


  private Rect rectLevelUp;
  private Rect rectLevelDown;

  void Start()
  {

    // Integer division: at 1280x720, sw = 64 and sh = 36, so the rectangles start at (1216, 72)
    // and (1216, 108).
    var sw = Screen.width / 20;
    var sh = Screen.height / 20;

    rectLevelUp = new Rect(sw * 19, sh * 2, sw, sh);
    rectLevelDown = new Rect(sw * 19, sh * 3, sw, sh);


  }
}
