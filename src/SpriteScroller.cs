using UnityEngine;

/// <summary>
/// Scrolls the texture of the object's sprite renderer: the texture offset moves by Speed (texture
/// units per second) each frame, or by Move, and wraps around, so a repeating strip (a slot reel, a
/// background) seems to move endlessly.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteScroller : MonoBehaviour
{
    public Vector2 Speed;

    void Update()
    {
        if (Speed != Vector2.zero)
            Move(Speed * Time.deltaTime);
    }

    public void Move(Vector2 delta)
    {
        Material material = GetComponent<SpriteRenderer>().material;
        Vector2 offset = material.mainTextureOffset + delta;
        material.mainTextureOffset = new Vector2(offset.x - (float)System.Math.Floor(offset.x), offset.y - (float)System.Math.Floor(offset.y));
    }

    /// <summary>
    /// Keeps the scroller where it is on screen when the camera is moved to position: the scroller
    /// moves by the camera's shift, so the strip does not jump.
    /// </summary>
    public void ResetCamera(Vector3 position)
    {
        transform.position += position - Camera.main.transform.position;
    }

    /// <summary>
    /// Gives the size of one texture tile of the renderer in world units.
    /// </summary>
    public static void SetupSpriteRender(SpriteRenderer renderer, ref Vector2 tileInWorldSpace)
    {
        Sprite sprite = renderer.sprite;
        if (sprite == null)
            return;
        Vector3 scale = renderer.transform.lossyScale;
        tileInWorldSpace = new Vector2(sprite.bounds.size.x * scale.x, sprite.bounds.size.y * scale.y);
    }
}
