// Stand-in for Unity's UnityEngine.WWWForm: keeps the fields and files added to it, which the stand-ins
// that take a form (the Facebook SDK's photo post) read.
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        internal readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        public void AddField(string fieldName, string value) { fields[fieldName] = value; }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) { files[fieldName] = contents; }
    }
}
