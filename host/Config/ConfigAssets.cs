// The game's config assets (src/Data/*.json) read into the game's own classes, and the boot scene's GameData object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Reads the config assets that ship as JSON under src/Data, one file an asset.
    ///
    /// File format:
    /// - a ScriptableObject asset: { "$type": "Skill", ...its serialised fields... }; the asset's name is the
    ///   file name without ".json" (Skill.Id is made from it), and an asset in a subfolder is named by its
    ///   relative path, e.g. "Skills/GrenadeDamageIncrease".
    /// - a ListConfig component: { "$type": "WeaponConfig", "specs": [ ... ] }.
    /// - GameData.json: { "GameData": { ...inspector fields... }, "DifficultyManager": { ... } }.
    ///
    /// Fields are filled with JsonUtility.FromJsonOverwrite. JsonUtility skips UnityEngine.Object fields, so
    /// references are written in place as { "$ref": "..." }, and an array or list field of references as
    /// { "$ref": ["...", null, ...] } (or as an array of { "$ref": "..." }):
    /// - "AssetName" or "Folder/AssetName": another asset of src/Data (loaded once and shared);
    /// - "res:Path": Resources.Load("Path"), a prefab the host registered or a file under src/Resources
    ///   (a TextAsset); null when nothing is there.
    /// The loader takes these out of the JSON before JsonUtility sees it and sets them by reflection.
    /// After an asset is filled and wired, its Awake and OnEnable run, as Unity runs them on a loaded asset.
    /// </summary>
    public static class ConfigAssets
    {
        /// <summary>The ListConfig components of the boot scene's GameData object, each filled from its file.</summary>
        public static readonly string[] ListConfigs =
        {
            "WeaponConfig", "EnemyConfig", "SkillConfig", "PoolConfig", "SoundConfig",
            "LevelConfig", "PriceListConfig", "ColorConfig", "IAPConfig",
        };

        private const string ResourcesPrefix = "res:";

        private static readonly Dictionary<string, ScriptableObject> _assets = new Dictionary<string, ScriptableObject>();
        private static readonly HashSet<string> _loading = new HashSet<string>();
        private static string _dataFolder;
        private static Assembly _gameAssembly;

        /// <summary>The src/Data folder: set it, or it is found by looking upward from the program's folder.</summary>
        public static string DataFolder
        {
            get
            {
                if (_dataFolder == null)
                {
                    _dataFolder = FindSourceFolder("Data");
                }
                return _dataFolder;
            }
            set
            {
                _dataFolder = value;
                ClearCache();
            }
        }

        /// <summary>The src/Resources folder, found by looking upward from the program's folder (null if none).</summary>
        public static string FindResourcesFolder()
        {
            return FindSourceFolder("Resources");
        }

        /// <summary>Forgets the loaded assets, so the next Load reads the files again (tests after EngineHost.Reset).</summary>
        public static void ClearCache()
        {
            _assets.Clear();
            _loading.Clear();
        }

        /// <summary>The asset of src/Data/&lt;name&gt;.json, loaded once and shared, as Unity shares an asset.</summary>
        public static ScriptableObject Load(string name)
        {
            ScriptableObject asset;
            if (_assets.TryGetValue(name, out asset) && asset != null)
            {
                return asset;
            }
            if (_loading.Contains(name))
            {
                throw new InvalidOperationException("Config asset '" + name + "' refers to itself through its references.");
            }

            _loading.Add(name);
            try
            {
                JsonObject json = ReadFile(name);
                string typeName = (string)json["$type"];
                Type type = FindGameType(typeName);
                if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    throw new InvalidOperationException("Config asset '" + name + "': '" + typeName + "' is not a ScriptableObject type.");
                }

                // A loaded asset wakes once, with its fields set: constructed without CreateInstance's messages.
                asset = (ScriptableObject)Activator.CreateInstance(type, true);
                asset.name = Path.GetFileName(name);
                _assets[name] = asset;
                Fill(asset, json);
                CallMessage(asset, "Awake");
                CallMessage(asset, "OnEnable");
                return asset;
            }
            finally
            {
                _loading.Remove(name);
            }
        }

        public static T Load<T>(string name) where T : ScriptableObject
        {
            return (T)Load(name);
        }

        /// <summary>Fills a component (e.g. a ListConfig) from the file src/Data/&lt;name&gt;.json.</summary>
        public static void FillComponent(Component component, string name)
        {
            Fill(component, ReadFile(name));
        }

        /// <summary>
        /// Fills any object's serialised fields from JSON text in this loader's format ($ref values wired),
        /// without Awake/OnEnable.
        /// </summary>
        public static void FillFromJson(object target, string json)
        {
            Fill(target, (JsonObject)JsonNode.Parse(json));
        }

        /// <summary>
        /// The persistent GameData object as the boot scene holds it: GameData (inspector values of
        /// GameData.json and its asset references), DifficultyManager, and one child object a ListConfig
        /// (WeaponConfig, EnemyConfig, ...), each filled from its file. The object is built inactive and
        /// activated last, so Awake runs only once every field is set (in a scene build: after the builder).
        /// </summary>
        public static GameObject BuildGameData()
        {
            if (string.IsNullOrEmpty(EngineHost.ResourcesFolder))
            {
                EngineHost.ResourcesFolder = FindResourcesFolder();
            }

            JsonObject json = ReadFile("GameData");

            GameObject root = new GameObject("GameData");
            root.SetActive(false);
            GameData gameData = root.AddComponent<GameData>();
            DifficultyManager difficultyManager = root.AddComponent<DifficultyManager>();
            Fill(gameData, (JsonObject)json["GameData"]);
            Fill(difficultyManager, (JsonObject)json["DifficultyManager"]);

            foreach (string configName in ListConfigs)
            {
                Type type = FindGameType(configName);
                GameObject child = new GameObject(configName);
                child.transform.SetParent(root.transform, false);
                Component config = child.AddComponent(type);
                FillComponent(config, configName);
            }

            root.SetActive(true);
            return root;
        }

        // ------------------------------------------------------------------------
        // Files
        // ------------------------------------------------------------------------

        private static string FindSourceFolder(string folder)
        {
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                DirectoryInfo dir = new DirectoryInfo(start);
                while (dir != null)
                {
                    string candidate = Path.Combine(dir.FullName, "src", folder);
                    if (Directory.Exists(candidate))
                    {
                        return candidate;
                    }
                    dir = dir.Parent;
                }
            }
            return null;
        }

        private static JsonObject ReadFile(string name)
        {
            if (DataFolder == null)
            {
                throw new DirectoryNotFoundException("src/Data not found above " + AppContext.BaseDirectory);
            }
            string path = Path.Combine(DataFolder, name.Replace('/', Path.DirectorySeparatorChar) + ".json");
            JsonNode node = JsonNode.Parse(File.ReadAllText(path));
            JsonObject json = node as JsonObject;
            if (json == null)
            {
                throw new InvalidDataException(path + ": not a JSON object");
            }
            return json;
        }

        // ------------------------------------------------------------------------
        // Filling
        // ------------------------------------------------------------------------

        private sealed class RefEntry
        {
            public string Path;
            public List<string> Names;  // one name for a single reference; null entries stay null
            public bool IsList;
        }

        private static void Fill(object target, JsonObject json)
        {
            if (json == null)
            {
                return;
            }
            JsonObject copy = (JsonObject)json.DeepClone();
            copy.Remove("$type");
            List<RefEntry> refs = new List<RefEntry>();
            ExtractRefs(copy, string.Empty, refs);

            JsonUtility.FromJsonOverwrite(copy.ToJsonString(), target);

            foreach (RefEntry entry in refs)
            {
                ApplyRef(target, entry);
            }
        }

        private static bool IsRef(JsonNode node)
        {
            JsonObject obj = node as JsonObject;
            return obj != null && obj.ContainsKey("$ref");
        }

        private static string RefName(JsonNode node)
        {
            if (node == null)
            {
                return null;
            }
            JsonNode value = ((JsonObject)node)["$ref"];
            return value is JsonValue ? (string)value : null;
        }

        /// <summary>Takes the {"$ref": ...} values out of the JSON, noting each one's field path.</summary>
        private static void ExtractRefs(JsonObject obj, string prefix, List<RefEntry> refs)
        {
            foreach (string key in obj.Select(p => p.Key).ToList())
            {
                JsonNode value = obj[key];
                string path = prefix + key;
                if (IsRef(value))
                {
                    JsonArray names = ((JsonObject)value)["$ref"] as JsonArray;
                    if (names != null)
                    {
                        // {"$ref": ["a", "b"]}: an array or list of references (empty: an empty one).
                        refs.Add(new RefEntry { Path = path, Names = names.Select(n => n == null ? null : (string)n).ToList(), IsList = true });
                    }
                    else
                    {
                        refs.Add(new RefEntry { Path = path, Names = new List<string> { RefName(value) }, IsList = false });
                    }
                    obj.Remove(key);
                }
                else if (value is JsonArray array)
                {
                    if (array.Count > 0 && array.Any(IsRef) && array.All(e => e == null || IsRef(e)))
                    {
                        refs.Add(new RefEntry { Path = path, Names = array.Select(RefName).ToList(), IsList = true });
                        obj.Remove(key);
                    }
                    else
                    {
                        for (int i = 0; i < array.Count; i++)
                        {
                            if (array[i] is JsonObject element)
                            {
                                ExtractRefs(element, path + "[" + i + "].", refs);
                            }
                        }
                    }
                }
                else if (value is JsonObject child)
                {
                    ExtractRefs(child, path + ".", refs);
                }
            }
        }

        private static void ApplyRef(object target, RefEntry entry)
        {
            // Walk "a[1].b" down to the object that holds the last field.
            string[] parts = entry.Path.Split('.');
            object holder = target;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                holder = GetPart(holder, parts[i]);
                if (holder == null)
                {
                    Debug.LogWarning("ConfigAssets: no object at '" + entry.Path + "' in " + target.GetType().Name);
                    return;
                }
            }

            string last = parts[parts.Length - 1];
            int bracket = last.IndexOf('[');
            if (bracket >= 0)
            {
                // A reference inside an array/list of references: set one element.
                object list = GetPart(holder, last.Substring(0, bracket));
                int index = int.Parse(last.Substring(bracket + 1, last.Length - bracket - 2));
                IList ilist = list as IList;
                if (ilist != null)
                {
                    Type elementType = ElementType(list.GetType());
                    ilist[index] = Resolve(entry.Names[0], elementType);
                }
                return;
            }

            FieldInfo field = FindField(holder.GetType(), last);
            if (field == null)
            {
                Debug.LogWarning("ConfigAssets: no field '" + last + "' in " + holder.GetType().Name);
                return;
            }

            Type fieldType = field.FieldType;
            if (entry.IsList || fieldType.IsArray || IsGenericList(fieldType))
            {
                Type elementType = ElementType(fieldType);
                if (fieldType.IsArray)
                {
                    Array array = Array.CreateInstance(elementType, entry.Names.Count);
                    for (int i = 0; i < entry.Names.Count; i++)
                    {
                        array.SetValue(Resolve(entry.Names[i], elementType), i);
                    }
                    field.SetValue(holder, array);
                }
                else
                {
                    IList list = (IList)Activator.CreateInstance(fieldType);
                    foreach (string name in entry.Names)
                    {
                        list.Add(Resolve(name, elementType));
                    }
                    field.SetValue(holder, list);
                }
            }
            else
            {
                field.SetValue(holder, Resolve(entry.Names[0], fieldType));
            }
        }

        private static object GetPart(object holder, string part)
        {
            int bracket = part.IndexOf('[');
            string fieldName = bracket >= 0 ? part.Substring(0, bracket) : part;
            FieldInfo field = FindField(holder.GetType(), fieldName);
            if (field == null)
            {
                return null;
            }
            object value = field.GetValue(holder);
            if (bracket >= 0)
            {
                int index = int.Parse(part.Substring(bracket + 1, part.Length - bracket - 2));
                IList list = value as IList;
                value = list != null && index < list.Count ? list[index] : null;
            }
            return value;
        }

        private static object Resolve(string name, Type wanted)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            Object found;
            if (name.StartsWith(ResourcesPrefix, StringComparison.Ordinal))
            {
                found = Resources.Load(name.Substring(ResourcesPrefix.Length));
                if (found == null)
                {
                    Debug.LogWarning("ConfigAssets: nothing at Resources path '" + name.Substring(ResourcesPrefix.Length) + "'");
                }
            }
            else
            {
                found = Load(name);
            }

            if (found != null && wanted != null && !wanted.IsInstanceOfType(found))
            {
                // A prefab asked for as one of its components (e.g. a field typed LevelPiece).
                GameObject go = found as GameObject;
                if (go != null && typeof(Component).IsAssignableFrom(wanted))
                {
                    return go.GetComponent(wanted);
                }
                Debug.LogWarning("ConfigAssets: '" + name + "' is a " + found.GetType().Name + ", not a " + wanted.Name);
                return null;
            }
            return found;
        }

        // ------------------------------------------------------------------------
        // Reflection helpers
        // ------------------------------------------------------------------------

        private static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return field;
                }
            }
            return null;
        }

        private static bool IsGenericList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            if (type.IsGenericType)
            {
                return type.GetGenericArguments()[0];
            }
            return typeof(object);
        }

        private static Type FindGameType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (_gameAssembly == null)
            {
                _gameAssembly = typeof(GameData).Assembly;
            }
            return _gameAssembly.GetType(name);
        }

        private static void CallMessage(object target, string message)
        {
            for (Type t = target.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(target, null);
                    return;
                }
            }
        }
    }
}
