using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An improved shadow effect that serves as a base for shadow and outline effects.
/// </summary>
public class ModifiedShadow : Shadow
{
    /// <summary>
    /// Cached Text whose alpha scales the shadow alpha when useGraphicAlpha is set.
    /// </summary>
    Text mText;

    public Text MText
    {
        get
        {
            if (mText == null)
            {
                mText = GetComponent<Text>();
            }
            return mText;
        }
    }

    private void Start()
    {
        base.Start();
        mText = GetComponent<Text>();
    }

    /// <summary>
    /// Modified application of effect. Allows to set color of a copy.
    /// </summary>
    /// <param name="verts">verts.</param>
    /// <param name="color">Modified color.</param>
    /// <param name="start">Starting vert index.</param>
    /// <param name="end">Ending vert index.</param>
    /// <param name="x">Horizontal offset.</param>
    /// <param name="y">Vertical offset.</param>
    protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
    {
        UIVertex vt;
        // Reserving room once avoids repeated list growth while copies are appended.
        int neededCpacity = verts.Count + end - start;
        if (verts.Capacity < neededCpacity)
            verts.Capacity = neededCpacity;

        for (int i = start; i < end; i++)
        {
            // The untouched vertex is appended at the end, and the one at i becomes the shifted,
            // recoloured shadow copy.
            vt = verts[i];
            verts.Add(vt);

            Vector3 v = vt.position;
            v.x += x;
            v.y += y;
            vt.position = v;
            var newColor = color;
            if (useGraphicAlpha)
                newColor.a = (byte) ((newColor.a * verts[i].color.a * (MText != null ? MText.color.a : 1f)) / 255);
            vt.color = newColor;
            verts[i] = vt;
        }
    }

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!this.IsActive())
            return;

        var verts = new List<UIVertex>();
        vh.GetUIVertexStream(verts);

        ModifyVertices(verts);

        // The mesh is replaced by the extended stream, so subclasses must keep it a valid triangle
        // list.
        vh.Clear();
        vh.AddUIVertexTriangleStream(verts);
    }


    public virtual void ModifyVertices(List<UIVertex> verts)
    {

    }
}
