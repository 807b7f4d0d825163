// Stand-in for Unity's UnityEngine.Renderer: holds its state (enabled, sorting, material) and
// reports world bounds and visibility to the cameras; it draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material sharedMaterial;
        // The copy that Instantiate makes shares the material until it asks for its own, as in Unity.
        [NonSerialized] bool ownsMaterial;
        // Whether the cameras saw it at the last frame's end: the frame loop tells its scripts when that changes.
        [NonSerialized] internal bool wasVisible;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        /// <summary>The renderer's own material: a copy of the shared one, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownsMaterial)
                {
                    sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material { name = DefaultMaterialName };
                    sharedMaterial.name += " (Instance)";
                    ownsMaterial = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownsMaterial = true; }
        }

        public Material[] materials
        {
            get { return new[] { material }; }
            set { material = value != null && value.Length > 0 ? value[0] : null; }
        }

        internal virtual string DefaultMaterialName { get { return "Default-Material"; } }

        /// <summary>The box in world space that the renderer covers.</summary>
        public Bounds bounds { get { return WorldBounds(); } }

        /// <summary>True while the renderer is on, its object active, and some enabled camera sees its bounds.</summary>
        public bool isVisible { get { return SeenBy(Camera.Enabled()); } }

        /// <summary>isVisible for the given cameras (the frame loop finds them once a frame).</summary>
        internal bool SeenBy(IEnumerable<Camera> cameras)
        {
            if (!enabled || destroyed || owner == null || !owner.activeInHierarchy) return false;
            var b = bounds;
            foreach (var camera in cameras)
                if (GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(camera), b)) return true;
            return false;
        }

        /// <summary>The box that the renderer covers in its object's own space: a point at the origin
        /// where the stand-in knows no mesh.</summary>
        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }

        internal virtual Bounds WorldBounds()
        {
            var local = LocalBounds();
            var t = transform;
            Vector3 c = local.center, e = local.extents;
            var world = new Bounds(t.TransformPoint(c - e), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                var corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
                world.Encapsulate(t.TransformPoint(c + corner));
            }
            return world;
        }
    }
}
