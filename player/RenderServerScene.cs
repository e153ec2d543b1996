using System.Collections.Generic;
using Lorneren.Bikes.View.Components;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The scene roots that RenderServer's start looks up: the main camera, the "Bike" root with its
    /// "BikeModelPrefab" container, the lights and shadow plane found by name, the SceneImage found by type.
    /// --feeds URL points Core Config's static data root at the feed stand-in (stubs/feeds); the Socket.IO hub
    /// stays at the code's own localhost:3000. "-processIndex N" is read by the program from the command line.
    /// </summary>
    public static class RenderServerScene
    {
        public static void Build(Dictionary<string, string> aOptions)
        {
            Resources.Root = Program.ResourceRoots("src/Alsanex/UnityLib/Resources", "src/Lorneren/Bikes/Resources");
            Application.platform = RuntimePlatform.WindowsPlayer;
            Screen.width = 1280;
            Screen.height = 720;
            var theFeeds = Program.Option(aOptions, "--feeds", BikesScene.DefaultFeeds).TrimEnd('/') + "/";
            Lorneren.Core.Configuration.Config.DATA_PATH = Lorneren.Core.Configuration.Config.DATA_PATH_STAGING = theFeeds + "dist/";

            Program.Root<Camera>("Main Camera").tag = "MainCamera";
            Program.Root<Transform>("BikeModelPrefab", Program.Root<Transform>("Bike"));
            Program.Root<Transform>("CameraDirectionalLights");
            Program.Root<MeshRenderer>("AfricaTwin_baseplane");
            Program.Root<SceneImage>("SceneImage");
            new GameObject("Application").AddComponent<Lorneren.RenderServer.ApplicationBehaviour>();
        }
    }
}
