// Stand-in for the Unity engine (UnityEngine.AssetBundle, AssetBundleCreateRequest, AssetBundleManifest): a
// bundle file is the stand-in's own plain JSON, {"name":"bike_a","prefabs":["Frame","Wheel_A"]} for a bundle of
// prefabs (each a blank placeholder GameObject of that name), or {"name":"Windows","manifest":{"bike_a":["shared"]}}
// for the manifest bundle (asset "AssetBundleManifest"). A file that is not such JSON loads as null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        static readonly List<AssetBundle> _Loaded = new List<AssetBundle>();

        string[] _Prefabs = new string[0];
        AssetBundleManifest _Manifest;
        readonly Dictionary<string, GameObject> _Assets = new Dictionary<string, GameObject>();

        AssetBundle() { }

        // For EnginePlayer.Reset.
        internal static void Reset() { _Loaded.Clear(); }

        public static AssetBundleCreateRequest LoadFromFileAsync(string aPath)
        {
            var theRequest = new AssetBundleCreateRequest();
            EnginePlayer.Post(() => theRequest.Finish(Read(aPath)));
            return theRequest;
        }

        static AssetBundle Read(string aPath)
        {
            JObject theJson;
            try {
                theJson = JObject.Parse(File.ReadAllText(aPath));
            } catch (Exception) {
                Debug.LogError("Unable to read header from archive file: " + aPath);
                return null;
            }
            var theName = theJson.Value<string>("name");
            var thePrefabs = theJson["prefabs"] as JArray;
            var theManifest = theJson["manifest"] as JObject;
            if (string.IsNullOrEmpty(theName) || (thePrefabs == null && theManifest == null)) {
                Debug.LogError("Unable to read header from archive file: " + aPath);
                return null;
            }
            // As in Unity, a bundle cannot be loaded twice until the first copy is unloaded.
            _Loaded.RemoveAll(b => b == null);
            if (_Loaded.Exists(b => b.name == theName)) {
                Debug.LogError("The AssetBundle '" + aPath + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var theBundle = new AssetBundle { name = theName };
            if (thePrefabs != null) theBundle._Prefabs = thePrefabs.Select(p => (string)p).ToArray();
            if (theManifest != null) {
                theBundle._Manifest = new AssetBundleManifest(theManifest.Properties().ToDictionary(
                    p => p.Name, p => p.Value.Select(d => (string)d).ToArray()));
            }
            _Loaded.Add(theBundle);
            return theBundle;
        }

        // Unity names assets by their lower-case project path.
        static string AssetPath(string aPrefab) { return "assets/" + aPrefab.ToLowerInvariant() + ".prefab"; }

        public string[] GetAllAssetNames()
        {
            var theNames = _Prefabs.Select(AssetPath).ToList();
            if (_Manifest != null) theNames.Add("assetbundlemanifest");
            return theNames.ToArray();
        }

        // By short name or asset path, ignoring case.
        public T LoadAsset<T>(string aName) where T : Object
        {
            // Unity throws an ArgumentException for an empty asset name. Here an empty name
            // matches nothing and gives null.
            if (_Manifest != null && string.Equals(aName, "AssetBundleManifest", StringComparison.OrdinalIgnoreCase)) return _Manifest as T;
            var thePrefab = _Prefabs.FirstOrDefault(p => string.Equals(p, aName, StringComparison.OrdinalIgnoreCase) || AssetPath(p) == aName.ToLowerInvariant());
            if (thePrefab == null) return null;
            GameObject theAsset;
            if (!_Assets.TryGetValue(thePrefab, out theAsset)) {
                theAsset = EnginePlayer.CreatePrefab(thePrefab);
                _Assets[thePrefab] = theAsset;
            }
            return theAsset as T;
        }

        /// <summary>
        /// Unity destroys the bundle object itself on Unload. Here this object stays alive, so
        /// LoadAsset still hands out its assets afterwards, and Unload(false) keeps the cached
        /// placeholders.
        /// </summary>
        public void Unload(bool aUnloadAllLoadedObjects)
        {
            _Loaded.Remove(this);
            if (!aUnloadAllLoadedObjects) return;
            foreach (var theAsset in _Assets.Values) DestroyImmediate(theAsset, true);
            if (_Manifest != null) DestroyImmediate(_Manifest, true);
            _Assets.Clear();
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; private set; }

        internal void Finish(AssetBundle aBundle)
        {
            assetBundle = aBundle;
            isDone = true;
        }
    }

    public sealed class AssetBundleManifest : Object
    {
        readonly Dictionary<string, string[]> _Dependencies;

        internal AssetBundleManifest(Dictionary<string, string[]> aDependencies)
        {
            _Dependencies = aDependencies;
            name = "AssetBundleManifest";
        }

        public string[] GetDirectDependencies(string aBundleName)
        {
            string[] theDependencies;
            return _Dependencies.TryGetValue(aBundleName, out theDependencies) ? theDependencies : new string[0];
        }
    }
}
