/*
 * From LateUpdate, captures the main camera into an 800x600 PNG every 0.3 seconds of frame time
 * and writes the captures as numbered files; the component survives scene loads. A static helper
 * builds a screenshot name from a size and the current time, and TakeHiResShot only sets a flag
 * that each capture clears.
 */
using System;
using UnityEngine;
using System.IO;

public class DebugPrintScreen : MonoBehaviour
{
  bool takeHiResShot = false;
  public static string ScreenShotName(int width, int height)
  {
    // For 1024x768 the name is " /ScreensShot/screen_1024x768_", then the current local time as
    // year-month-day_hour-minute-second, then ".png".
    return string.Format(" /ScreensShot/screen_{0}x{1}_{2}.png",
                         width, height,
                         System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
  }

  public void TakeHiResShot()
  {
    takeHiResShot = true;
  }

  Camera _camera;
  int _index = 0;
  string _path;

  float _timestamp;
  float _frequency = 0.3f;

  private int resWidth = 800;
  private int resHeight = 600;

  void Start()
  {
    DontDestroyOnLoad(gameObject);
  }

  void LateUpdate()
  {
    // Adds up frame time; once the total reaches 0.3 s the timer restarts at zero and drops any
    // overshoot.
    _timestamp += Time.deltaTime;
    if (_timestamp < _frequency) return;
    _timestamp = 0;

    _camera = Camera.main;
    RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
    // Renders the camera into a temporary render texture and makes it active so ReadPixels copies
    // from it. It then detaches that texture from the camera and from the active slot before
    // destroying the temporaries.
    _camera.targetTexture = rt;
    Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
    _camera.Render();
    RenderTexture.active = rt;
    screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
    _camera.targetTexture = null;
    RenderTexture.active = null;
    Destroy(rt);
    byte[] bytes = screenShot.EncodeToPNG();
    Destroy(screenShot);
    // Relative names resolve against the process working directory as 0.png, 1.png and so on,
    // overwriting files left by an earlier run.
    string filename = _index++ + ".png";
    File.WriteAllBytes(filename, bytes);
    Debug.Log(string.Format("Took screenshot to: {0}", filename));
    takeHiResShot = false;

  }

}
