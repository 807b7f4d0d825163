using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Managers;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Plays Unity's part for the tests: the first scene's UberManager object, and a restart of the
    /// player (every object gone, every singleton of the game made anew on next use).
    /// </summary>
    static class GameHost
    {
        /// <summary>The device folder of the test run, set before any manager looks for it.</summary>
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "islands-tests-" + Guid.NewGuid().ToString("N"));

        static GameHost()
        {
            Application.dataFolder = DataFolder;
        }

        public static string SaveFile(string manager) { return Path.Combine(ManagerBase.SaveFilePath, manager + ManagerBase.saveFileExtension); }

        /// <summary>A new start of the player: the objects, the frame clock and the game's singletons go.</summary>
        public static void Restart()
        {
            Application.dataFolder = DataFolder;
            Resources.folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            Host.Reset();
            UnityEngine.Random.InitState(0); // the same draws in every run, whatever ran before
            // Each type of the game, and the generic bases it closes (SimpleManager<SceneManager>, …):
            // a static field that holds one of its own kind goes.
            var types = typeof(UberManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters);
            types = types.Concat(types.SelectMany(t => BaseTypes(t).Where(b => b.IsConstructedGenericType))).Distinct();
            foreach (var type in types)
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (!field.IsInitOnly && !field.IsLiteral && (type.IsAssignableFrom(field.FieldType) || field.FieldType.IsAssignableFrom(type) && field.Name == "instance"))
                        field.SetValue(null, null);
            // The server SDK's connection and sign-in state, which a new process starts without.
            foreach (var type in new[] { typeof(ServerSDK.SDK), typeof(ServerSDK.User) })
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                    if (!field.IsInitOnly && !field.IsLiteral)
                        field.SetValue(null, field.FieldType.IsValueType || field.FieldType.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(field.FieldType) : null);
        }

        static System.Collections.Generic.IEnumerable<Type> BaseTypes(Type type)
        {
            for (var b = type.BaseType; b != null; b = b.BaseType) yield return b;
        }

        /// <summary>A first start: no save on the device.</summary>
        public static void FreshInstall()
        {
            Restart();
            if (Directory.Exists(ManagerBase.SaveFilePath)) Directory.Delete(ManagerBase.SaveFilePath, true);
            Directory.CreateDirectory(ManagerBase.SaveFilePath);
        }

        /// <summary>The first scene's managers, as the scene holds them, run through a few frames.</summary>
        public static UberManager Wake()
        {
            var uber = Start.Scenes.BuildUberManager();
            Host.Frames(3);
            return uber;
        }
    }
}
