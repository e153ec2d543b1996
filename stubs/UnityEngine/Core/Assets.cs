// Stand-in for the Unity engine (UnityEngine.Resources, TextAsset, PlayerPrefs, JsonUtility).
// Resources.Load reads the program's Resources folders (Resources.Root), by path without extension:
//   X.prefab.json  a prefab: {"name":"X","components":["UnityEngine.Camera"],"children":[{...}],"active":true}
//                  (component types by full or short name; a blank GameObject when only the name is given)
//   X.png / .jpg   a Texture2D (or a Sprite of the whole texture when a Sprite is asked for)
//   X.shader       a Shader of that name;  X.mat  a Material whose file text names its shader
//   any other      a TextAsset of the file's text
// Each asset loads once; a missing one gives null, as in Unity.
// PlayerPrefs live in PlayerPrefs.json under Application.persistentDataPath, written by Save (and on Quit).
// JsonUtility writes public and [SerializeField] fields of serializable types, through Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string _Text;
        /// <summary>
        /// Here only the resource loader can make a TextAsset, while Unity's TextAsset also has a
        /// public constructor that takes the text.
        /// </summary>
        internal TextAsset(string aText) { _Text = aText; }
        public string text { get { return _Text; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> _Loaded = new Dictionary<string, Object>();

        public static string Root { get; set; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        // Root may name several folders, separated by Path.PathSeparator, as Unity merges every Resources folder.
        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (var theRoot in (Root ?? "").Split(Path.PathSeparator)) {
                var theDirectory = Path.Combine(theRoot, Path.GetDirectoryName(path) ?? "");
                var theName = Path.GetFileName(path);
                if (!Directory.Exists(theDirectory)) continue;
                foreach (var theFile in Directory.GetFiles(theDirectory, theName + ".*").OrderBy(f => f, StringComparer.Ordinal)) {
                    var theExtension = Path.GetFileName(theFile).Substring(theName.Length).ToLowerInvariant();
                    if (theExtension != ".prefab.json" && theExtension.LastIndexOf('.') != 0) continue;
                    bool theSprite = typeof(Sprite).IsAssignableFrom(systemTypeInstance) && IsImage(theExtension);
                    var theKey = theFile + (theSprite ? "|sprite" : "");
                    if (!_Loaded.TryGetValue(theKey, out var theAsset) || !theAsset) _Loaded[theKey] = theAsset = Read(theFile, theName, theExtension, theSprite);
                    var theFound = theAsset is GameObject thePrefab && typeof(Component).IsAssignableFrom(systemTypeInstance)
                        ? thePrefab.GetComponent(systemTypeInstance) : theAsset;
                    if (systemTypeInstance.IsInstanceOfType(theFound)) return theFound;
                }
            }
            return null;
        }

        static bool IsImage(string aExtension) { return aExtension == ".png" || aExtension == ".jpg" || aExtension == ".jpeg"; }

        static Object Read(string aFile, string aName, string aExtension, bool aSprite)
        {
            Object theAsset;
            if (aExtension == ".prefab.json") return ReadPrefab(JObject.Parse(File.ReadAllText(aFile)), null);
            if (IsImage(aExtension)) {
                var theTexture = new Texture2D(2, 2) { name = aName };
                theTexture.LoadImage(File.ReadAllBytes(aFile));
                theAsset = aSprite ? Sprite.Create(theTexture, new Rect(0f, 0f, theTexture.width, theTexture.height), new Vector2(0.5f, 0.5f)) : (Object)theTexture;
            }
            else if (aExtension == ".shader") theAsset = Shader.Find(aName);
            else if (aExtension == ".mat") theAsset = new Material(Shader.Find(File.ReadAllText(aFile).Trim()));
            else theAsset = new TextAsset(File.ReadAllText(aFile));
            theAsset.name = aName;
            return theAsset;
        }

        static GameObject ReadPrefab(JObject aJson, Transform aParent)
        {
            var theName = aJson.Value<string>("name") ?? "";
            GameObject theObject;
            if (aParent == null) theObject = EnginePlayer.CreatePrefab(theName);
            else {
                theObject = new GameObject(theName);
                theObject.transform.SetParent(aParent, false);
            }
            theObject.SetActive(aJson.Value<bool?>("active") ?? true);
            foreach (var theTypeName in aJson["components"]?.Values<string>() ?? Enumerable.Empty<string>()) {
                var theType = FindType(theTypeName);
                if (theType == null) Debug.LogError("Resources: no component type " + theTypeName + " for prefab " + theName);
                else theObject.AddComponent(theType);
            }
            foreach (var theChild in aJson["children"]?.OfType<JObject>() ?? Enumerable.Empty<JObject>()) ReadPrefab(theChild, theObject.transform);
            return theObject;
        }

        static Type FindType(string aName)
        {
            var theTypes = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => {
                try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            }).Where(t => typeof(Component).IsAssignableFrom(t)).ToList();
            return theTypes.FirstOrDefault(t => t.FullName == aName) ?? theTypes.FirstOrDefault(t => t.Name == aName);
        }

        /// <summary>
        /// Nothing is unloaded here: the operation comes back already done, while Unity's frees the
        /// assets nothing references over the following frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
        /// <summary>
        /// Empty in this stub: the asset stays cached and loaded, while Unity's frees it, so a
        /// later use loads it again.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        internal static void Reset()
        {
            foreach (var theAsset in _Loaded.Values) Object.DestroyNow(theAsset);
            _Loaded.Clear();
            Root = null;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> _Values;
        static string _File;

        static Dictionary<string, object> Values
        {
            get {
                var theFile = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (_Values == null || theFile != _File) {
                    _File = theFile;
                    _Values = File.Exists(theFile) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(theFile)) : new Dictionary<string, object>();
                }
                return _Values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key) { return Values.TryGetValue(key, out var theValue) && theValue is string theText ? theText : ""; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void Save()
        {
            if (_Values == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(_File));
            File.WriteAllText(_File, JsonConvert.SerializeObject(_Values, Formatting.Indented));
        }

        internal static void Reset() { _Values = null; _File = null; }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerSettings _Settings = new JsonSerializerSettings { ContractResolver = new FieldResolver() };

        public static string ToJson(object obj) { return obj == null ? "" : JsonConvert.SerializeObject(obj, _Settings); }
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, _Settings); }

        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var theTypes = new List<Type>();
                for (var theType = objectType; theType != null && theType != typeof(object); theType = theType.BaseType) theTypes.Insert(0, theType);
                // Fields of UnityEngine.Object types are left out entirely here, while Unity's
                // JsonUtility writes such references as instance IDs.
                return theTypes.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => Object.IsSerialized(f) && Object.IsSerializable(f.FieldType) && !typeof(Object).IsAssignableFrom(f.FieldType))
                    .Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var theProperty = base.CreateProperty(member, memberSerialization);
                theProperty.Readable = theProperty.Writable = true;
                return theProperty;
            }
        }
    }
}
