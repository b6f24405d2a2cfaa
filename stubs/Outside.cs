// Plain stand-ins for the outside pieces the scripts call, written from their callers:
// Lean.Touch (touch input), ZippyTerrain2DEndless (the endless terrain asset) and adController (the ad network).
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanFinger { }

    public static class LeanTouch
    {
        // One finger while mouse button 0 is held.
        public static List<LeanFinger> Fingers => Input.GetMouseButton(0) ? new List<LeanFinger> { new LeanFinger() } : new List<LeanFinger>();
    }
}

public class ZippyTerrain2DEndless : MonoBehaviour
{
    public int timesLaid;

    public void initPlacesForStart()
    {
        timesLaid++;
        Debug.Log("terrain laid out from its start");
    }
}

public class adController
{
    public static adController current = new adController();
    public int interstitialsShown;

    // A rewarded video is always loaded here.
    public bool isIncentivizedAvailable() => true;

    public void showAd()
    {
        interstitialsShown++;
        Debug.Log("interstitial shown");
    }
}
