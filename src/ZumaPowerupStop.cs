/*
 * The OnBallPopped broadcast from the popped carrier ball starts a freeze in ZumaLogic.
 */
using UnityEngine;

public class ZumaPowerupStop : ZumaPowerup {

    void OnBallPopped() {
        ZumaLogic.Instance.OnStopPicked();
    }
}
