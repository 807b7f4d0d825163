// Not Unity's: the table of layer names that Unity keeps in the project's settings (Tags and Layers), read by LayerMask.
namespace UnityEngine
{
    public static class Layers
    {
        static readonly string[] builtIn = new string[32];
        static readonly string[] names = new string[32];

        static Layers()
        {
            // Unity's own layers, then the game's: the names its scripts look up, on user layers
            // 8 and up. Layer 11 is left unnamed: scripts test it by number and never by name.
            builtIn[0] = "Default"; builtIn[1] = "TransparentFX"; builtIn[2] = "Ignore Raycast"; builtIn[4] = "Water"; builtIn[5] = "UI";
            builtIn[8] = "Player"; builtIn[9] = "Enemies"; builtIn[10] = "Level";
            builtIn[12] = "Interactive"; builtIn[13] = "InputOnly";
            builtIn[14] = "TpuzzleElement"; builtIn[15] = "TpuzzleCircle"; builtIn[16] = "TpuzzleMirror";
            Reset();
        }

        /// <summary>Names a layer (0..31) as a scene's project settings would; null or "" clears the name.</summary>
        public static void Set(int layer, string name)
        {
            if (layer < 0 || layer >= 32) throw new System.ArgumentOutOfRangeException(nameof(layer));
            names[layer] = string.IsNullOrEmpty(name) ? null : name;
        }

        /// <summary>Puts back the table the stand-in starts with.</summary>
        public static void Reset() { System.Array.Copy(builtIn, names, 32); }

        internal static int IndexOf(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            for (int i = 0; i < 32; i++) if (names[i] == name) return i;
            return -1;
        }
    }
}
