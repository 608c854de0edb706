// Stand-in for Unity's asset side: UnityEditor.AssetDatabase reading assets from disk (prefabs as JSON
// templates), TextAsset, Font, SpriteAtlas and SpriteAtlasManager.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine;
using UnityEngine.U2D;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            this.bytes = bytes;
        }

        public byte[] bytes { get; }

        // UTF-8, a byte order mark dropped.
        public string text
        {
            get { return new StreamReader(new MemoryStream(bytes), Encoding.UTF8).ReadToEnd(); }
        }
    }

    public class Font : Object
    {
    }

    // Builds a GameObject template (not in the scene) from the JSON prefab format:
    // { "name", "rect", "active", "components": [ { "type", "fields": { member: value } } ], "children": [ ... ] }.
    internal static class Prefab
    {
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static GameObject Load(string json)
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            List<(Component, JsonElement)> fields = new List<(Component, JsonElement)>();
            GameObject root = Build(doc.RootElement, null, fields);
            foreach ((Component component, JsonElement values) in fields)
            {
                foreach (JsonProperty member in values.EnumerateObject())
                {
                    Assign(component, member.Name, member.Value, root);
                }
            }
            return root;
        }

        private static GameObject Build(JsonElement node, Transform parent, List<(Component, JsonElement)> fields)
        {
            GameObject go = new GameObject(node.GetProperty("name").GetString(), Flag(node, "rect", false), true);
            go.m_Active = Flag(node, "active", true);
            if (parent is not null)
            {
                go.transform.Attach(parent);
            }
            if (node.TryGetProperty("components", out JsonElement components))
            {
                foreach (JsonElement entry in components.EnumerateArray())
                {
                    Component component = go.AddComponent(FindType(entry.GetProperty("type").GetString()));
                    if (entry.TryGetProperty("fields", out JsonElement values))
                    {
                        fields.Add((component, values));
                    }
                }
            }
            if (node.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement child in children.EnumerateArray())
                {
                    Build(child, go.transform, fields);
                }
            }
            return go;
        }

        private static bool Flag(JsonElement node, string name, bool fallback)
        {
            return node.TryGetProperty(name, out JsonElement value) ? value.GetBoolean() : fallback;
        }

        private static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type type))
            {
                return type;
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(name);
                if (type is not null)
                {
                    return types[name] = type;
                }
            }
            throw new InvalidDataException("Prefab names an unknown type " + name);
        }

        // A field at any visibility up the class chain, else a settable property.
        private static void Assign(Component target, string member, JsonElement value, GameObject root)
        {
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = target.GetType(); t is not null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(member, flags);
                if (field is not null)
                {
                    field.SetValue(target, ToValue(value, field.FieldType, root));
                    return;
                }
            }
            PropertyInfo property = target.GetType().GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (property is null || !property.CanWrite)
            {
                throw new InvalidDataException(target.GetType() + " has no field or settable property " + member);
            }
            property.SetValue(target, ToValue(value, property.PropertyType, root));
        }

        private static object ToValue(JsonElement value, Type type, GameObject root)
        {
            if (value.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                // A path from the prefab root: "" is the root, "a/b" is child a's child b.
                string path = value.GetString();
                Transform found = path.Length == 0 ? root.transform : root.transform.FindPath(path.Split('/'), 0, false);
                if (found is null)
                {
                    throw new InvalidDataException("Prefab " + root.name + " has no object at " + path);
                }
                return type.IsInstanceOfType(found.gameObject) ? found.gameObject : found.gameObject.GetComponent(type);
            }
            if (type == typeof(Vector2))
            {
                return new Vector2(value[0].GetSingle(), value[1].GetSingle());
            }
            if (type == typeof(Vector3))
            {
                return new Vector3(value[0].GetSingle(), value[1].GetSingle(), value[2].GetSingle());
            }
            if (type.IsEnum)
            {
                return value.ValueKind == JsonValueKind.String ? Enum.Parse(type, value.GetString()) : Enum.ToObject(type, value.GetInt64());
            }
            object raw = value.ValueKind switch
            {
                JsonValueKind.String => value.GetString(),
                JsonValueKind.True => true,
                JsonValueKind.False => false,
                _ => value.GetDouble(),
            };
            return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
    }

    public static class SpriteAtlasManager
    {
        public static event Action<string, Action<SpriteAtlas>> atlasRequested;

        // The engine side asking for an atlas that is not bound at build time.
        public static void RequestAtlas(string tag, Action<SpriteAtlas> bind)
        {
            // In Unity the engine raises atlasRequested itself when a late-bound atlas is needed,
            // and Unity has no such public method. Here a caller must invoke it, and nothing
            // happens when no handler is registered.
            atlasRequested?.Invoke(tag, bind);
        }
    }
}

namespace UnityEditor
{
    public static class AssetDatabase
    {
        public static T LoadAssetAtPath<T>(string assetPath) where T : UnityEngine.Object
        {
            return LoadAssetAtPath(assetPath, typeof(T)) as T;
        }

        // A rooted path, or "Assets/..." under the parent of Application.dataPath. Null for a missing file
        // or an asset that is not of the given type.
        public static UnityEngine.Object LoadAssetAtPath(string assetPath, Type type)
        {
            string file = Path.IsPathRooted(assetPath) ? assetPath : Path.Combine(Path.GetDirectoryName(Application.dataPath), assetPath);
            if (!File.Exists(file))
            {
                return null;
            }
            string name = Path.GetFileNameWithoutExtension(file);
            UnityEngine.Object asset;
            // Unity reads a .prefab as its own YAML serialization, but this stub expects the JSON
            // template that Prefab.Load parses. Any extension other than .prefab and .spriteatlas
            // becomes a TextAsset of the raw bytes, where Unity imports images, fonts and the like
            // as their own asset types.
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab":
                    asset = Prefab.Load(File.ReadAllText(file));
                    break;
                case ".spriteatlas":
                    // The atlas holds only its file name and no sprites, whereas a SpriteAtlas
                    // loaded in Unity carries its packed sprites.
                    asset = new SpriteAtlas { name = name };
                    break;
                default:
                    asset = new TextAsset(name, File.ReadAllBytes(file));
                    break;
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }
    }
}
