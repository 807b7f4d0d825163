using UnityEngine;
using Managers;
using Satsuma;


/// <summary>
/// Class for easily lowering resolution on multiple scenes. Just add to scenes and call LowerResolution.
/// </summary>
/// <example> 
/// backButton.onClick += debugController.LowerResolution;
/// </example>
public class DebugQualityControl : MonoBehaviour {

	public void LowerResolution() {
		// Each call shrinks both dimensions to 75%, e.g. 1920x1080 becomes 1440x810. Calls
		// compound.
		Screen.SetResolution((int)(Screen.width * 0.75f), (int)(Screen.height * 0.75f), true);
	}
}
