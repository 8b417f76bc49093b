/*
 * Keeps a list of CaptureInfo entries, one per PVEId. An add whose id is already present is
 * ignored, and lookup scans the list in order. getCapturePVE returns the live list, so additions
 * made through it skip the duplicate check.
 */
using System;
using System.Collections.Generic;
public class CaptureManager
{

    private List<CaptureInfo> _capturePVE;

    public CaptureManager()
	{
        _capturePVE = new List<CaptureInfo>();
    }


    public void addCaptureInfo(CaptureInfo newCapture) {
        if (findCaptureInfo(newCapture.PVEId) == null)
        {
            _capturePVE.Add(newCapture);
        }
    }

    public CaptureInfo findCaptureInfo(string id) {
        for (int i = 0; i < _capturePVE.Count; i++)
        {
            // The ids match when string CompareTo returns 0.
            if (_capturePVE[i].PVEId.CompareTo(id) == 0)
            {
                return _capturePVE[i];
            }
        }
        return null;
    }

    public List<CaptureInfo> getCapturePVE() {
        return _capturePVE;
    }

    public int getCurrentCapNumber() {
        return _capturePVE.Count;
    }

}
