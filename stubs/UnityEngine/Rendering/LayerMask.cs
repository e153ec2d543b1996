// Stand-in for the Unity engine (UnityEngine.LayerMask): Unity's built-in layers; a user layer the code names
// takes the next free user slot (8..31), as the project's layer settings would define it.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly List<string> _Layers = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int theLayer = _Layers.IndexOf(layerName);
            if (theLayer >= 0) return theLayer;
            if (_Layers.Count >= 32) return -1;
            _Layers.Add(layerName);
            return _Layers.Count - 1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int theMask = 0;
            foreach (var theName in layerNames)
            {
                int theLayer = NameToLayer(theName);
                if (theLayer >= 0) theMask |= 1 << theLayer;
            }
            return theMask;
        }
    }
}
