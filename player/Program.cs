using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The player example: does the Unity player's part for one program — engine settings, the scene roots
    /// its start looks up, its ApplicationBehaviour — then runs the player loop until Quit or a frame limit.
    /// usage: Player &lt;bikes|renderserver|reviewtool&gt; [--frames N] [--data DIR] [--feeds URL] [program options]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] aArgs)
        {
            if (aArgs.Length == 0 || !Launch(aArgs[0], Options(aArgs)))
            {
                Console.Error.WriteLine("usage: Player <bikes|renderserver|reviewtool> [--frames N] [--data DIR] [--feeds URL]");
                return 2;
            }
            int theFrames = int.Parse(Option(Options(aArgs), "--frames", "0"));
            EnginePlayer.Run(theFrames);
            // Unity destroys the scene when the player quits.
            EnginePlayer.Reset();
            return 0;
        }

        /// <summary>Sets up the engine and builds the program's scene; tests call this, then EnginePlayer.Frame().</summary>
        public static bool Launch(string aProgram, Dictionary<string, string> aOptions)
        {
            EnginePlayer.Reset();
            Application.persistentDataPath = Option(aOptions, "--data", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "lorneren", aProgram));
            Application.temporaryCachePath = Path.Combine(Application.persistentDataPath, "tmp");
            Application.dataPath = Path.Combine(SourceRoot(), "src");
            Directory.CreateDirectory(Application.temporaryCachePath);
            switch (aProgram)
            {
                case "bikes": BikesScene.Build(aOptions); return true;
                case "renderserver": RenderServerScene.Build(aOptions); return true;
                case "reviewtool": ReviewToolScene.Build(aOptions); return true;
            }
            return false;
        }

        public static Dictionary<string, string> Options(string[] aArgs)
        {
            var theOptions = new Dictionary<string, string>();
            for (int i = 1; i < aArgs.Length; i++)
                theOptions[aArgs[i]] = i + 1 < aArgs.Length && !aArgs[i + 1].StartsWith("-") ? aArgs[++i] : "";
            return theOptions;
        }

        public static string Option(Dictionary<string, string> aOptions, string aName, string aDefault)
        {
            return aOptions.TryGetValue(aName, out var theValue) ? theValue : aDefault;
        }

        /// <summary>
        /// The repository root (the folder holding src/), found upward from the running assembly, the current folder
        /// or this source file (an output folder outside the repository, e.g. -p:ArtifactsPath=/tmp/...).
        /// </summary>
        public static string SourceRoot()
        {
            foreach (var theStart in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), Path.GetDirectoryName(SourceFile()) })
                for (var theFolder = new DirectoryInfo(theStart); theFolder != null; theFolder = theFolder.Parent)
                    if (Directory.Exists(Path.Combine(theFolder.FullName, "src", "Lorneren"))) return theFolder.FullName;
            return Directory.GetCurrentDirectory();
        }

        static string SourceFile([CallerFilePath] string aPath = "") { return aPath; }

        /// <summary>Unity merges every Resources folder of a project; the program's are listed here.</summary>
        public static string ResourceRoots(params string[] aFolders)
        {
            var theRoots = new List<string>();
            foreach (var theFolder in aFolders) theRoots.Add(Path.Combine(SourceRoot(), theFolder));
            return string.Join(Path.PathSeparator.ToString(), theRoots);
        }

        /// <summary>The child at aPath below aParent, made where missing ("" is aParent itself).</summary>
        public static Transform Node(Transform aParent, string aPath)
        {
            var theTransform = aParent;
            foreach (var theName in aPath.Split('/', StringSplitOptions.RemoveEmptyEntries)) {
                var theChild = theTransform.Find(theName);
                if (theChild == null) {
                    theChild = new GameObject(theName).transform;
                    theChild.SetParent(theTransform, false);
                }
                theTransform = theChild;
            }
            return theTransform;
        }

        /// <summary>A scene root: an active GameObject of that name, with the component asked for.</summary>
        public static T Root<T>(string aName, Transform aParent = null) where T : Component
        {
            var theObject = new GameObject(aName);
            if (aParent != null) theObject.transform.SetParent(aParent, false);
            return typeof(T) == typeof(Transform) || typeof(T) == typeof(RectTransform) ? theObject.GetComponent<T>() : theObject.AddComponent<T>();
        }
    }
}
