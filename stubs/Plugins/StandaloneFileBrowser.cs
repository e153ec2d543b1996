// Stand-in for the StandaloneFileBrowser plug-in (SFB.ExtensionFilter): the file-type filter that src/SFB's
// interface takes.
namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }
}
