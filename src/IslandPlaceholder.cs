using UnityEngine;

/// <summary>
/// Marks the root of an island's own map section. The section's scene holds it under a GameObject
/// named as the section (and as its MapPlaceholder), which MapPlaceholder finds after an additive
/// load to move the island into the map, and whose name GameButton uses as the island's name.
/// </summary>
[DisallowMultipleComponent]
public class IslandPlaceholder : MonoBehaviour
{
}
