/*
 * Renders a score card from this camera's children to an image file and shares it. UpdateState
 * fills in the game icon, rank sprite, name and score. TakeScreenshot activates the children,
 * waits frames so they update, fits the orthographic size to the target and renders into a
 * temporary texture. It then encodes and writes the image and hides the children again. ShareScore
 * runs both steps, hands the file to the social manager and deletes it once the share callback has
 * fired.
 */
using System;
using System.IO;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using UnityQuery;

[RequireComponent(typeof(Camera))]
public class ShareCamera : MonoBehaviour 
{
    public enum ImageFormat
    {
        JPG,
        PNG
    }

    public int screenshotWidth;
    public int screenshotHeight;

    public ShareGameIcon icon;
    public SpriteRenderer rankIcon;
    public TextMesh score;

    public TranslateTextMesh gameName;

    public Renderer targetObject;
    public Button.ButtonClickedEvent onTakeScreenshot;
    public Sprite[] ranks;

    public void UpdateState(IslandsManager.GameData gameData, int score)
    {
        icon.UpdateImage(gameData.island.name, gameData.name);
        // The rank index is the floor of the progress, clamped to the sprite array: 2.7 picks
        // index 2, and 5.1 with three sprites also picks index 2.
        rankIcon.sprite = ranks[Mathf.Clamp(Mathf.FloorToInt(gameData.RankProgess), 0, ranks.Length - 1)];
        if (gameName != null)
            gameName.entry = gameData.name;
        if (this.score != null)
            this.score.text = score.ToString();
    }

    public IEnumerator TakeScreenshot(string targetFilename, ImageFormat format = ImageFormat.JPG, int quality = 90)
    {
        var camera = GetComponent<Camera>();
        var tempRT = RenderTexture.GetTemporary(screenshotWidth, screenshotHeight);

        camera.targetTexture = tempRT;
        camera.enabled = true;

        foreach (var child in gameObject.GetChildren())
        {
            child.SetActive(true);
        }
        // One frame lets the newly active children update before the bounds are read.
        yield return null;

        // recalibrate camera
        var targetBounds = targetObject.bounds;
        // Orthographic size is half the visible height, so using the target's y extent makes it
        // fill the image vertically.
        camera.orthographicSize = targetBounds.extents.y;

        if (gameName != null)
            gameName.TranslationChanged();

        onTakeScreenshot.Invoke();

        // A second frame lets listeners of onTakeScreenshot apply their changes before rendering.
        yield return null;

        camera.Render();

        camera.targetTexture = null;
        camera.enabled = false;

        var texture = new Texture2D(screenshotWidth, screenshotHeight);

        var oldRT = RenderTexture.active;
        // ReadPixels reads from the active render texture, so it is switched for the read and
        // restored afterwards.
        RenderTexture.active = tempRT;
        texture.ReadPixels(new Rect(0, 0, screenshotWidth, screenshotHeight), 0, 0);
        RenderTexture.active = oldRT;

        // The temporary texture goes back to Unity's pool here; the read-back texture is destroyed
        // after encoding.
        RenderTexture.ReleaseTemporary(tempRT);

        byte[] imageBytes = null;
        switch (format)
        {
            case ImageFormat.JPG:
                imageBytes = texture.EncodeToJPG(quality);
                break;
            case ImageFormat.PNG:
                imageBytes = texture.EncodeToPNG();
                break;
        }

        File.WriteAllBytes(targetFilename, imageBytes);

        Destroy(texture);

        foreach (var child in gameObject.GetChildren())
        {
            child.SetActive(false);
        }
    }

    public void ShareScore(IslandsManager.GameData gamedata, int score)
    {
        UpdateState(gamedata, score);
        StartCoroutine(ShareScoreCouroutine(gamedata, score));
    }

    private IEnumerator ShareScoreCouroutine(IslandsManager.GameData gamedata, int score)
    {
        // Generate image
        var imagePath = Path.Combine(Application.temporaryCachePath, "Share");
        if (!Directory.Exists(imagePath))
        {
            Directory.CreateDirectory(imagePath);
        }
        var imageFilePath = Path.Combine(imagePath, string.Format("Share-{0:yyyy-MM-dd-hh-mm-ss.ffff}.png", DateTime.UtcNow));
        var makeScreenshot = TakeScreenshot(imageFilePath, ImageFormat.PNG, 90);
        // Stepping the nested enumerator yields one frame per inner step, so its frame waits still
        // happen.
        while (makeScreenshot.MoveNext())
        {
            yield return null;
        }

        // Share score
        var working = true;
        string metadata = string.Empty;
        SocialManager.Instance.SharePicture(ShareType.GameHighScore, imageFilePath, metadata, gamedata.TranslatedName,
            result =>
            {
                if (result.IsSuccess)
                {
                    var analytics = GoogleAnalyticsV4.instance;
                    if (analytics != null)
                    {
                        var eventBuilder = new EventHitBuilder().SetEventCategory("Facebook")
                                .SetEventAction("Share")
                                .SetEventLabel(string.Format("{0}.{1}", gamedata.island.name, gamedata.name))
                                .SetEventValue(score)
                                .SetCustomDimension(1, Mathf.FloorToInt(gamedata.RankProgess).ToString());

                        analytics.LogEvent(eventBuilder);
                    }
                }
                else
                {
                    Debug.LogErrorFormat("Error sharing: {0}", result.error);
                }
                working = false;
            });

        // Waits for the callback in either outcome, so the file is deleted only after the share is
        // done with it.
        while (working)
        {
            yield return null;
        }

        // Cleanup
        File.Delete(imageFilePath);
    }
}
