// Stand-in for the Unity engine's Resources: the host's registered assets, text files from the
// output's Resources folder, and blank placeholders for missing audio and art.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _placeholders = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Object asset;
            if (EngineHost.assets.TryGetValue(path, out asset) && asset && type.IsInstanceOfType(asset))
            {
                return asset;
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string extension in new string[] { ".txt", ".json", ".bytes" })
                {
                    string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
                    if (File.Exists(file))
                    {
                        TextAsset text = new TextAsset(File.ReadAllText(file));
                        text.name = name;
                        return text;
                    }
                }
            }
            bool audio = type == typeof(AudioClip) || (type == typeof(Object) && path.StartsWith("Audio/"));
            bool art = type != typeof(Object) && type != typeof(TextAsset) && type != typeof(GameObject)
                && !typeof(Component).IsAssignableFrom(type) && !type.IsAbstract;
            if (!audio && !art)
            {
                return null;
            }
            string key = (audio ? "AudioClip" : type.FullName) + ":" + path;
            if (!_placeholders.TryGetValue(key, out asset) || !asset)
            {
                asset = audio ? new AudioClip(name, EngineHost.DefaultClipLength) : (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                _placeholders[key] = asset;
            }
            return asset;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            return operation;
        }

        internal static void Clear()
        {
            foreach (Object asset in _placeholders.Values)
            {
                asset.destroyed = true;
            }
            _placeholders.Clear();
        }
    }
}
