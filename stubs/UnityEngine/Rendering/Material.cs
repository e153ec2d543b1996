// Stand-in for the Unity engine (UnityEngine.Material, UnityEngine.Shader): no shader is compiled or run; a
// material keeps the property values and keywords set on it, Shader keeps the global state set on it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps shader and material state in memory: a Material holds property values and keywords by
    /// name, and Shader holds global keywords, textures and the maximum LOD until Reset clears
    /// them. Find never gives null here, unlike Unity for an unknown shader name.
    /// </summary>
    public class Shader : Object
    {
        private static readonly Dictionary<string, Texture> _GlobalTextures = new Dictionary<string, Texture>();
        private static readonly HashSet<string> _GlobalKeywords = new HashSet<string>();

        internal Shader(string aName) { name = aName; }

        // There are no shader files; a shader is known by its name only.
        public static Shader Find(string name) { return new Shader(name); }

        public static int globalMaximumLOD { get; set; } = int.MaxValue;
        /// <summary>
        /// Always true here; in Unity it is false when the shader cannot run on the graphics
        /// hardware.
        /// </summary>
        public bool isSupported { get { return true; } }

        public static void EnableKeyword(string keyword) { _GlobalKeywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { _GlobalKeywords.Remove(keyword); }
        public static void SetGlobalTexture(string name, Texture value) { _GlobalTextures[name] = value; }

        internal static void Reset()
        {
            globalMaximumLOD = int.MaxValue;
            _GlobalTextures.Clear();
            _GlobalKeywords.Clear();
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _Properties;
        private readonly HashSet<string> _Keywords;

        public Material(Shader shader)
        {
            if (shader == null) throw new ArgumentNullException("shader");
            this.shader = shader;
            name = shader.name;
            _Properties = new Dictionary<string, object>();
            _Keywords = new HashSet<string>();
        }

        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException("source");
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            _Properties = new Dictionary<string, object>(source._Properties);
            _Keywords = new HashSet<string>(source._Keywords);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        /// <summary>
        /// Only names set on this material count, whereas Unity answers from the shader's declared
        /// properties.
        /// </summary>
        public bool HasProperty(string name) { return _Properties.ContainsKey(name); }

        public void SetFloat(string name, float value) { _Properties[name] = value; }
        public void SetInt(string name, int value) { _Properties[name] = (float)value; }
        public void SetColor(string name, Color value) { _Properties[name] = value; }
        public void SetVector(string name, Vector4 value) { _Properties[name] = value; }
        public void SetTexture(string name, Texture value) { _Properties[name] = value; }

        public float GetFloat(string name) { return Get(name, 0f); }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }

        private T Get<T>(string aName, T aDefault)
        {
            object theValue;
            return _Properties.TryGetValue(aName, out theValue) && theValue is T ? (T)theValue : aDefault;
        }

        public void EnableKeyword(string keyword) { _Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { _Keywords.Remove(keyword); }

        // Nothing is drawn, so there is no pass to activate.
        public bool SetPass(int pass) { return true; }
    }
}
