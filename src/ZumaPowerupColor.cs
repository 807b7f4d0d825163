/*
 * When OnBallPopped is called, reports a colour-wipe pickup to ZumaLogic.
 */
using UnityEngine;

public class ZumaPowerupColor : ZumaPowerup 
{
    void OnBallPopped() {
        ZumaLogic.Instance.OnColorwipePicked();
    }
}
