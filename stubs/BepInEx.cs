// Stand-in for the BepInEx plugin loader: the plugin's base class, its attributes, and the loading itself.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    public class BaseUnityPlugin : MonoBehaviour { }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string Name, Version;

        public BepInPlugin(string guid, string name, string version)
        {
            Name = name;
            Version = version;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1 }

        public BepInDependency(string guid, DependencyFlags flags) { }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        /// <summary>
        /// Every BaseUnityPlugin type with BepInPlugin in the folder's DLLs goes onto one manager object
        /// that scene loads keep.
        /// </summary>
        public static void LoadPlugins(string folder)
        {
            var manager = new GameObject("BepInEx_Manager");
            UnityEngine.Object.DontDestroyOnLoad(manager);
            foreach (var dll in Directory.GetFiles(folder, "*.dll"))
            {
                foreach (var type in Assembly.LoadFrom(dll).GetTypes())
                {
                    var info = type.GetCustomAttribute<BepInPlugin>();
                    if (info != null && type.IsSubclassOf(typeof(BaseUnityPlugin)))
                    {
                        Debug.Log("Loading [" + info.Name + " " + info.Version + "]");
                        manager.AddComponent(type);
                    }
                }
            }
        }
    }
}
