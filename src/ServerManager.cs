using System;
using System.Collections.Generic;
using System.IO;
using Managers;
using Managers.Serialization;
using UnityEngine;

/// <summary>
/// Front of the game's server: at start it asks the server for the managers' remote
/// configurations (manager data in the bundled format, keyed by manager type name), keeps them in
/// a cache file, and TweakManagers loads them over the managers' bundled defaults. When the server
/// cannot be reached the cached configurations stay as they are (none on a first run).
/// </summary>
public class ServerManager : Manager
{
    /// <summary>
    /// The configurations received so far.
    /// </summary>
    public class RemoteConfigurations
    {
        /// <summary>
        /// Server time of the newest configuration received; the next request asks only for what
        /// changed after it. MinValue asks for everything.
        /// </summary>
        public DateTime lastEntry = DateTime.MinValue;

        /// <summary>
        /// UTC time of the last successful answer.
        /// </summary>
        public DateTime lastSynchronization = DateTime.MinValue;

        /// <summary>
        /// Manager data keyed by manager type name.
        /// </summary>
        public Dictionary<string, byte[]> configurations = new Dictionary<string, byte[]>();
    }

    [ManagerWeakField]
    private RemoteConfigurations remoteConfigurations;

    private bool requestRunning = false;

    #region Singleton
    private static object lockObject = new object();
    private static ServerManager instance = null;

    public static ServerManager Instance
    {
        get
        {
            if (instance == null)
            {
                lock (lockObject)
                {
                    if (instance == null)
                    {
                        // Nothing is bundled for this manager: only the cache is set up.
                        instance = new ServerManager();
                        instance.InitializeWeakFields();
                    }
                }
            }
            return instance;
        }
    }
    #endregion

    public ServerManager()
    {
    }

    #region Weak fields
    public RemoteConfigurations Configurations
    {
        get
        {
            if (remoteConfigurations == null)
            {
                try
                {
                    using (Deserializer deserializer = CreateWeakFieldDeserializer("remoteConfigurations"))
                    {
                        remoteConfigurations = new RemoteConfigurations();
                        if (deserializer != null && deserializer.EnterField("remoteConfigurations"))
                        {
                            ManagersHelper.Read(deserializer, out remoteConfigurations);
                            deserializer.ExitField();
                            deserializer.Finish();
                        }
                    }
                }
                catch (IOException)
                {
                    if (RestoreWeakFieldBackup("remoteConfigurations"))
                    {
                        return Configurations;
                    }
                    ClearWeakFieldCache("remoteConfigurations");
                    remoteConfigurations = new RemoteConfigurations();
                }
            }
            return remoteConfigurations;
        }
        private set
        {
            remoteConfigurations = value;
            if (value != null)
            {
                using (Serializer serializer = CreateWeakFieldSerializer("remoteConfigurations"))
                {
                    serializer.WriteStartField("remoteConfigurations");
                    ManagersHelper.Write(serializer, remoteConfigurations);
                    serializer.WriteEndField();
                    serializer.Finish();
                }
                FinishWeakFieldSerializer("remoteConfigurations");
            }
        }
    }

    public override void ClearWeakFields()
    {
        remoteConfigurations = null;
    }

    public override void ClearWeakFieldsCache()
    {
        ClearWeakFieldCache("remoteConfigurations");
    }

    public override void InitializeWeakFields()
    {
        Directory.CreateDirectory(Path.Combine(SaveFilePath, GetType().Name));
        ClearWeakFields();
    }

    /// <summary>
    /// Nothing is bundled, so a reload only drops what is held in memory.
    /// </summary>
    public override void Reload()
    {
        InitializeWeakFields();
    }
    #endregion

    /// <summary>
    /// Asks the server for the configurations changed since the last one received. The answer
    /// comes later; a failed request (server unreachable) changes nothing.
    /// </summary>
    public void InitializeServer()
    {
        if (requestRunning)
        {
            return;
        }
        requestRunning = true;

        DateTime lastEntry = Configurations.lastEntry;
        DateTime? since = null;
        if (lastEntry != DateTime.MinValue)
        {
            since = lastEntry;
        }

        ServerSDK.Configurations.GetConfigurations(since, OnConfigurationsReceived);
    }

    private void OnConfigurationsReceived(ServerSDK.Configurations.ConfigurationsResponse response)
    {
        requestRunning = false;

        if (response.ErrorCode != ServerSDK.Error.None)
        {
            Debug.LogWarningFormat("Server not reachable, remote configurations not updated: {0}", response.ErrorCode);
            return;
        }

        RemoteConfigurations current = Configurations;
        RemoteConfigurations updated = new RemoteConfigurations();
        updated.lastEntry = current.lastEntry;
        foreach (KeyValuePair<string, byte[]> pair in current.configurations)
        {
            updated.configurations[pair.Key] = pair.Value;
        }

        // A later entry for the same manager replaces an earlier one.
        foreach (ServerSDK.Configurations.ConfigurationEntry entry in response.configurations)
        {
            if (!string.IsNullOrEmpty(entry.manager) && entry.data != null)
            {
                updated.configurations[entry.manager] = entry.data;
            }
        }
        if (response.lastModified.HasValue)
        {
            updated.lastEntry = response.lastModified.Value;
        }
        updated.lastSynchronization = DateTime.UtcNow;

        try
        {
            Configurations = updated;
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("Saving remote configurations failed: {0}", e.Message);
        }
    }

    /// <summary>
    /// Loads each manager's remote configuration over its bundled defaults, as Reload does with
    /// the bundled data. A configuration that fails to load is dropped from the cache; the other
    /// managers still get theirs.
    /// </summary>
    public void TweakManagers()
    {
        RemoteConfigurations current = Configurations;
        if (current.configurations.Count == 0)
        {
            return;
        }

        bool dropped = false;
        foreach (Manager manager in ManagersHelper.Managers)
        {
            if (manager == this)
            {
                continue;
            }

            string name = manager.GetType().Name;
            byte[] data;
            if (!current.configurations.TryGetValue(name, out data))
            {
                continue;
            }

            try
            {
                manager.Load(data);
                manager.InitializeWeakFields();
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Remote configuration of {0} is broken: {1}", name, e.Message);
                current.configurations.Remove(name);
                dropped = true;
            }
        }

        if (dropped)
        {
            try
            {
                Configurations = current;
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Saving remote configurations failed: {0}", e.Message);
            }
        }
    }
}
