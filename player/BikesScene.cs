using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    /// <summary>The scene roots that Bikes's start looks up.</summary>
    public static class BikesScene
    {
        public static void Build(Dictionary<string, string> aOptions)
        {
            Resources.Root = Program.ResourceRoots("src/Alsanex/UnityLib/Resources", "src/Lorneren/Bikes/Resources");
            new GameObject("Application").AddComponent<Lorneren.Bikes.ApplicationBehaviour>();
        }
    }
}
