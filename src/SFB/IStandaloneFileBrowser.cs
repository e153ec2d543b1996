using System;
using UnityEngine;
using UnityEngine.UI;


namespace SFB
{
    /// <summary>
    /// This is a native file dialog service with two forms: the sync calls return the selected
    /// paths directly, and the Async variants pass the paths to the callback instead.
    /// </summary>
    public interface IStandaloneFileBrowser
    {
        /// <summary>
        /// Opens the file panel.
        /// </summary>
        /// <returns>The file panel. Zero length array if the user cancels. Never null.</returns>
        /// <param name="title">Title.</param>
        /// <param name="directory">Directory.</param>
        /// <param name="extensions">Extensions.</param>
        /// <param name="multiselect">If set to <c>true</c> multiselect.</param>
        string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect);

        /// <summary>
        /// Like OpenFilePanel, but it returns folder paths instead of files.
        /// </summary>
        string[] OpenFolderPanel(string title, string directory, bool multiselect);

        /// <summary>
        /// Returns a single path rather than an array.
        /// </summary>
        string SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions);

        /// <summary>
        /// The callback receives the same array that OpenFilePanel would return.
        /// </summary>
        void OpenFilePanelAsync(string title, string directory, ExtensionFilter[] extensions, bool multiselect, System.Action<string[]> cb);

        void OpenFolderPanelAsync(string title, string directory, bool multiselect, System.Action<string[]> cb);

        void SaveFilePanelAsync(string title, string directory, string defaultName, ExtensionFilter[] extensions, System.Action<string> cb);
    }
}
