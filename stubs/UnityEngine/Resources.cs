// Part of the Unity engine stand-in: Resources.Load reading <app folder>/Resources/<path>.json (assets and prefabs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone is always true and progress always 1 in this stub, unlike Unity, where they
        /// report how far the operation has actually got.
        /// </summary>
        public bool isDone => true;
        public float progress => 1f;
        public bool allowSceneActivation { get; set; } = true;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), Object> placeholders = new Dictionary<(Type, string), Object>();
        static readonly HashSet<Type> artTypes = new HashSet<Type>
        {
            typeof(Sprite), typeof(Texture), typeof(Texture2D), typeof(AudioClip), typeof(Mesh), typeof(Material), typeof(Font), typeof(RuntimeAnimatorController),
        };
        static readonly HashSet<string> objectKeys = new HashSet<string> { "name", "active", "rect", "tag", "layer", "components", "children" };

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            var asset = LoadAsset(path.Replace('\\', '/'));
            // When no asset file exists at the path, an art type gets a blank placeholder named by
            // the path (through ResolveAsset) in this stub, unlike Unity, which returns null when
            // nothing is at the path.
            if (asset == null && artTypes.Contains(systemTypeInstance))
                return ResolveAsset(path, systemTypeInstance);
            if (systemTypeInstance.IsInstanceOfType(asset))
                return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance))
                return go.GetComponent(systemTypeInstance);
            return null;
        }

        /// <summary>
        /// No assets are unloaded here, and the returned operation is already finished, unlike
        /// Unity, which unloads assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        /// <summary>
        /// The body is empty, so the asset stays loaded and cached, unlike Unity, which unloads it
        /// from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        internal static void ClearCache() => cache.Clear();

        static Object LoadAsset(string path)
        {
            if (cache.TryGetValue(path, out var cached) && cached != null)
                return cached;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file))
                return null;
            using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            var json = doc.RootElement;
            string assetName = Path.GetFileName(path);
            if (!json.TryGetProperty("type", out var typeName))
                return cache[path] = BuildPrefab(json, assetName);
            var type = Serializer.FindType(typeName.GetString());
            if (type == null || !typeof(Object).IsAssignableFrom(type))
            {
                Debug.LogError("Resources: unknown asset type '" + typeName.GetString() + "' in " + file);
                return null;
            }
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = json.TryGetProperty("name", out var n) ? n.GetString() : assetName;
            cache[path] = asset;
            if (json.TryGetProperty("fields", out var fields))
                Serializer.Populate(asset, fields, ResolveAsset, true);
            return asset;
        }

        // "Resources:<path>" loads another asset; a plain name for art gives a blank placeholder of that name.
        static Object ResolveAsset(string value, Type type)
        {
            if (value.StartsWith("Resources:"))
                return Load(value.Substring("Resources:".Length), type);
            if (value.Length == 0 || !artTypes.Contains(type))
                return null;
            if (!placeholders.TryGetValue((type, value), out var art))
            {
                art = (Object)Activator.CreateInstance(type, true);
                art.name = value;
                placeholders[(type, value)] = art;
            }
            return art;
        }

        static GameObject BuildPrefab(JsonElement json, string assetName)
        {
            var pending = new List<(Component, JsonElement)>();
            var root = BuildObject(json, null, pending);
            if (!json.TryGetProperty("name", out _))
                root.name = assetName;
            // A GameObject or Component field names an object of the prefab by path: "" or "." for the root, else "Child/Grandchild".
            Object Resolve(string value, Type type)
            {
                if (value.StartsWith("Resources:") || artTypes.Contains(type))
                    return ResolveAsset(value, type);
                var t = value == "" || value == "." ? root.transform : root.transform.Find(value);
                if (t == null)
                {
                    Debug.LogWarning("Prefab " + root.name + ": no object at '" + value + "'");
                    return null;
                }
                return type == typeof(GameObject) ? t.gameObject : t.GetComponent(type);
            }
            foreach (var (component, fields) in pending)
                Serializer.Populate(component, fields, Resolve, true);
            return root;
        }

        static GameObject BuildObject(JsonElement json, Transform parent, List<(Component, JsonElement)> pending)
        {
            var go = new GameObject(json.TryGetProperty("name", out var n) ? n.GetString() : "GameObject", true);
            if (json.TryGetProperty("rect", out var rect) && rect.GetBoolean())
                go.AddComponentRaw(typeof(RectTransform));
            if (json.TryGetProperty("active", out var active))
                go.isActive = active.GetBoolean();
            if (json.TryGetProperty("tag", out var tag))
                go.tag = tag.GetString();
            if (json.TryGetProperty("layer", out var layer))
                go.layer = layer.GetInt32();
            if (parent != null)
                go.transform.SetParent(parent, false, false);
            if (json.TryGetProperty("components", out var components))
            {
                foreach (var c in components.EnumerateArray())
                {
                    string typeName = c.GetProperty("type").GetString();
                    var type = Serializer.FindType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogError("Prefab " + go.name + ": unknown component type '" + typeName + "'");
                        continue;
                    }
                    var component = go.AddComponent(type);
                    if (c.TryGetProperty("enabled", out var enabled) && component is Behaviour b)
                        b.enabled = enabled.GetBoolean();
                    if (c.TryGetProperty("fields", out var fields))
                        pending.Add((component, fields));
                }
            }
            // Other keys set transform properties: localPosition, localEulerAngles, localScale, anchoredPosition, sizeDelta, ...
            foreach (var prop in json.EnumerateObject())
            {
                if (objectKeys.Contains(prop.Name))
                    continue;
                var property = go.transform.GetType().GetProperty(prop.Name);
                if (property == null || !property.CanWrite)
                    Debug.LogWarning("Prefab " + go.name + ": unknown key '" + prop.Name + "'");
                else
                    property.SetValue(go.transform, Serializer.Convert(prop.Value, property.PropertyType, null, null, true));
            }
            if (json.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray())
                    BuildObject(child, go.transform, pending);
            return go;
        }
    }
}
