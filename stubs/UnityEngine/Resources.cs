// Stand-in for the Unity engine's Resources: assets by path from Data/Resources beside the build
// output. A .wav file gives an AudioClip; a .prefab file, a GameObject (not in the scene) with the
// components that the file names, one type name a line; a .asset file, a placeholder asset of the
// type it names; an unknown path gives null.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class Resources
    {
        public static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Data", "Resources"); }
        }

        public static Object Load(string path)
        {
            string file = Find(path);
            if (file == null)
                return null;
            string name = Path.GetFileName(path);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".wav":
                    return AudioClip.FromWav(name, File.ReadAllBytes(file));
                case ".prefab":
                    return LoadPrefab(name, File.ReadAllLines(file));
                case ".asset":
                    return LoadAsset(name, File.ReadAllText(file).Trim());
                default:
                    return null;
            }
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Load(path);
            return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        private static GameObject LoadPrefab(string name, string[] componentTypes)
        {
            GameObject prefab = new GameObject(name, false);
            foreach (string line in componentTypes)
            {
                string typeName = line.Trim();
                if (typeName.Length == 0)
                    continue;
                Type type = FindType(typeName);
                if (type == null)
                    throw new InvalidOperationException("Prefab " + name + " names an unknown component " + typeName);
                Component component = (Component)Activator.CreateInstance(type, true);
                component.gameObject = prefab;
                prefab.components.Add(component);
            }
            return prefab;
        }

        /// <summary>A placeholder asset: the file names the asset's type.</summary>
        private static Object LoadAsset(string name, string typeName)
        {
            Type type = FindType(typeName);
            if (type == null)
                throw new InvalidOperationException("Asset " + name + " names an unknown type " + typeName);
            Object asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        private static Type FindType(string typeName)
        {
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(typeName);
                if (type != null)
                    return type;
            }
            return null;
        }

        /// <summary>The file of that path, whatever its extension, or null.</summary>
        private static string Find(string path)
        {
            string folder = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(folder))
                return null;
            string name = Path.GetFileName(path);
            foreach (string file in Directory.GetFiles(folder))
            {
                if (Path.GetFileNameWithoutExtension(file) == name)
                    return file;
            }
            return null;
        }
    }
}
