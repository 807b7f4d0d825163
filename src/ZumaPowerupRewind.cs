/*
 * The OnBallPopped broadcast from the popped carrier ball starts a rewind in ZumaLogic.
 */
using UnityEngine;

public class ZumaPowerupRewind : ZumaPowerup {

    void OnBallPopped() {
        ZumaLogic.Instance.OnRewindPicked();
    }
}
