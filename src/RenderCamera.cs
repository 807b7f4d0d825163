using System.Collections;
using UnityEngine;

/// <summary>
/// Renders its camera's view once into a screen-sized texture, for the loading screen to hand over
/// as the next scene's transition picture. The render waits for the end of the frame, so the
/// result appears a frame after RenderToTexture; until then isRendering is true.
/// </summary>
[RequireComponent(typeof(Camera))]
[DisallowMultipleComponent]
public class RenderCamera : MonoBehaviour
{
    public Texture2D resultTexture { get; private set; }

    public bool isRendering { get; private set; }

    public void RenderToTexture()
    {
        // A render already under way is not started twice.
        if (isRendering)
        {
            return;
        }

        isRendering = true;
        StartCoroutine(Render());
    }

    private IEnumerator Render()
    {
        // At the end of the frame the scene is complete, as the player sees it.
        yield return new WaitForEndOfFrame();

        var camera = GetComponent<Camera>();
        int width = Screen.width;
        int height = Screen.height;

        var tempRT = RenderTexture.GetTemporary(width, height);
        // The camera draws into the texture only for this render and goes back to the screen.
        var oldTarget = camera.targetTexture;
        camera.targetTexture = tempRT;
        camera.Render();
        camera.targetTexture = oldTarget;

        var texture = new Texture2D(width, height, TextureFormat.RGB24, false);
        var oldRT = RenderTexture.active;
        // ReadPixels reads from the active render texture; the previous one is restored
        // afterwards.
        RenderTexture.active = tempRT;
        texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        texture.Apply();
        RenderTexture.active = oldRT;

        RenderTexture.ReleaseTemporary(tempRT);

        resultTexture = texture;
        isRendering = false;
    }
}
