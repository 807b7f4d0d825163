namespace Managers
{
    /// <summary>
    /// A serializable manager whose state also travels in the cloud save. CloudSaveManager writes
    /// the cloud file as Version, then Description (every cloud manager's description fields, one
    /// after another in ManagersHelper.CloudManagers order), then Data with one "Manager" field a
    /// manager, named by its type, holding what SerializeCloud wrote.
    /// </summary>
    public abstract class CloudManager : SerializableManager
    {
        protected CloudManager()
        {
        }

        /// <summary>
        /// Writes the fields marked CloudField, without the deprecated ones. Called inside the
        /// manager's own "Manager" field, so the names only have to be unique within this manager.
        /// </summary>
        public abstract void SerializeCloud(Managers.Serialization.Serializer serializer);

        /// <summary>
        /// Reads what SerializeCloud wrote, merging into the current state: a field missing from
        /// the cloud copy keeps its local value. Deprecated fields of older copies are read and
        /// dropped.
        /// </summary>
        public abstract void DeserializeCloud(Managers.Serialization.Deserializer deserializer);

        /// <summary>
        /// Writes the values (CloudDescFieldAtrtibute) by which two saves are compared, straight
        /// into the shared "Description" field, so the names must be unique across all cloud
        /// managers.
        /// </summary>
        public abstract void WriteDescriptionFields(Managers.Serialization.Serializer serializer);

        public abstract void ReadDescriptionFields(Managers.Serialization.Deserializer deserializer);

        /// <summary>
        /// Compares this device's state with the description read from another save: positive
        /// when the local state is better, negative when the other one is, zero when they are
        /// equal or the manager has nothing to compare. The first nonzero manager decides.
        /// </summary>
        public abstract int CompareDescriptionFields(Managers.Serialization.Deserializer deserializer);
    }
}
