using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Outline effect through improved <see cref="ModifiedShadow"/> component.
/// Adds 8-direction outline based on a 1-pixel offset.
/// </summary>
public class Outline8 : ModifiedShadow
{
    public override void ModifyVertices(List<UIVertex> verts)
    {
        if (!IsActive())
            return;

        int originalCount = verts.Count;
        // 8 shadow copies plus the original give 9 times the vertex count.
        verts.Capacity = verts.Count * 9;

        int start = 0;

        for (int x = -1; x <= 1; x++)
            for (int y = -1; y <= 1; y++)
            {
                if (x == 0 && y == 0)
                    continue;

                // Each pass shadows the block just moved to the end; the real glyphs end up last
                // and so draw on top.
                int end = start + originalCount;
                ApplyShadow(verts, effectColor, start, end, effectDistance.x * x, effectDistance.y * y);
                start = end;
            }
    }
}
