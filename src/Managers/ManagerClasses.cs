/*
 * Defines the base classes for game managers and how they load and keep state through the binary
 * serializer. ManagerBase resolves the save folder once per process and runs coroutines on
 * UberManager's instance. Manager reads configuration bundled in Resources and checks a header
 * that names the manager type. It also keeps per-field cache files, which are written to a
 * temporary file and then swapped in with a backup. SerializableManager adds the player's own save
 * file, and when loading fails it falls back from the main file to its backup and then to bundled
 * defaults.
 */
using System;
using System.IO;
using System.Collections;

using Managers.Serialization;
using Managers.Serialization.Bin;
using System.Collections.Generic;

using UnityEngine;

namespace Managers
{
    /// <summary>
    /// Raised when the data's leading "manager" field is absent or names a type other than the
    /// manager reading it.
    /// </summary>
    public class InvalidManagerHeaderException : IOException
    {
        public InvalidManagerHeaderException()
        {
        }
    }

    public abstract class Manager : ManagerBase
    {
        protected Manager()
        {
        }

        /// <summary>
        /// Looks up ManagerSaveVersion on the runtime type, including inherited attributes, and
        /// yields 0 when no class in the chain declares one.
        /// </summary>
        protected int SaveVersion()
        {
            var attribute = (ManagerSaveVersion)Attribute.GetCustomAttribute(GetType(), typeof(ManagerSaveVersion), true);
            return attribute != null ? attribute.version : 0;
        }

        /// <summary>
        /// Writes the runtime type name in a "manager" field. Every writer in this file calls this
        /// before any data, so LoadManagerHeader can reject data meant for another manager.
        /// </summary>
        protected void WriteManagerHeader(Managers.Serialization.Serializer serializer)
        {
            serializer.WriteStartField("manager");
            serializer.Write(GetType().Name);
            serializer.WriteEndField();
        }

        /// <summary>
        /// Returns false both when the "manager" field is absent and when it holds another type
        /// name. The field is exited before the comparison, so the reader is positioned at the data
        /// that follows.
        /// </summary>
        protected bool LoadManagerHeader(Managers.Serialization.Deserializer deserializer)
        {
            if (deserializer.EnterField("manager"))
            {
                string name;
                deserializer.Read(out name);
                deserializer.ExitField();
                return name == GetType().Name;
            }
            return false;
        }

        /// <summary>
        /// Reads configuration from the Resources asset Managers/&lt;type name&gt;. The asset is
        /// unloaded in finally even when parsing throws, and a missing asset raises IOException.
        /// </summary>
        public void Load()
        {
            string name = GetType().Name;

            TextAsset data = Resources.Load<TextAsset>(string.Format("Managers/{0}", name));

            if (data != null)
            {
                try
                {
                    Load(data.bytes);
                }
                finally
                {
                    Resources.UnloadAsset(data);
                }
            }
            else
                throw new IOException();
        }

        /// <summary>
        /// Bundled configuration uses PrivateKey encryption with a key resolved from the type name.
        /// The header must be checked first because Deserialize expects to start after it, and
        /// Finish runs only when deserialization did not throw.
        /// </summary>
        public void Load(byte[] buffer)
        {
            using (var deserializer = new BinDeserializer(new UnityKeyResolver(GetType().Name), global::Managers.Serialization.Bin.BinHeader.EncryptionType.PrivateKey, new MemoryStream(buffer, false)))
            {
                if (!LoadManagerHeader(deserializer))
                    throw new InvalidManagerHeaderException();

                Deserialize(deserializer);

                deserializer.Finish();
            }
        }

        public virtual void Deserialize(Managers.Serialization.Deserializer deserializer)
        {
        }

        /// <summary>
        /// Re-reads the bundled configuration and then calls InitializeWeakFields, which the base
        /// leaves empty.
        /// </summary>
        public virtual void Reload()
        {
            Load();
            InitializeWeakFields();
        }

        public virtual void ClearWeakFields()
        {
        }

        public virtual void ClearWeakFieldsCache()
        {
        }

        public virtual void InitializeWeakFields()
        {
        }

        /// <summary>
        /// Only checks that the cache file exists; its contents are validated later by
        /// CreateWeakFieldDeserializer.
        /// </summary>
        public bool IsWeakFieldCached(string name)
        {
            return File.Exists(WeakFieldCacheFile(name));
        }

        /// <summary>
        /// Any failure to delete, such as a locked file, is swallowed, so callers cannot tell
        /// whether the file is gone.
        /// </summary>
        public void ClearWeakFieldCache(string name)
        {
            try
            {
                File.Delete(WeakFieldCacheFile(name));
            }
            catch { }
        }

        /// <summary>
        /// Subclasses drop their weak field data before the base notification runs.
        /// </summary>
        public override void OnLowMemory()
        {
            ClearWeakFields();

            base.OnLowMemory();
        }

        /// <summary>
        /// Opens &lt;cache file&gt;.tmp for writing with IVPassphrase encryption keyed by type and
        /// field name, then writes the header. The caller must write the field, finish and dispose
        /// the serializer, and then call FinishWeakFieldSerializer so the temporary file replaces
        /// the cache.
        /// </summary>
        protected Managers.Serialization.Serializer CreateWeakFieldSerializer(string fieldName)
        {
            var serializer = new BinSerializer(new UnityKeyResolver(GetType().Name, fieldName), global::Managers.Serialization.Bin.BinHeader.EncryptionType.IVPassphrase, File.Open(WeakFieldCacheFile(fieldName) + ".tmp", FileMode.Create, FileAccess.Write));
            WriteManagerHeader(serializer);
            return serializer;
        }

        /// <summary>
        /// Promotes the .tmp file written through CreateWeakFieldSerializer, and keeps the previous
        /// cache, if any, as .bak for RestoreWeakFieldBackup.
        /// </summary>
        protected void FinishWeakFieldSerializer(string fieldName)
        {
            string name = WeakFieldCacheFile(fieldName);
            string temp = name + ".tmp";
            string backup = name + ".bak";

            //swap files
            if (File.Exists(name))
            {
                //File.Replace can just overrides existing files
                //but if file doesnt exist at all it will throw exception
                //so we check if the file exists first
                File.Replace(temp, name, backup, true);
            }
            else
            {
                //first time save file doesnt exist
                File.Move(temp, name);
            }
        }

        /// <summary>
        /// Puts the .bak copy in place of the cache without keeping a new backup, so the .bak file
        /// is consumed. Returns false when no backup exists.
        /// </summary>
        protected bool RestoreWeakFieldBackup(string fieldName)
        {
            string name = WeakFieldCacheFile(fieldName);
            string backup = name + ".bak";

            if (File.Exists(backup))
            {
                File.Replace(backup, name, null, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens the cache file and checks its header; the returned deserializer owns the stream,
        /// so the caller must dispose it. On a missing file, a decoding error or a header from
        /// another type, the stream is closed, the cache file is deleted and null is returned.
        /// </summary>
        protected Managers.Serialization.Deserializer CreateWeakFieldDeserializer(string fieldName)
        {
            Stream binaryData = null;
            try
            {
                binaryData = File.Open(WeakFieldCacheFile(fieldName), FileMode.Open, FileAccess.Read);

                var deserializer = new BinDeserializer(new UnityKeyResolver(GetType().Name, fieldName), global::Managers.Serialization.Bin.BinHeader.EncryptionType.IVPassphrase, binaryData);

                if (!LoadManagerHeader(deserializer))
                    throw new IOException();

                return deserializer;
            }
            catch (Exception)
            {
                if (binaryData != null)
                    binaryData.Close();

                ClearWeakFieldCache(fieldName);
            }
            return null;
        }

        /// <summary>
        /// Builds SaveFilePath/&lt;type name&gt;/&lt;field&gt;.bs; for example, type Shop and field
        /// items give SaveFilePath/Shop/items.bs.
        /// </summary>
        private string WeakFieldCacheFile(string name)
        {
            return Path.Combine(SaveFilePath, string.Format("{0}/{1}" + saveFileExtension, GetType().Name, name));
        }
    }

    public abstract class ManagerAttribute : Attribute
    {
        public bool deprecated;

        public abstract string BaseTypeInteface();

        public ManagerAttribute(string validateCollectionEntriesFunction = null, bool deprecated = false)
        {
            this.deprecated = deprecated;
        }
    }

    public class ManagerNormalHierarchyAttribute : Attribute
    {
        public ManagerNormalHierarchyAttribute()
        {
        }
    }

    /// <summary>
    /// Shared base of every manager; its static constructor fixes SaveFilePath for the whole
    /// process. Managers are not MonoBehaviours, so coroutines are delegated to UberManager.
    /// </summary>
    public abstract class ManagerBase
    {
        private static string saveFilePath;
        public static readonly string saveFileExtension = ".bs";

        /// <summary>
        /// Enumerator adapter that records whether the inner coroutine is still producing values,
        /// so code holding it can query or stop it.
        /// </summary>
        public class WrappedCoroutine : IEnumerator
        {
            IEnumerator couroutine;
            public WrappedCoroutine(IEnumerator couroutine)
            {
                this.couroutine = couroutine;
                Working = true;
            }

            public bool Working { get; private set; }

            public object Current
            {
                get { return couroutine.Current; }
            }

            public bool MoveNext()
            {
                // Working turns false once the inner enumerator reports its end.
                Working = couroutine.MoveNext();
                return Working;
            }

            public void Reset()
            {
                couroutine.Reset();
            }

            /// <summary>
            /// Stops the coroutine by this wrapper, which is the object StartManagerCoroutine
            /// started, and marks it as finished.
            /// </summary>
            public void Stop()
            {
                UberManager.Instance.StopCoroutine(this);
                Working = false;
            }
        }

        /// <summary>
        /// Handle returned by StartManagerCoroutine; it exposes Working and Stop but never drives
        /// the coroutine itself.
        /// </summary>
        public class ManagerCouroutine : IEnumerator
        {
            WrappedCoroutine wrapped;
            public ManagerCouroutine(WrappedCoroutine couroutine)
            {
                this.wrapped = couroutine;
            }

            public bool Working
            {
                get { return wrapped.Working; }
            }

            public object Current
            {
                get { return wrapped.Current; }
            }

            /// <summary>
            /// Never advances the wrapped coroutine and only reports whether it is still running.
            /// Another coroutine that iterates this handle therefore waits until the wrapped one
            /// ends or is stopped.
            /// </summary>
            public bool MoveNext()
            {
                return Working;
            }

            public void Reset()
            {
            }

            public void Stop()
            {
                wrapped.Stop();
            }
        }

        /// <summary>
        /// Runs once before any manager is first used: it resolves the save folder and creates it,
        /// and CreateDirectory does nothing when the folder already exists.
        /// </summary>
        static ManagerBase()
        {
            saveFilePath = GetSaveBasePath();
            Directory.CreateDirectory(saveFilePath);
        }

        public static string SaveFilePath
        {
            get { return ManagerBase.saveFilePath; }
        }

        public virtual void OnApplicationPause(bool pause) { }

        /// <summary>
        /// Calls from awake of Uber Manager. To be override by manager implementation.
        /// </summary>
        public virtual void OnAwake() { }
        /// <summary>
        /// Calls from start of Uber Manager. To be override by manager implementation.
        /// </summary>
        public virtual void OnStart() { }
        /// <summary>
        /// Calls when OnLowMemory message was called on Uber Manager
        /// </summary>
        public virtual void OnLowMemory() { }

        /// <summary>
        /// Runs on UberManager's instance, so that instance must exist when this is called.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator action)
        {
            return UberManager.Instance.StartCoroutine(action);
        }

        /// <summary>
        /// The wrapper is started instead of the raw enumerator, so Working tracks progress and
        /// Stop can find the running coroutine.
        /// </summary>
        public ManagerCouroutine StartManagerCoroutine(IEnumerator action)
        {
            WrappedCoroutine wrapped = new WrappedCoroutine(action);
            this.StartCoroutine(wrapped);
            return new ManagerCouroutine(wrapped);
        }

        /// <summary>
        /// Asks the current Android activity, through JNI, for getFilesDir().getAbsolutePath(). Any
        /// failure is logged and yields null.
        /// </summary>
        public static string GetAndroidInternalPath()
        {
            try
            {
                IntPtr contextClass = AndroidJNI.FindClass("android/content/ContextWrapper");
                System.IntPtr getFilesDirMethod = AndroidJNIHelper.GetMethodID(contextClass, "getFilesDir", "()Ljava/io/File;");

                using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        IntPtr result = AndroidJNI.CallObjectMethod(obj_Activity.GetRawObject(), getFilesDirMethod, new jvalue[0]);
                        IntPtr fileClass = AndroidJNI.FindClass("java/io/File");
                        System.IntPtr getPathMethod = AndroidJNIHelper.GetMethodID(fileClass, "getAbsolutePath", "()Ljava/lang/String;");
                        return AndroidJNI.CallStringMethod(result, getPathMethod, new jvalue[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                //This doesn't work in unity editor or standalone, enable debug build to read crash report.
                Debug.Log(ex.ToString());
            }

            return null;
        }

        /// <summary>
        /// Falls back to /data/data/&lt;bundle identifier&gt;/files when the JNI lookup gives null
        /// or an empty path.
        /// </summary>
        private static string GetSaveBasePath()
        {
            string path = GetAndroidInternalPath();
            if (string.IsNullOrEmpty(path))
            {
                path = string.Format("/data/data/{0}/files", Application.bundleIdentifier);
            }

            return path;
        }
    }

    public class ManagerUnityEditorObject : ScriptableObject
    {
        public ManagerUnityEditorObject()
        {
        }
    }

    /// <summary>
    /// Manager that also keeps the player's own data in SaveFilePath/&lt;type name&gt;.bs, separate
    /// from the bundled configuration read by Load.
    /// </summary>
    public abstract class SerializableManager : Manager
    {
        protected SerializableManager()
        {
        }

        public virtual void SerializeData(Managers.Serialization.Serializer serializer)
        {
        }

        public virtual void DeserializeData(Managers.Serialization.Deserializer deserializer)
        {
        }

        /// <summary>
        /// Save users progress to file. Path to file to save and save are predefined.
        /// </summary>
        public void SaveData()
        {
            string name = GetSaveFileName();
            string temp = name + ".temp";
            string backup = name + ".bak";

            try
            {
                // The serializer is disposed before the swap, so the temporary file is closed when
                // it is moved. If writing throws, the swap is skipped and the previous save stays
                // as it was.
                using (var serializer = new BinSerializer(new UnityKeyResolver(GetType().Name), global::Managers.Serialization.Bin.BinHeader.EncryptionType.IVPassphrase, File.Open(temp, FileMode.Create, FileAccess.Write)))
                {
                    WriteManagerHeader(serializer);

                    SerializeData(serializer);

                    serializer.Finish();
                }

                //swap files
                if (File.Exists(name))
                {
                    //File.Replace can just overrides existing files
                    //but if file doesnt exist at all it will throw exception
                    //so we check if the file exists first
                    File.Replace(temp, name, backup, true);
                }
                else
                {
                    //first time save file doesnt exist
                    File.Move(temp, name);
                }
            }
            catch (Exception)
            {
                // Failures are logged and not rethrown. A partly written .temp file may remain,
                // and the next save recreates it with FileMode.Create.
                Debug.LogErrorFormat("Saving file failed! {0}", GetType().Name);
            }
        }

        /// <summary>
        /// Load users progress from predefined file.
        /// </summary>
        public void LoadData()
        {
            // Tries the main file, then its .bak, then the bundled defaults. When neither file
            // exists, nothing is read and fields keep their current values.
            string name = GetSaveFileName();
            string backup = name + ".bak";

            if (File.Exists(name))
            {
                try
                {
                    InnerLoad(name, global::Managers.Serialization.Bin.BinHeader.EncryptionType.IVPassphrase);
                }
                catch
                {
                    Debug.LogErrorFormat("Manager save data is corrupted :( ({0})", GetType().Name);

                    if (File.Exists(backup))
                    {
                        //We have backup! Thank god!
                        try
                        {
                            // On success the backup replaces the corrupted main file without a new
                            // backup being kept, so the .bak file disappears.
                            InnerLoad(backup, global::Managers.Serialization.Bin.BinHeader.EncryptionType.IVPassphrase);

                            //backup restored
                            File.Replace(backup, name, null, true);
                            Debug.Log("Restored backup");
                        }
                        catch
                        {
                            Debug.LogError("Backup is corrupted too :'(");

                            //Bad luck :(
                            File.Delete(backup);
                            File.Delete(name);
                            // RestoreDefaultData raises IOException when the defaults asset is
                            // missing, and because it runs inside a catch block, that exception
                            // leaves LoadData.
                            RestoreDefaultData();
                        }
                    }
                    else
                    {
                        Debug.Log("There is no backup... :'(");

                        //Bad luck :(
                        File.Delete(name);
                        RestoreDefaultData();
                    }
                }
            }
            else if (File.Exists(backup))
            {
                //Not much we can do here... but lets check if backup is OK
                try
                {
                    InnerLoad(backup, global::Managers.Serialization.Bin.BinHeader.EncryptionType.IVPassphrase);
                    // Copies rather than moves, so the verified backup stays next to the restored
                    // main file.
                    File.Copy(backup, name);
                }
                catch
                {
                    Debug.LogError("Backup is corrupted :'(");
                    //Backup corrupted...
                    File.Delete(backup);
                    RestoreDefaultData();
                }
            }
        }

        /// <summary>
        /// Loads Managers/&lt;type name&gt;Default from Resources with PrivateKey encryption, the
        /// same scheme as bundled configuration, and throws IOException when the asset is missing.
        /// </summary>
        private void RestoreDefaultData()
        {
            TextAsset data = Resources.Load<TextAsset>(string.Format("Managers/{0}Default", GetType().Name));

            if (data == null)
                throw new IOException();

            try
            {
                using (var stream = new MemoryStream(data.bytes))
                {
                    InnerLoad(stream, global::Managers.Serialization.Bin.BinHeader.EncryptionType.PrivateKey);
                }
            }
            finally
            {
                Resources.UnloadAsset(data);
            }
        }

        /// <summary>
        /// Defaults are applied first and LoadData then overwrites them with what the save file
        /// holds, so any value the save does not set remains as loaded from the defaults.
        /// </summary>
        public override void Reload()
        {
            base.Reload();

            RestoreDefaultData();
            LoadData();
        }

        private void InnerLoad(string saveFile, global::Managers.Serialization.Bin.BinHeader.EncryptionType expectedType)
        {
            using (Stream fs = File.OpenRead(saveFile))
            {
                InnerLoad(fs, expectedType);
            }
        }

        /// <summary>
        /// The expected encryption depends on the source: IVPassphrase for files on disk and
        /// PrivateKey for bundled defaults. A header mismatch throws InvalidManagerHeaderException,
        /// which LoadData handles like any other corruption.
        /// </summary>
        private void InnerLoad(Stream stream, global::Managers.Serialization.Bin.BinHeader.EncryptionType expectedType)
        {
            using (var deserializer = new BinDeserializer(new UnityKeyResolver(GetType().Name), expectedType, stream))
            {
                if (!LoadManagerHeader(deserializer))
                    throw new InvalidManagerHeaderException();

                DeserializeData(deserializer);

                deserializer.Finish();
            }
        }

        /// <summary>
        /// For a type named Shop this gives SaveFilePath/Shop.bs.
        /// </summary>
        private string GetSaveFileName()
        {
            string filename = string.Format("{0}" + saveFileExtension, GetType().Name);
            filename = Path.Combine(SaveFilePath, filename);

            return filename;
        }
    }
}
