/*
 * Holds a camera id, field of view, position and rotation, plus the variant ids they apply to.
 */
using Lorneren.Bikes.View.Components.Cameras;
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.Bikes.Model.VO
{
	public class USPCameraVO
	{
		public List<string> VariantIDs { get; set; }
		public string CameraID { get; set; }
		public float Fov { get; set; }
		public Vector3 Position { get; set; }
		public Vector3 Rotation { get; set; }
	}
}
