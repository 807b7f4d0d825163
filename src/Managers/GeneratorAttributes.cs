using System;

namespace Managers
{
    /// <summary>
    /// Marks a type whose plain, Data and Cloud forms are generated into ManagersHelper
    /// (GeneratedSerialize, GeneratedSerializeData, GeneratedSerializeCloud and their readers).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class GenManagerSerialization : Attribute
    {
        public GenManagerSerialization()
        {
        }
    }

    /// <summary>
    /// A marker for the editor-side tools on a manager class; nothing reads it while the game
    /// runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NotifyBranchChanged : Attribute
    {
        public NotifyBranchChanged()
        {
        }
    }
}
