/*
 * Pairs a Camera with a CameraTransform viewpoint.
 */
using Lorneren.Bikes.View.Components.Cameras;
using UnityEngine;

namespace Lorneren.Bikes.Model.VO
{
	public class ShareImageVO
	{
		public Camera Camera;
		public CameraTransform Viewpoint;
	}
}
