// Stand-in for Unity's UnityEngine.LayerMask: a bit a layer, with the names kept by Layers.
namespace UnityEngine
{
    public struct LayerMask
    {
        int mask;

        public int value { get { return mask; } set { mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { mask = intVal }; }

        /// <summary>The layer's number, or -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName) { return Layers.IndexOf(layerName); }

        /// <summary>The mask of the named layers; unknown names add nothing.</summary>
        public static int GetMask(params string[] layerNames)
        {
            int result = 0;
            if (layerNames == null) return 0;
            foreach (var name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0) result |= 1 << layer;
            }
            return result;
        }
    }
}
