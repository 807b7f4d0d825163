// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNI, AndroidJNIHelper, jvalue).
// The device's Java side holds Unity's player class, com.unity3d.player.UnityPlayer, whose currentActivity is
// the game's own activity (also its class's sInstance, with the player, sUnityPlayer, whose nativeFile mounts a
// file: recorded in AndroidDevice.mounted), and android.os.Environment (the external storage's state and folder,
// AndroidDevice's). The activity answers with this install's facts: its private files folder (getFilesDir, under
// Application.dataFolder), its install (getApplicationInfo().sourceDir, Application.dataPath, which holds the
// install's assets/), its package (getPackageName, Application.bundleIdentifier) and its package manager, which
// gives the install's one signing certificate, this machine's own (made here, as the build tools make a debug
// certificate on each machine), and no installer (no store installed it), and finds the apps installed beside
// the game (Application.installedPackages). Any other class is not on this
// device, so looking it up throws, as a missing class does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace UnityEngine
{
    internal static class AndroidBridge
    {
        static readonly Dictionary<IntPtr, object> handles = new Dictionary<IntPtr, object>();
        static int nextHandle = 1;

        internal static Exception NotOnDevice(string what)
        {
            return new Exception("JNI: " + what + " is not on this device.");
        }

        internal static IntPtr Handle(object value)
        {
            foreach (var pair in handles) if (ReferenceEquals(pair.Value, value)) return pair.Key;
            var handle = new IntPtr(nextHandle++);
            handles[handle] = value;
            return handle;
        }

        internal static T Resolve<T>(IntPtr handle) where T : class
        {
            object value;
            if (!handles.TryGetValue(handle, out value) || !(value is T)) throw NotOnDevice("handle " + handle);
            return (T)value;
        }

        const string GameActivity = "com.obvodor.gamespack.GameActivity";
        static AndroidJavaObject activity, player;
        static byte[] certificate;

        internal static AndroidJavaObject JavaFile(string path)
        {
            var file = new AndroidJavaObject("java.io.File");
            file.methods["getPath"] = file.methods["getAbsolutePath"] = args => path;
            return file;
        }

        /// <summary>The game's activity, the one the device runs.</summary>
        internal static AndroidJavaObject Activity()
        {
            if (activity != null) return activity;
            var applicationInfo = new AndroidJavaObject("android.content.pm.ApplicationInfo");
            applicationInfo.fields["sourceDir"] = Application.dataPath;
            var packageManager = new AndroidJavaObject("android.content.pm.PackageManager");
            // Flag 64 (GET_SIGNATURES) fills the signatures.
            packageManager.methods["getPackageInfo"] = args =>
            {
                if ((string)args[0] != Application.bundleIdentifier && !Application.installedPackages.Contains((string)args[0]))
                    throw NotOnDevice("package " + args[0]);
                var info = new AndroidJavaObject("android.content.pm.PackageInfo");
                var signature = new AndroidJavaObject("android.content.pm.Signature");
                signature.methods["toByteArray"] = a => Certificate();
                info.fields["signatures"] = ((int)args[1] & 64) != 0 ? new[] { signature } : null;
                return info;
            };
            packageManager.methods["getInstallerPackageName"] = args => null;
            activity = new AndroidJavaObject(GameActivity);
            activity.methods["getFilesDir"] = args =>
            {
                var path = Path.Combine(Application.dataFolder, "files");
                Directory.CreateDirectory(path);
                return JavaFile(path);
            };
            activity.methods["getApplicationInfo"] = args => applicationInfo;
            activity.methods["getPackageName"] = args => Application.bundleIdentifier;
            activity.methods["getPackageManager"] = args => packageManager;
            return activity;
        }

        /// <summary>Unity's player in the activity: it mounts the files the game hands it.</summary>
        internal static AndroidJavaObject Player()
        {
            if (player != null) return player;
            player = new AndroidJavaObject("com.unity3d.player.UnityPlayer");
            player.methods["nativeFile"] = args => { AndroidDevice.mounted.Add((string)args[0]); return null; };
            return player;
        }

        /// <summary>This machine's own signing certificate (DER), made on first use.</summary>
        static byte[] Certificate()
        {
            if (certificate == null)
                using (var key = ECDsa.Create(ECCurve.NamedCurves.nistP256))
                    certificate = new CertificateRequest("CN=Android Debug, O=Android, C=US", key, HashAlgorithmName.SHA256)
                        .CreateSelfSigned(DateTimeOffset.UtcNow, DateTimeOffset.UtcNow.AddYears(30)).RawData;
            return certificate;
        }

        internal static void Load(AndroidJavaObject javaClass)
        {
            switch (javaClass.javaClass)
            {
                case "com.unity3d.player.UnityPlayer":
                    javaClass.fields["currentActivity"] = Activity();
                    break;
                case GameActivity:
                    javaClass.fields["sInstance"] = Activity();
                    javaClass.fields["sUnityPlayer"] = Player();
                    break;
                case "android.os.Environment":
                    javaClass.methods["getExternalStorageState"] = args => AndroidDevice.externalStorageState;
                    javaClass.methods["getExternalStorageDirectory"] = args => JavaFile(AndroidDevice.ExternalStorageDirectory);
                    break;
                default:
                    throw NotOnDevice("class " + javaClass.javaClass);
            }
        }
    }

    /// <summary>Not Unity's: the device's facts that its Java side answers with, and what it records.</summary>
    public static class AndroidDevice
    {
        /// <summary>The external storage's state, as android.os.Environment tells it: "mounted" when it can be used.</summary>
        public static string externalStorageState = "mounted";

        /// <summary>The files that Unity's player mounted (nativeFile), in order, since the player started.</summary>
        public static readonly List<string> mounted = new List<string>();

        /// <summary>The external storage's folder (under Application.dataFolder). A new device's holds
        /// the install's expansion files in ExpansionFolder, where they were put with the install.</summary>
        public static string ExternalStorageDirectory
        {
            get
            {
                var path = Path.Combine(Application.dataFolder, "sdcard");
                var expansion = Path.Combine(path, "Android", "obb", Application.bundleIdentifier);
                if (!Directory.Exists(expansion)) PlaceExpansionFiles(expansion);
                return path;
            }
        }

        /// <summary>The folder of the install's expansion files on the external storage.</summary>
        public static string ExpansionFolder
        {
            get { return Path.Combine(ExternalStorageDirectory, "Android", "obb", Application.bundleIdentifier); }
        }

        /// <summary>Copies the install's expansion files (beside the install, in obb/) into the folder.</summary>
        internal static void PlaceExpansionFiles(string folder)
        {
            Directory.CreateDirectory(folder);
            foreach (var file in Directory.GetFiles(Path.Combine(Application.dataPath, "obb")))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
        }

        /// <summary>A new start of the player: nothing is mounted.</summary>
        internal static void Reset()
        {
            mounted.Clear();
        }
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct jvalue
    {
        [FieldOffset(0)] public bool z;
        [FieldOffset(0)] public sbyte b;
        [FieldOffset(0)] public char c;
        [FieldOffset(0)] public short s;
        [FieldOffset(0)] public int i;
        [FieldOffset(0)] public long j;
        [FieldOffset(0)] public float f;
        [FieldOffset(0)] public double d;
        [FieldOffset(0)] public IntPtr l;
    }

    /// <summary>A Java object of the device: the fields and methods it has.</summary>
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string javaClass;
        internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();
        internal readonly Dictionary<string, Func<object[], object>> methods = new Dictionary<string, Func<object[], object>>();

        internal AndroidJavaObject(string javaClass) { this.javaClass = javaClass; }

        object Invoke(string methodName, object[] args)
        {
            Func<object[], object> method;
            if (!methods.TryGetValue(methodName, out method)) throw AndroidBridge.NotOnDevice(javaClass + "." + methodName);
            return method(args);
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args); }

        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return (ReturnType)Invoke(methodName, args); }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return (ReturnType)Invoke(methodName, args); }

        public FieldType Get<FieldType>(string fieldName)
        {
            object value;
            if (!fields.TryGetValue(fieldName, out value)) throw AndroidBridge.NotOnDevice(javaClass + "." + fieldName);
            return (FieldType)value;
        }

        public FieldType GetStatic<FieldType>(string fieldName) { return Get<FieldType>(fieldName); }

        public IntPtr GetRawObject() { return AndroidBridge.Handle(this); }

        public void Dispose() { }
    }

    /// <summary>A Java class: Unity's player class, the game's activity class and android.os.Environment are on this device.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
            AndroidBridge.Load(this);
        }
    }

    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name)
        {
            if (name != "android/content/ContextWrapper" && name != "java/io/File") throw AndroidBridge.NotOnDevice("class " + name);
            return AndroidBridge.Handle(name);
        }

        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            return AndroidBridge.Handle(AndroidBridge.Resolve<AndroidJavaObject>(obj).Call<AndroidJavaObject>(AndroidBridge.Resolve<string>(methodID)));
        }

        public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            return AndroidBridge.Resolve<AndroidJavaObject>(obj).Call<string>(AndroidBridge.Resolve<string>(methodID));
        }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
        {
            AndroidBridge.Resolve<string>(javaClass);
            return AndroidBridge.Handle(methodName);
        }
    }
}
