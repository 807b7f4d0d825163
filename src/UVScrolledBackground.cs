using UnityEngine;

/// <summary>
/// A background quad whose texture scrolls: Move shifts the picture by a distance in world units,
/// made a texture offset over the size of the quad (a unit quad scaled by the transform), so the
/// picture moves with the world and repeats.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class UVScrolledBackground : MonoBehaviour
{
    private Material material;

    private void Awake()
    {
        material = GetComponent<Renderer>().material;
    }

    public void Move(Vector2 delta)
    {
        Vector3 size = transform.lossyScale;
        Vector2 offset = material.mainTextureOffset;
        offset.x = (offset.x - delta.x / size.x) % 1f;
        offset.y = (offset.y - delta.y / size.y) % 1f;
        material.mainTextureOffset = offset;
    }
}
