/*
 * Declares two attributes: a class attribute that stores the manager types passed to its
 * constructor and exposes them through Dependecies, and a field attribute with an optional save
 * version that stays null when none is given.
 */
using System;

using UnityEngine;

namespace Managers
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ManagerDependencyAttribute : Attribute
    {
        private Type[] dependsOn = null;

        public ManagerDependencyAttribute(params Type[] dependsOn)
        {
            this.dependsOn = dependsOn;
        }

        public Type[] Dependecies
        {
            get { return dependsOn; }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ManagerWeakFieldAttribute : Attribute
    {
        public int? saveVersion;

        public ManagerWeakFieldAttribute()
        {
            saveVersion = null;
        }

        public ManagerWeakFieldAttribute(int saveVersion)
        {
            this.saveVersion = saveVersion;
        }
    }
}
