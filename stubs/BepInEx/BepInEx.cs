// Stand-in for the mod loader (BepInEx): the plug-in attributes, BaseUnityPlugin with its config
// file, the config folder, and the loader that finds the plug-ins of an assembly and starts them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public Version Version { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = new Version(Version);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public string DependencyGUID { get; }
        public BepInDependency(string DependencyGUID) { this.DependencyGUID = DependencyGUID; }
    }

    public static class Paths
    {
        /// <summary>Folder of the plug-ins' .cfg files; the host sets it before loading.</summary>
        public static string ConfigPath { get; set; } = Path.Combine("BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public BepInPlugin Info { get; }
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            Info = GetType().GetCustomAttribute<BepInPlugin>();
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, Info.GUID + ".cfg"), true, Info);
        }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        /// <summary>Every BaseUnityPlugin with [BepInPlugin] in the assembly, each on its own GameObject.</summary>
        public static List<BaseUnityPlugin> LoadPlugins(Assembly assembly)
        {
            var cargados = new List<BaseUnityPlugin>();
            foreach (Type tipo in assembly.GetTypes())
            {
                if (tipo.IsAbstract || !typeof(BaseUnityPlugin).IsAssignableFrom(tipo)) continue;
                BepInPlugin info = tipo.GetCustomAttribute<BepInPlugin>();
                if (info == null) continue;
                var go = new GameObject(info.GUID);
                UnityEngine.Object.DontDestroyOnLoad(go);
                cargados.Add((BaseUnityPlugin)go.AddComponent(tipo));
            }
            return cargados;
        }
    }
}
