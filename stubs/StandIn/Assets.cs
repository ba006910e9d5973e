// The stand-in's asset database, behind Resources and Addressables: the game's data assets (ScriptableObjects) are plain JSON
// files under Assets/ ("$type", optional "labels", then the serialized fields by name); text under Assets/Resources is a TextAsset;
// the host registers its prefabs by address. A reference to another asset is its name; missing art (sprites, clips, materials…)
// is a blank placeholder of that name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    [StandIn.System]
    public static class Assets
    {
        sealed class Entry
        {
            public string Path;
            public string Name;
            public string ResourcePath;
            public string TypeName;
            public string[] Labels = Array.Empty<string>();
            public Object Loaded;
        }

        static List<Entry> s_Index;
        static readonly Dictionary<string, List<(Object obj, string[] labels)>> s_Registered = new Dictionary<string, List<(Object, string[])>>();
        static readonly Dictionary<(string, Type), Object> s_Placeholders = new Dictionary<(string, Type), Object>();
        static Dictionary<string, Type> s_Types;

        static Assets()
        {
            Runtime.s_ResetHandlers.Add(Reset);
        }

        /// <summary>Forgets what was loaded and registered (the files are read again on the next load).</summary>
        public static void Reset()
        {
            s_Index = null;
            s_Registered.Clear();
            s_Placeholders.Clear();
        }

        public static string Root => Application.dataPath;

        /// <summary>Registers an object (a host-built prefab) under an address, a Resources path, and labels.</summary>
        public static void Register(string address, Object obj, params string[] labels)
        {
            if (!s_Registered.TryGetValue(address, out var list)) s_Registered[address] = list = new List<(Object, string[])>();
            list.Add((obj, labels));
        }

        static List<Entry> Index
        {
            get
            {
                if (s_Index != null) return s_Index;
                s_Index = new List<Entry>();
                if (!Directory.Exists(Root)) return s_Index;
                string resources = System.IO.Path.Combine(Root, "Resources") + System.IO.Path.DirectorySeparatorChar;
                foreach (var file in Directory.EnumerateFiles(Root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    var e = new Entry { Path = file, Name = System.IO.Path.GetFileNameWithoutExtension(file) };
                    if (file.StartsWith(resources, StringComparison.Ordinal))
                    {
                        string rel = file.Substring(resources.Length).Replace('\\', '/');
                        e.ResourcePath = rel.Substring(0, rel.Length - System.IO.Path.GetExtension(rel).Length);
                    }
                    if (file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            var head = JObject.Parse(File.ReadAllText(file));
                            e.TypeName = (string)head["$type"];
                            if (head["labels"] is JArray labels) e.Labels = labels.Select(l => (string)l).ToArray();
                            if (head["name"] is JValue n && n.Type == JTokenType.String) e.Name = (string)n;
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError($"Asset {file} is not valid JSON: {ex.Message}");
                        }
                    }
                    s_Index.Add(e);
                }
                return s_Index;
            }
        }

        static Type FindType(string name)
        {
            if (s_Types == null)
            {
                s_Types = new Dictionary<string, Type>();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                    {
                        if (t.FullName == null) continue;
                        s_Types[t.FullName] = t;
                        if (!s_Types.ContainsKey(t.Name) || t.Assembly.GetName().Name == "Assembly-CSharp") s_Types[t.Name] = t;
                    }
                }
            }
            if (name == null) return null;
            if (s_Types.TryGetValue(name, out var found)) return found;
            var late = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            if (late != null) s_Types[name] = late;
            return late;
        }

        static Object LoadEntry(Entry e, Type wanted)
        {
            if (e.Loaded != null) return wanted.IsInstanceOfType(e.Loaded) ? e.Loaded : null;
            // Any file with no $type loads only as a TextAsset, whatever its extension and
            // wherever it lies under Assets. Unity imports only text-like files as TextAsset, and
            // images as textures.
            if (e.TypeName == null)
            {
                if (!wanted.IsAssignableFrom(typeof(TextAsset))) return null;
                var text = new TextAsset(File.ReadAllText(e.Path)) { name = e.Name };
                text.m_Bytes = File.ReadAllBytes(e.Path);
                return e.Loaded = text;
            }
            Type type = FindType(e.TypeName);
            if (type == null)
            {
                Debug.LogError($"Asset {e.Name}: type {e.TypeName} not found");
                return null;
            }
            if (!wanted.IsAssignableFrom(type)) return null;
            var obj = (Object)Activator.CreateInstance(type, true);
            obj.name = e.Name;
            e.Loaded = obj;
            var json = JObject.Parse(File.ReadAllText(e.Path));
            UnitySerialization.FillDefaults(obj);
            Populate(obj, json, 0);
            if (obj is ScriptableObject so)
            {
                Messages.Call(so, "Awake");
                Messages.Call(so, "OnEnable");
            }
            return obj;
        }

        /// <summary>The data assets loaded so far, of a type (FindObjectsOfType of a ScriptableObject).</summary>
        internal static IEnumerable<Object> LoadedOfType(Type type) =>
            (s_Index ?? new List<Entry>()).Where(e => e.Loaded != null && type.IsInstanceOfType(e.Loaded)).Select(e => e.Loaded);

        // ---------------- lookups ----------------

        /// <summary>Resources.Load: an asset under Assets/Resources by its path, or a registered object.</summary>
        public static Object LoadResource(string path, Type type)
        {
            // Unlike Resources.Load, a path with no file under Assets/Resources can still find an
            // object the host registered under that same string.
            foreach (var e in Index.Where(e => e.ResourcePath == path))
            {
                var o = LoadEntry(e, type);
                if (o != null) return o;
            }
            return FindRegistered(path, type);
        }

        public static Object[] LoadAllResources(string path, Type type)
        {
            string prefix = string.IsNullOrEmpty(path) ? "" : path.TrimEnd('/') + "/";
            return Index.Where(e => e.ResourcePath != null && (prefix == "" || e.ResourcePath.StartsWith(prefix)))
                .Select(e => LoadEntry(e, type)).Where(o => o != null).ToArray();
        }

        static Object FindRegistered(string address, Type type)
        {
            if (address != null && s_Registered.TryGetValue(address, out var list))
                foreach (var (obj, _) in list)
                {
                    if (type.IsInstanceOfType(obj)) return obj;
                    if (obj is GameObject go && typeof(Component).IsAssignableFrom(type) && go.GetComponent(type) is Component c) return c;
                }
            return null;
        }

        /// <summary>Addressables.LoadAssetAsync: by address (the asset's name), or the first asset of a label.</summary>
        public static Object LoadAddress(object key, Type type)
        {
            // Matches an asset's name rather than an address set for its entry, and answers at
            // once instead of through an async handle. An unknown key gives null here, where
            // Addressables fails the operation with an invalid-key error.
            string address = KeyToString(key);
            var reg = FindRegistered(address, type);
            if (reg != null) return reg;
            foreach (var e in Index.Where(e => e.Name == address))
            {
                var o = LoadEntry(e, type);
                if (o != null) return o;
            }
            return LoadLabel(key, type).FirstOrDefault();
        }

        /// <summary>Addressables.LoadAssetsAsync: every asset of the type that has the label (or that address).</summary>
        public static List<Object> LoadLabel(object key, Type type)
        {
            var keys = key is IEnumerable en && !(key is string) ? en.Cast<object>().Select(KeyToString).ToList() : new List<string> { KeyToString(key) };
            var result = new List<Object>();
            foreach (var e in Index.Where(e => e.TypeName != null && keys.Any(k => e.Labels.Contains(k) || e.Name == k)))
            {
                var o = LoadEntry(e, type);
                if (o != null) result.Add(o);
            }
            foreach (var pair in s_Registered)
                foreach (var (obj, labels) in pair.Value)
                    if (keys.Any(k => labels.Contains(k)) && type.IsInstanceOfType(obj)) result.Add(obj);
            return result;
        }

        static string KeyToString(object key) => key switch
        {
            null => null,
            string s => s,
            UnityEngine.AddressableAssets.AssetReference r => r.RuntimeKey as string,
            _ => key.ToString()
        };

        /// <summary>A reference by name, as a data file names another asset; art that no file holds is a blank placeholder.</summary>
        public static Object Resolve(string name, Type type)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var reg = FindRegistered(name, type);
            if (reg != null) return reg;
            foreach (var e in Index.Where(e => e.Name == name || e.ResourcePath == name))
            {
                var o = LoadEntry(e, type);
                if (o != null) return o;
            }
            if (IsPlaceholderType(type))
            {
                if (!s_Placeholders.TryGetValue((name, type), out var p))
                {
                    p = (Object)Activator.CreateInstance(type, true);
                    p.name = name;
                    if (p is AudioClip clip) clip.length = PlaceholderClipLength;
                    s_Placeholders[(name, type)] = p;
                }
                return p;
            }
            Debug.LogWarning($"Asset '{name}' of type {type.Name} not found");
            return null;
        }

        /// <summary>A blank sound lasts this long (seconds), so that what waits for a sound to end goes on.</summary>
        public const float PlaceholderClipLength = 1f;

        static bool IsPlaceholderType(Type t) =>
            !t.IsAbstract && !typeof(ScriptableObject).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject)
            && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        // ---------------- JSON to fields, by Unity's serialization rules ----------------

        /// <summary>Sets an object's serialized fields from a JSON object (names as in the code, a [field: SerializeField] property's
        /// name, or a FormerlySerializedAs name).</summary>
        public static void Populate(object target, JObject json, int depth)
        {
            foreach (var f in UnitySerialization.SerializedFields(target.GetType()))
            {
                JToken token = json[f.Name];
                if (token == null && f.Name.StartsWith("<") && f.Name.EndsWith(">k__BackingField"))
                    token = json[f.Name.Substring(1, f.Name.Length - 17)];
                if (token == null)
                    foreach (UnityEngine.Serialization.FormerlySerializedAsAttribute old in f.GetCustomAttributes(typeof(UnityEngine.Serialization.FormerlySerializedAsAttribute), true))
                        if ((token = json[old.oldName]) != null) break;
                if (token == null) continue;
                try
                {
                    f.SetValue(target, Convert(token, f.FieldType, f.GetValue(target), depth + 1));
                }
                catch (Exception ex)
                {
                    Debug.LogError($"{target.GetType().Name}.{f.Name}: {ex.Message}");
                }
            }
        }

        public static object Convert(JToken token, Type type, object existing, int depth)
        {
            // JSON null gives null for every type, so a plain serializable class field can end up
            // null. Unity's serializer always gives such a field an instance unless the field is
            // [SerializeReference].
            if (token.Type == JTokenType.Null) return null;
            if (typeof(Object).IsAssignableFrom(type)) return Resolve((string)token, type);
            if (type == typeof(string)) return (string)token;
            if (type.IsEnum)
            {
                if (token.Type == JTokenType.String) return Enum.Parse(type, ((string)token).Replace('|', ','), true);
                return Enum.ToObject(type, token.ToObject<long>());
            }
            if (type.IsPrimitive || type == typeof(decimal)) return token.ToObject(type);
            if (type == typeof(LayerMask)) return (LayerMask)(token.Type == JTokenType.Object ? (int)token["m_Mask"] : (int)token);
            if (type == typeof(Rect) && token is JObject r)
                return new Rect((float?)r["x"] ?? 0, (float?)r["y"] ?? 0, (float?)r["width"] ?? 0, (float?)r["height"] ?? 0);
            if (typeof(UnityEngine.AddressableAssets.AssetReference).IsAssignableFrom(type))
                return Activator.CreateInstance(type, (string)token);
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                var items = ((JArray)token).Select(t => Convert(t, et, null, depth + 1)).ToArray();
                var arr = Array.CreateInstance(et, items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(items[i], i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (var t in (JArray)token) list.Add(Convert(t, et, null, depth + 1));
                return list;
            }
            if (token is JObject obj)
            {
                Type actual = type;
                // A "$type" on any nested object picks a subclass for that field. Unity's plain
                // serialization keeps the declared field type and is polymorphic only for
                // [SerializeReference] fields.
                if (obj["$type"] != null) actual = FindType((string)obj["$type"]) ?? type;
                // Past this nesting depth the field keeps its current value. Unity's own
                // serializer stops at a depth limit of 10 nested levels.
                if (depth > 12) return existing;
                object value = existing != null && actual == existing.GetType() && !actual.IsValueType ? existing : CreateInstance(actual);
                Populate(value, obj, depth);
                return value;
            }
            return token.ToObject(type);
        }

        static object CreateInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t); }
        }
    }
}
