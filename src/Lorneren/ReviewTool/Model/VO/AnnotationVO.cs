using System;
using UnityEngine;

namespace Lorneren.ReviewTool.Model.VO
{
	/// <summary>
	/// A review comment on a session item. Read from the server, itemID is the status _id and the
	/// images are URLs; made in the annotation dialog, it carries the textures to upload.
	/// </summary>
	public class AnnotationVO
	{
		public string uuid;
		public string user;
		public DateTime date;

		public string itemID;
		public string sessionItemID;

		public Vector3 cameraPosition;
		public Vector3 cameraRotation;
		public float cameraFOV;

		public Texture2D annotatedImage;
		public Texture2D referenceImage;
		public string annotatedImageUrl;
		public string referenceImageUrl;

		public string comments;
		public string sessionItemStatus;
	}
}
