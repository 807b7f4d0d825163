/*
 * Shows a game's icon image on a sprite renderer. LoadImage first positions the object from a
 * shared text table of per-game offsets. Unless the same names are already loaded, it then fills
 * reused textures from a colour image and a mask image stored as text resources, with the mask
 * going into the material's alpha texture. UnloadTextures frees both textures so the next load
 * rebuilds them.
 */
using System.Globalization;
using System.IO;

using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class ShareGameIcon : MonoBehaviour 
{
    public string islandName;
    public string gameName;
    public float pixelsPerUnit;

    public Vector3 positionOffset;

    private string oldIslandName, oldGameName;
    private Texture2D colorTexture, alphaTexture;

    public void UpdateImage(string islandName, string gameName)
    {
        this.islandName = islandName;
        this.gameName = gameName;

        if (gameObject.activeInHierarchy)
        {
            LoadImage();
        }
    }

    public void LoadImage()
    {
        var positionAsset = Resources.Load<TextAsset>("Share/positions");
        if (positionAsset != null)
        {
            using (var stream = new MemoryStream(positionAsset.bytes, false))
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Each line holds a name, then x and y, split on single spaces and parsed with
                    // the invariant culture; the first line naming the game sets the position,
                    // e.g. x 1.5 and y -2 give (1.5, -2, 0) plus positionOffset.
                    var values = line.Split(' ');
                    if (values[0] == gameName)
                    {
                        transform.localPosition = new Vector3(float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture), 0.0f) + positionOffset;
                        break;
                    }
                }
            }

            Resources.UnloadAsset(positionAsset);
        }

        // Positioning runs even when names are missing or unchanged; only the texture work is
        // skipped.
        if (string.IsNullOrEmpty(islandName) || string.IsNullOrEmpty(gameName))
        {
            return;
        }

        if (oldGameName == gameName && oldIslandName == islandName && colorTexture != null && alphaTexture != null)
        {
            return;
        }

        oldGameName = gameName;
        oldIslandName = islandName;

        var spriteRenderer = GetComponent<SpriteRenderer>();
        // Resource paths are lowercased, so names match regardless of case.
        var baseName = string.Format("Share/{0}/{1}", islandName.ToLower(), gameName.ToLower());

        var textAsset = Resources.Load<TextAsset>(baseName);
        if (textAsset != null)
        {
            if (colorTexture == null)
            {
                // A 1x1 placeholder is enough, since LoadImage resizes the texture to fit the
                // image.
                colorTexture = new Texture2D(1, 1);
            }

            // Passing true drops the CPU-side copy after upload.
            var exists = colorTexture.LoadImage(textAsset.bytes, true);
            if (exists)
            {
                spriteRenderer.sprite = Sprite.Create(colorTexture, new Rect(0, 0, colorTexture.width, colorTexture.height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
            }

            Resources.UnloadAsset(textAsset);
        }

        var worldAsset = Resources.Load<TextAsset>(baseName + "_mask");
        if (worldAsset != null)
        {
            if (alphaTexture == null)
            {
                alphaTexture = new Texture2D(1, 1);
            }

            var exists = alphaTexture.LoadImage(worldAsset.bytes);
            if (exists)
            {
                // Accessing material gives this renderer its own material copy, so the mask leaves
                // other renderers unchanged.
                spriteRenderer.material.SetTexture("_AlphaTex", alphaTexture);
            }

            Resources.UnloadAsset(worldAsset);
        }
    }

    public void UnloadTextures()
    {
        var spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = null;
        spriteRenderer.material.SetTexture("_AlphaTex", null);
        Destroy(colorTexture);
        Destroy(alphaTexture);
        // Nulling the fields makes the cache check in LoadImage fail, which forces a reload.
        colorTexture = alphaTexture = null;
    }
}
