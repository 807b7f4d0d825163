// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNI, AndroidJNIHelper, jvalue).
// The device's Java side holds only Unity's own player activity, com.unity3d.player.UnityPlayer.currentActivity,
// with its private files folder (getFilesDir, a folder under Application.dataFolder) and its install
// (getApplicationInfo().sourceDir, Application.dataPath) and its package manager, which finds the apps
// installed beside the game (Application.installedPackages). Any other class is not on this device, so
// looking it up throws, as a missing class does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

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

        internal static AndroidJavaObject Activity()
        {
            var files = new AndroidJavaObject("java.io.File");
            var applicationInfo = new AndroidJavaObject("android.content.pm.ApplicationInfo");
            applicationInfo.fields["sourceDir"] = Application.dataPath;
            var activity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
            activity.methods["getFilesDir"] = args =>
            {
                var path = Path.Combine(Application.dataFolder, "files");
                Directory.CreateDirectory(path);
                var file = new AndroidJavaObject("java.io.File");
                file.methods["getAbsolutePath"] = a => path;
                return file;
            };
            activity.methods["getApplicationInfo"] = args => applicationInfo;
            var packageManager = new AndroidJavaObject("android.content.pm.PackageManager");
            packageManager.methods["getPackageInfo"] = args =>
            {
                if (!Application.installedPackages.Contains((string)args[0])) throw NotOnDevice("package " + args[0]);
                return new AndroidJavaObject("android.content.pm.PackageInfo");
            };
            activity.methods["getPackageManager"] = args => packageManager;
            return activity;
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

    /// <summary>A Java class: only Unity's player class is on this device.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
            if (className != "com.unity3d.player.UnityPlayer") throw AndroidBridge.NotOnDevice("class " + className);
            fields["currentActivity"] = AndroidBridge.Activity();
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
