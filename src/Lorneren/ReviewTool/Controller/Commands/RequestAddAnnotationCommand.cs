/*
 * Turns the annotation in the notification body into a session item status and sends it on as a
 * save request. The status carries the comment, the current user, the current session item's id
 * and a translated status. Each attached image is JPEG-encoded into a base64 data URL, and when at
 * least one image exists, the active camera's position and rotation are sent with the files.
 */
using System.Collections.Generic;
using System;
using Lorneren.Bikes.View.Components.Viewcontroller;
using Lorneren.ReviewTool.Model.Proxies;
using Lorneren.ReviewTool.Model.VO;
using Lorneren.ReviewTool.View.Mediators;
using Alsanex.UnityLib.Utilities.Logging;
using Alsanex.UnityLib.Utilities.Parsers;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Lorneren.Bikes.View.Components.Cameras;
using UnityEngine;
using Lorneren.ReviewTool.Model.Enums;

namespace Lorneren.ReviewTool.Controller.Commands
{
	public class RequestAddAnnotationCommand : SimpleCommand
	{
		public override void Execute( INotification notification )
		{
			DebugLogger.LogWarning("RequestAddAnnotationCommand");
			
			base.Execute( notification );

			AnnotationVO aVO = notification.Body as AnnotationVO;
			
			//Pass thru and create status VO, send back notification
			SendNotification("ReviewTool.RequestSaveSessionItemStatus", ConvertToStatus( aVO) );
		}

		/// <summary>
		/// Needs a non-null annotation and a current session item on the proxy, and when images are
		/// present, a registered ViewControllerMediator.
		/// </summary>
		public SessionItemStatusVO ConvertToStatus(AnnotationVO aVO)
		{
			ReviewManagementProxy theReviewManProxy	= (ReviewManagementProxy) Facade.RetrieveProxy("ReviewManagementProxy");
			
			SessionItemStatusVO convert		= new SessionItemStatusVO();
			convert.comment 				= aVO.comments;
			convert.creator 				= theReviewManProxy.GetUser();
			convert.siid 					= theReviewManProxy.CurrentSessionItem._id;
			convert.status					= theReviewManProxy.TranslateSessionItemStatus(aVO.sessionItemStatus);

			List<SessionItemStatusFileVO> theFiles = new List<SessionItemStatusFileVO>();
			if (aVO.annotatedImage != null)
			{
			    theFiles.Add(CreateFileVO(aVO.annotatedImage, "screenshot"));   
			}
			if (aVO.referenceImage != null)
			{
				theFiles.Add(CreateFileVO(aVO.referenceImage, "referenceImage"));   
			}
			
			// Camera data is attached only together with files; with no images, data stays unset.
			if (theFiles.Count > 0)
			{
				ViewController theVC = ((Facade.RetrieveMediator( "ViewControllerMediator" ) as ViewControllerMediator).ViewComponent as ViewController);
				CameraTransform theCameraTransform = theVC.ActiveCameraTransform;
			
				SessionItemStatusCameraDataVO cameraPositionData = new SessionItemStatusCameraDataVO();
				cameraPositionData.position						 = new List<float>(3){theCameraTransform.Position.x, theCameraTransform.Position.y, theCameraTransform.Position.z}.ToArray();
				cameraPositionData.rotation						 = new List<float>(3){theCameraTransform.Rotation.x, theCameraTransform.Rotation.y, theCameraTransform.Rotation.z}.ToArray();
				
				convert.data 									 = new SessionItemStatusDataVO(theFiles.ToArray(), cameraPositionData);
			}
			
			return convert;
		}

		private SessionItemStatusFileVO CreateFileVO( Texture2D aTexture, string aFileType = "screenshot")
		{
			string file_format 							= "jpg";
			SessionItemStatusFileVO aFileVO 			= new SessionItemStatusFileVO();
			// Any type other than "screenshot" is named reference-image.jpg; for example,
			// "referenceImage" gives that name while fileType keeps "referenceImage".
			aFileVO.fileName							= aFileType == "screenshot" ? "screenshot." + file_format : "reference-image." + file_format;
			aFileVO.fileType							= aFileType;
			// 90 is the quality on the 0 to 100 scale of Unity's EncodeToJPG, which needs a
			// readable texture.
			aFileVO.dataUrl								= "data:image/" + file_format + ";base64," + Convert.ToBase64String(aTexture.EncodeToJPG(90));
			
			return aFileVO;
		}
	}
}
