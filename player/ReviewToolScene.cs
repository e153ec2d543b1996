using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    /// <summary>The scene roots that ReviewTool's start looks up.</summary>
    public static class ReviewToolScene
    {
        public static void Build(Dictionary<string, string> aOptions)
        {
            Resources.Root = Program.ResourceRoots("src/Alsanex/UnityLib/Resources", "src/Lorneren/ReviewTool/Resources");
            new GameObject("Application").AddComponent<Lorneren.ReviewTool.ApplicationBehaviour>();
        }
    }
}
