/*
 * Collects text lines to render in a list that Update clears every frame, so callers must resubmit
 * their text each frame.
 */
using Debug2 = CoreLog.Debug2;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class DebugRender : MonoBehaviour {
  const int screenFixWidth = 640;
  const int screenFixHeight = 360;
  const int topLeftBoxX = 540;
  const int topLeftBoxY = 60;
  const int boxWidth = 100;
  const int boxHeight = 270;
  int verticalSpaceCounter=0;
  IList<string> renderLogs = new List<string>();
  bool render=false;
  const int verticalSpace = 10;
  const int firstTextX = 545;
  const int firstTextY = 65;
  public void renderText(string text, int pos = -1) {
    // Clamps the index to 0..Count: the default -1 puts the text first, and an index of 10 with
    // three lines appends it last.
    pos = Mathf.Clamp(pos, 0, renderLogs.Count);
    renderLogs.Insert(pos, text);
    render = true;
  }

  protected void update() {
    renderLogs.Clear();
    render = false;
  }

  private void Update() {
    
    update();
  }


}
