// Stand-in for the StandaloneFileBrowser plug-in (SFB.StandaloneFileBrowser and its desktop file-dialog platform):
// no GUI; a dialog answers with the paths queued for it by a test or the player, and with none (as a cancelled
// dialog) when the queue is empty.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        private static readonly IStandaloneFileBrowser _platformWrapper = new StandaloneFileBrowserDesktop();

        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            return _platformWrapper.OpenFilePanel(title, directory, extensions, multiselect);
        }
    }

    public class StandaloneFileBrowserDesktop : IStandaloneFileBrowser
    {
        // The user's picks: a dialog takes the next path (every path when multiselect).
        public static readonly Queue<string> Paths = new Queue<string>();

        public string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            return Pick(multiselect);
        }

        public string[] OpenFolderPanel(string title, string directory, bool multiselect)
        {
            return Pick(multiselect);
        }

        public string SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions)
        {
            return Pick(false).FirstOrDefault() ?? "";
        }

        public void OpenFilePanelAsync(string title, string directory, ExtensionFilter[] extensions, bool multiselect, Action<string[]> cb)
        {
            cb(OpenFilePanel(title, directory, extensions, multiselect));
        }

        public void OpenFolderPanelAsync(string title, string directory, bool multiselect, Action<string[]> cb)
        {
            cb(OpenFolderPanel(title, directory, multiselect));
        }

        public void SaveFilePanelAsync(string title, string directory, string defaultName, ExtensionFilter[] extensions, Action<string> cb)
        {
            cb(SaveFilePanel(title, directory, defaultName, extensions));
        }

        private static string[] Pick(bool aMultiselect)
        {
            var thePaths = new List<string>();
            while (Paths.Count > 0 && (aMultiselect || thePaths.Count == 0)) thePaths.Add(Paths.Dequeue());
            return thePaths.ToArray();
        }
    }
}
