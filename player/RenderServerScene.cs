using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    /// <summary>The scene roots that RenderServer's start looks up.</summary>
    public static class RenderServerScene
    {
        public static void Build(Dictionary<string, string> aOptions)
        {
            Resources.Root = Program.ResourceRoots("src/Alsanex/UnityLib/Resources", "src/Lorneren/RenderServer/Resources");
            new GameObject("Application").AddComponent<Lorneren.RenderServer.ApplicationBehaviour>();
        }
    }
}
