/*
 * Plain serializable shapes for a session's attached files. SessionFileVO describes one file with
 * its name, type, path and data, all as strings. SessionDataFilesVO and SessionDataVO each wrap an
 * array of these, have identical layouts, and leave the array null when built without arguments.
 */
using System;

namespace Lorneren.ReviewTool.Model.VO
{
	[System.Serializable]
	public class SessionFileVO
	{
		public string fileName = string.Empty;
		public string fileType = string.Empty;
		public string filePath = string.Empty;
		public string data = string.Empty;

		/// <summary>
		/// Resets every field to an empty string, matching the initializers, so a default instance
		/// never holds null strings.
		/// </summary>
		public SessionFileVO ()
		{
			fileName 	= string.Empty;
			fileType 	= string.Empty;
			filePath 	= string.Empty;
			data 		= string.Empty;
		}

		public SessionFileVO ( string fileName, string filetype, string filePath, string data)
		{
			// Stores the arguments as given, so a null argument stays null.
			this.fileName   = fileName;
			this.fileType 	= filetype;
			this.filePath	= filePath;
			this.data 		= data;
		}

    }

    [Serializable]
    public class SessionDataFilesVO
    {
        public SessionFileVO[] files;

        public SessionDataFilesVO()
        {
            files = null;
        }

        public SessionDataFilesVO(SessionFileVO[] files)
        {
            this.files = files;
        }
    }

    [System.Serializable]
	public class SessionDataVO
	{
		public SessionFileVO[] files;

        public SessionDataVO()
        {
            files = null;
        }

        public SessionDataVO(SessionFileVO[] files)
        {
            this.files = files;
        }
    }
}
