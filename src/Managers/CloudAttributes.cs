using System;

namespace Managers
{
    /// <summary>
    /// Marks a field whose value is part of the cloud save: the manager's SerializeCloud writes it
    /// and DeserializeCloud reads it (a deprecated one is only read, to step past it in older
    /// copies).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class CloudFieldAttribute : ManagerAttribute
    {
        /// <summary>
        /// A mandatory field missing from a cloud copy makes that copy incomplete; an optional
        /// one (false) just keeps the local value.
        /// </summary>
        public bool madatory;

        /// <summary>
        /// Name of the method to call when the field is missing from the data read, or null.
        /// </summary>
        public string onMissingFunction;

        public CloudFieldAttribute(string validateCollectionEntriesFunction = null, bool madatory = true, string onMissingFunction = null)
            : base(validateCollectionEntriesFunction, false)
        {
            this.madatory = madatory;
            this.onMissingFunction = onMissingFunction;
        }

        public override string BaseTypeInteface()
        {
            return "CloudManager";
        }
    }

    /// <summary>
    /// Marks a CloudManager class (the attribute that "[CloudManager]" names, as the manager class
    /// of the same name is no attribute). Priority orders the managers' descriptions: the higher
    /// one is compared first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CloudManagerAttribute : Attribute
    {
        public int priority = 0;

        public CloudManagerAttribute()
        {
        }
    }

    /// <summary>
    /// Marks a field or property written to the cloud save's description, by which two saves are
    /// compared; the highest priority is compared first (purchases, then spent gold, stars, game
    /// time).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class CloudDescFieldAtrtibute : Attribute
    {
        public int priority = 0;

        public CloudDescFieldAtrtibute()
        {
        }
    }

    /// <summary>
    /// Marks a property that the serialization generator must not turn into a cloud field, e.g.
    /// one that only computes a value from a field that is saved on its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CloudSkipPropertyGeneration : Attribute
    {
        public CloudSkipPropertyGeneration()
        {
        }
    }
}
