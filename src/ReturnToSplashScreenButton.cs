using UnityEngine;
/// <summary>
/// Script used for the back button in the drop party splashscreen.
/// </summary>
public class ReturnToSplashScreenButton : MonoBehaviour
{
    public void ReturnToSplashScreen()
    {
        // Calls the shared scene manager instance.
        Managers.SimpleManager<SceneManager>.Instance.ReturnToSplashScreen();
    }
}
