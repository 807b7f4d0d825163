// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNI, AndroidJNIHelper, jvalue): this is not an Android device, so every call throws, as Unity's do off the device.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    /// <summary>The Java VM is not here: each entry point throws this, and the callers' catch (or
    /// the frame loop, for a coroutine without one) takes it.</summary>
    internal static class AndroidBridge
    {
        internal static Exception NotOnDevice(string what)
        {
            return new Exception("JNI: " + what + " needs the Java VM of an Android device; there is none here.");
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

    /// <summary>A Java object. None can be made here (no constructor succeeds), so the members below
    /// are never reached; they throw like the rest of the bridge.</summary>
    public class AndroidJavaObject : IDisposable
    {
        internal AndroidJavaObject() { }

        public void Call(string methodName, params object[] args) { throw AndroidBridge.NotOnDevice("AndroidJavaObject.Call(" + methodName + ")"); }

        public ReturnType Call<ReturnType>(string methodName, params object[] args) { throw AndroidBridge.NotOnDevice("AndroidJavaObject.Call(" + methodName + ")"); }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { throw AndroidBridge.NotOnDevice("AndroidJavaObject.CallStatic(" + methodName + ")"); }

        public FieldType Get<FieldType>(string fieldName) { throw AndroidBridge.NotOnDevice("AndroidJavaObject.Get(" + fieldName + ")"); }

        public FieldType GetStatic<FieldType>(string fieldName) { throw AndroidBridge.NotOnDevice("AndroidJavaObject.GetStatic(" + fieldName + ")"); }

        public IntPtr GetRawObject() { throw AndroidBridge.NotOnDevice("AndroidJavaObject.GetRawObject"); }

        public void Dispose() { }
    }

    /// <summary>A Java class: looking it up needs the Java VM, so the constructor throws.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw AndroidBridge.NotOnDevice("AndroidJavaClass(" + className + ")");
        }
    }

    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name) { throw AndroidBridge.NotOnDevice("AndroidJNI.FindClass(" + name + ")"); }

        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { throw AndroidBridge.NotOnDevice("AndroidJNI.CallObjectMethod"); }

        public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { throw AndroidBridge.NotOnDevice("AndroidJNI.CallStringMethod"); }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature) { throw AndroidBridge.NotOnDevice("AndroidJNIHelper.GetMethodID(" + methodName + ")"); }
    }
}
