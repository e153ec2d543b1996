using System;
using System.Collections.Generic;
using System.IO;
using Lorneren.Bikes.View.Components.Viewcontroller;
using Lorneren.ReviewTool.Model.Enums;
using Lorneren.ReviewTool.Model.VO;
using Lorneren.ReviewTool.View.Components;
using PureMVC.Interfaces;
using SFB;
using UnityEngine;

namespace Lorneren.ReviewTool.View.Mediators
{
	/// <summary>
	/// Mediator for the feedback dialog of a reject or approve-with-changes decision. It shows the
	/// item with a screenshot of the scene, lets the user pick a reference image from disk, and sends
	/// the comment and images as an annotation with the decision held in AnnotationsProxy.CurrentStatus.
	/// </summary>
	public class AnnotationMediator : BaseMediator
	{
		public new const string NAME = "AnnotationMediator";

		private SessionItem _SessionItem;
		private Texture2D _Screenshot;
		private Texture2D _ReferenceImage;

		public AnnotationViewComponent View
		{
			get { return ViewComponent as AnnotationViewComponent; }
		}

		public override IEnumerable<string> ListNotificationInterests
		{
			get
			{
				return new List<string>(base.ListNotificationInterests)
				{
					ApplicationNotifications.ShowAnnotationsDialog,
					ApplicationNotifications.AnnotationCreated
				};
			}
		}

		public AnnotationMediator(AnnotationViewComponent aView) : base(NAME, aView)
		{
		}

		public override void OnRegister()
		{
			HideView();
			View.OnSend += View_OnSend;
			View.OnCancel += View_OnCancel;
			View.OnPickReference += View_OnPickReference;
		}

		public override void HandleNotification(INotification aNotification)
		{
			base.HandleNotification(aNotification);

			switch (aNotification.Name)
			{
				case ApplicationNotifications.ShowAnnotationsDialog:
					ShowAnnotationDialog((SessionItem)aNotification.Body);
					break;

				case ApplicationNotifications.AnnotationCreated:
					// Sent once the server has answered, with or without an annotation.
					SendNotification(ApplicationNotifications.HideActivityIndicator, NAME);
					break;
			}
		}

		/// <summary>
		/// The dialog belongs to the item on the review screen, so any state change closes it.
		/// </summary>
		public override void HandleStateChanged(ApplicationState aState)
		{
			HideView();
		}

		private void ShowAnnotationDialog(SessionItem aSessionItem)
		{
			_SessionItem = aSessionItem;
			_Screenshot = CaptureScene();
			_ReferenceImage = null;

			View.SetContent(aSessionItem.title, TheAnnotationsProxy.CurrentStatus, _Screenshot);
			ShowView();
		}

		/// <summary>
		/// Copies what the view controller renders now into a texture of the same size.
		/// </summary>
		private Texture2D CaptureScene()
		{
			ViewController theVC = (Facade.RetrieveMediator(ViewControllerMediator.NAME) as ViewControllerMediator).ViewComponent as ViewController;
			RenderTexture theScene = theVC.SceneTexture;

			Texture2D theShot = new Texture2D(theScene.width, theScene.height);
			RenderTexture.active = theScene;
			theShot.ReadPixels(new Rect(0, 0, theScene.width, theScene.height), 0, 0);
			theShot.Apply();
			RenderTexture.active = null;

			return theShot;
		}

		/// <summary>
		/// A comment is required: without one the server keeps the decision but no feedback.
		/// </summary>
		private void View_OnSend(string aComment)
		{
			if (string.IsNullOrEmpty(aComment))
			{
				SendNotification(ApplicationNotifications.ShowDialog, new DialogVO()
				{
					Title = TitleStrings.FEEDBACK,
					Body = BodyStrings.EMPTY_COMMENT,
					Btn1Active = true,
					Btn1Label = ButtonStrings.OK
				});
				return;
			}

			HideView();
			SendNotification(ApplicationNotifications.ShowActivityIndicator, NAME);
			SendNotification(ApplicationNotifications.RequestAddAnnotation, new AnnotationVO()
			{
				uuid = Guid.NewGuid().ToString(),
				user = TheReviewManagementProxy.GetUser().fullName,
				date = DateTime.Now,
				sessionItemID = _SessionItem._id,
				comments = aComment,
				sessionItemStatus = TheAnnotationsProxy.CurrentStatus,
				annotatedImage = _Screenshot,
				referenceImage = _ReferenceImage
			});
		}

		/// <summary>
		/// Opens the file dialog; a cancelled dialog keeps the image picked before, if any.
		/// </summary>
		private void View_OnPickReference()
		{
			string[] thePaths = StandaloneFileBrowser.OpenFilePanel("Reference image", "", new[] { new ExtensionFilter("Image", "jpg", "jpeg", "png") }, false);
			if (thePaths.Length == 0)
			{
				return;
			}

			_ReferenceImage = new Texture2D(2, 2);
			_ReferenceImage.LoadImage(File.ReadAllBytes(thePaths[0]));
			View.SetReferenceImage(_ReferenceImage);
		}

		/// <summary>
		/// Cancelling drops the pending decision, as the No of the change warning does.
		/// </summary>
		private void View_OnCancel()
		{
			HideView();
			TheAnnotationsProxy.CurrentStatus = "";
		}
	}
}
