/*
 * Captures a camera image, shows it in the share dialog, and passes it as JPEG bytes to whichever
 * share channel the user picks. SHOW_SHARE_DIALOG runs TakeScreenShot. That method hides a scene
 * overlay, renders the camera into a temporary render texture, adds an optional post effect and
 * logo, and reads the result into a Texture2D. The mediator owns that texture through the Texture
 * property, which destroys the previous texture on every change and resets the lazily encoded
 * ImageData. Closing goes through HIDE_SHARE_DIALOG, and the texture is freed only when the dialog
 * reports Hidden.
 */
using System;
using System.Collections.Generic;
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.View.Components;
using Lorneren.Bikes.View.Components.Cameras;
using PureMVC.Interfaces;
using UnityEngine;

namespace Lorneren.Bikes.View.Mediators
{
	public class ShareDialogMediator : BaseMediator
	{

		//--------------------------------------------------------------------------  
		//  
		//  CONSTANTS  
		//  
		//--------------------------------------------------------------------------  

		public const string NAME = "ShareDialogMediator";
		
		//--------------------------------------------------------------------------  
		//  
		//  VARIABLES  
		//  
		//--------------------------------------------------------------------------  


		private Texture2D _Texture;
		
		/// <summary>
		/// JPEG of _Texture, filled on the first read of ImageData and cleared when Texture
		/// changes. A screenshot is encoded at most once, however many share buttons are pressed.
		/// </summary>
		private byte[] _ImageData;

		//--------------------------------------------------------------------------  
		//  
		//  PROPERTIES  
		//  
		//--------------------------------------------------------------------------  

		public ShareDialog ShareDialog
		{
			get { return ViewComponent as ShareDialog; }
		}

		public override IEnumerable<string> ListNotificationInterests
		{
			get { return new List<string> { Notes.SHOW_SHARE_DIALOG, Notes.HIDE_SHARE_DIALOG }; }
		}
		
		//--------------------------------------------------------------------------  
		//  
		//  CONSTRUCTOR  
		//  
		//--------------------------------------------------------------------------  

		public ShareDialogMediator(ShareDialog aShareDialog)
			: base(NAME, aShareDialog)
		{ 
			
		}
		
		//--------------------------------------------------------------------------  
		//  
		//  PUBLIC METHODS  
		//  
		//--------------------------------------------------------------------------  

		public override void OnRegister()
		{
			// With no view component nothing is subscribed, so dialog events never reach this
			// mediator.
			if (ShareDialog == null)
			{
				Debug.LogWarning("No ShareDialog assigned.");
				return;
			}

			ShareDialog.Close += HandleClose;
			ShareDialog.Hidden += HandleHidden;
			ShareDialog.ShareEmail += HandleShareEmail;
			ShareDialog.ShareFacebook += HandleShareFacebook;
			ShareDialog.ShareTwitter += HandleShareTwitter;
			ShareDialog.SaveToLibrary += HandleSaveToLibrary;
			ShareDialog.ShareWhatsapp += HandleShareWhatsapp;
            ShareDialog.ShareDefaultapp += HandleShareDefaultapp;

			SendNotification(Notes.REGISTER_TEXT, new TextVO("APP_SHARE_SHARE", ShareDialog.Title, true));
		}
		
		public override void HandleNotification(INotification aNotification)
		{
			switch (aNotification.Name)
			{
				case Notes.SHOW_SHARE_DIALOG:
					TheAnalyticsProxy.LogPage("SCREEN_SHARE");
					// Assigning the new screenshot destroys the previous one. A failed capture
					// yields null, and the dialog stays closed.
					Texture = TakeScreenShot((ShareImageVO) aNotification.Body);
					if (Texture != null)
					{
						ShareDialog.gameObject.SetActive(true);
						ShareDialog.Texture = Texture;
						SetShareButtonVisibility();
						ShareDialog.Show(0.3f);
						// The AR UI stays hidden while the dialog is up; HIDE_SHARE_DIALOG shows
						// it again.
						TheARProxy.HideUI();
					}
					break;
				
				case Notes.HIDE_SHARE_DIALOG:
					TheAnalyticsProxy.LogPage(AnalyticsProxy.GetScreenName());
					// The screenshot is not freed here but in HandleHidden, so the dialog keeps
					// its texture while it hides.
					ShareDialog.Hide(0.3f);
					TheARProxy.ShowUI();					
					break;
			}
		}
		
		//--------------------------------------------------------------------------  
		//  
		//  PROTECTED METHODS  
		//  
		//--------------------------------------------------------------------------  

		
		//--------------------------------------------------------------------------  
		//  
		//  PRIVATE METHODS  
		//  
		//--------------------------------------------------------------------------  




		private byte[] ImageData
		{
			get
			{
				// Encodes at quality 100 only when a texture exists and no bytes are cached.
				// Without a texture the result stays null, and the share handlers pass that null
				// on.
				if (_ImageData == null && _Texture != null)
				{
					_ImageData = _Texture.EncodeToJPG(100);
				}

				return _ImageData;
			}
			set { _ImageData = value; }
		}

		private Texture2D Texture
		{
			get { return _Texture; }
			set
			{
				// Re-assigning the current texture is ignored, so a texture still in use is not
				// destroyed.
				if (_Texture != value)
				{
					if (_Texture != null)
					{
						UnityEngine.Object.Destroy(_Texture);
					}

					// The cached bytes belong to the old texture. Without this reset, the next
					// share would send the previous screenshot.
					ImageData = null;
					_Texture = value;
				}
			}
		}
		
		public Texture2D TakeScreenShot(ShareImageVO aParams)
		{
			//deactivate Overlays before making screenshot
			Canvas overlaysCanvas = GameObject.Find("SceneImageCanvas").GetComponent<Canvas>();
			// Hidden for the capture so it is left out of the image, then reactivated at the end
			// and on the missing-camera path.
			Transform overlays = overlaysCanvas.transform.Find("SceneContainer/SceneImage");
			overlays.gameObject.SetActive(false);
			
			// bugfix: switch to camera rendermode
			if (TheApplicationProxy.State != ApplicationState.ConfiguratorDesktop)
			{
				// Outside the desktop configurator, the canvas renders through ExploreRenderCamera
				// during the capture and returns to screen-space overlay afterwards.
				overlaysCanvas.renderMode = RenderMode.ScreenSpaceCamera;
				overlaysCanvas.worldCamera = GameObject.Find("ExploreRenderCamera").GetComponent<Camera>();
			}

			Camera camera = aParams.Camera;

			if (camera == null)
			{
				Debug.LogWarning("No camera provided.");
				// The overlays and the canvas render mode are restored before this early return.
				if (TheApplicationProxy.State != ApplicationState.ConfiguratorDesktop)
				{
					overlaysCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
				}
				overlays.gameObject.SetActive(true);
				return null;
			}

			CameraTransform preScreenshotCameraTransform = null;

			// The viewpoint moves the camera only for this capture: the current transform is
			// copied first and applied back after the pixels are read.
			if (aParams.Viewpoint != null)
			{
				preScreenshotCameraTransform = new CameraTransform();
				preScreenshotCameraTransform.CopyFrom(camera);
				aParams.Viewpoint.ApplyTo(camera, true);
			}

			int textureWidth = Screen.width;
			int textureHeight = Screen.height;

			// constrain resolution to something not greater than 2048 ==> minimize memory
			if (textureWidth > 2048)
			{
				// Height is scaled by the same factor and rounded up to keep the aspect ratio:
				// 2560x1440 becomes 2048 by ceil(1440 * 0.8) = 1152.
				textureHeight = Mathf.CeilToInt(textureHeight * (2048f / textureWidth));
				textureWidth = 2048;
			}

			if (textureHeight > 2048)
			{
				// This runs after the width check, so tall screens are limited too: 1536x2732
				// becomes ceil(1536 * 2048 / 2732) = 1152 by 2048. Together the two checks keep
				// each side at 2048 or less.
				textureWidth = Mathf.CeilToInt(textureWidth * (2048f / textureHeight));
				textureHeight = 2048;
			}

			RenderTexture sceneTexture = RenderTexture.GetTemporary(textureWidth, textureHeight, 24, RenderTextureFormat.ARGB32);

			if (!sceneTexture.IsCreated())
			{
				// If creation fails, the texture is released and null is returned, which keeps the
				// dialog closed.
				if (!sceneTexture.Create())
				{
					RenderTexture.ReleaseTemporary(sceneTexture);
					return null;
				}
			}

			RenderTexture originalTargetTexture = camera.targetTexture;

			camera.targetTexture = sceneTexture;
			// The camera takes its aspect from the new target. The original target is restored
			// right after the single Render call.
			camera.ResetAspect();

			camera.Render();

			camera.targetTexture = originalTargetTexture;

			Material postEffectMaterial = ShareDialog.PostEffectMaterial;

			if (postEffectMaterial != null)
			{
				// Works on a copy so setting the texel size leaves the shared material untouched;
				// the copy is destroyed after the blit.
				Material dynamicPostEffectMaterial = new Material(postEffectMaterial);

				dynamicPostEffectMaterial.SetVector("_SceneTex_TexelSize", new Vector4(1f / textureWidth, 1f / textureHeight));

				RenderTexture finalSceneTexture = RenderTexture.GetTemporary(textureWidth, textureHeight, 0, RenderTextureFormat.ARGB32);

				Graphics.Blit(sceneTexture, finalSceneTexture, dynamicPostEffectMaterial);

				// The unprocessed texture is released and replaced by the blit result, so only one
				// temporary texture is left to release at the end.
				RenderTexture.ReleaseTemporary(sceneTexture);

				sceneTexture = finalSceneTexture;

				UnityEngine.Object.Destroy(dynamicPostEffectMaterial);
			}

			// Both the logo drawing and ReadPixels act on the active render texture, so it must be
			// set before either.
			RenderTexture.active = sceneTexture;

			Texture2D logo = ShareDialog.Logo;

			if (logo != null)
			{
				// The logo is 20% of the capture height and keeps its own aspect: a 400x200 logo
				// on a 1152-high capture is 230.4 high and 460.8 wide.
				float height = textureHeight * 0.2f;
				float width = height * (((float) logo.width) / logo.height);
				const float VERTICAL_OFFSET = 20f;
				const float HORIZONTAL_OFFSET = 40f;

				GL.PushMatrix();
				// With top at 0 and bottom at textureHeight, the rect sits 40 pixels from the left
				// edge and 20 from the top.
				GL.LoadPixelMatrix(0, textureWidth, textureHeight, 0);

				Graphics.DrawTexture(new Rect(HORIZONTAL_OFFSET, VERTICAL_OFFSET, width, height), logo);

				GL.PopMatrix();
			}

			Texture2D screenshot = new Texture2D(textureWidth, textureHeight, TextureFormat.RGB24, false);
			screenshot.wrapMode = TextureWrapMode.Clamp;

			screenshot.ReadPixels(new Rect(0, 0, textureWidth, textureHeight), 0, 0);
			// Apply uploads the read pixels to the GPU so the dialog can display them.
			screenshot.Apply();

			RenderTexture.active = null;
			RenderTexture.ReleaseTemporary(sceneTexture);

			if (preScreenshotCameraTransform != null)
			{
				preScreenshotCameraTransform.ApplyTo(camera);
			}

			// bugfix: switch back to screen rendermode
			if (TheApplicationProxy.State != ApplicationState.ConfiguratorDesktop)
			{
				overlaysCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
			}
            
			overlays.gameObject.SetActive(true);

			return screenshot;
		}

		private void SetShareButtonVisibility()
		{
            // All six buttons are listed, so every share option appears each time the dialog
            // opens.
            List<string> visibleButtons = new List<string>();
            visibleButtons.Add("DefaultappButton");
			visibleButtons.Add("EmailButton");
			visibleButtons.Add("TwitterButton");
			visibleButtons.Add("FacebookButton");
			visibleButtons.Add("WhatsappButton");
			visibleButtons.Add("PhotoLibraryButton");
			ShareDialog.SetVisibleButtons(visibleButtons);
		}
		
		private string GetShareLabelPrefix()
		{
			// Returns "PhotoShare" in the desktop configurator and "ShareBike" in every other
			// state. The handlers append a channel name, for example "ShareBikeEmail".
			if (((ApplicationProxy) Facade.RetrieveProxy(Lorneren.Bikes.Model.Proxies.ApplicationProxy.NAME)).State != ApplicationState.ConfiguratorDesktop)
			{
				return "ShareBike";
			}

			return "PhotoShare";
		}
		
		//--------------------------------------------------------------------------  
		//  
		//  EVENT HANDLERS  
		//  
		//--------------------------------------------------------------------------  




		
		private void HandleClose(object aSender, EventArgs aEventArgs)
		{
			// Closing goes through the notification rather than hiding directly, so it runs the
			// same analytics, hide and AR UI steps as any other HIDE_SHARE_DIALOG.
			SendNotification(Notes.HIDE_SHARE_DIALOG);
		}
		
		private void HandleHidden(object aSender, EventArgs aEventArgs)
		{
			// Runs on the dialog's Hidden event. Setting null destroys the screenshot and drops
			// its JPEG bytes.
			Texture = null;
		}
		
		private void HandleShareEmail(object aSender, EventArgs aEventArgs)
		{
			AnalyticsProxy.TrackEvent("Configurator", GetShareLabelPrefix() + "Email", AnalyticsProxy.GetVariantName());
			// The first share of a screenshot triggers the JPEG encoding when it reads ImageData;
			// the other share handlers reuse the cached array.
			SendNotification(Notes.SHARE_IMAGE_BY_EMAIL, ImageData);
		}
		
		private void HandleShareFacebook(object aSender, EventArgs aEventArgs)
		{			
			AnalyticsProxy.TrackEvent("Configurator", GetShareLabelPrefix() + "Facebook", AnalyticsProxy.GetVariantName());
			SendNotification(Notes.SHARE_IMAGE_ON_FACEBOOK, ImageData);
		}
		
		private void HandleShareTwitter(object aSender, EventArgs aEventArgs)
		{
			AnalyticsProxy.TrackEvent("Configurator", GetShareLabelPrefix() + "Twitter", AnalyticsProxy.GetVariantName());
			SendNotification(Notes.SHARE_IMAGE_ON_TWITTER, ImageData);
		}
		
		private void HandleSaveToLibrary(object aSender, EventArgs aEventArgs)
		{
			AnalyticsProxy.TrackEvent("Configurator", GetShareLabelPrefix() + "Save", AnalyticsProxy.GetVariantName());
			SendNotification(Notes.SAVE_IMAGE_TO_PHOTO_LIBRARY, ImageData);
		}

		private void HandleShareWhatsapp(object aSender, EventArgs aEventArgs)
		{
			AnalyticsProxy.TrackEvent("Configurator", GetShareLabelPrefix() + "Whatsapp", AnalyticsProxy.GetVariantName());
			SendNotification(Notes.SHARE_IMAGE_ON_WHATSAPP, ImageData);
		}

        private void HandleShareDefaultapp(object aSender, EventArgs aEventArgs)
		{
			AnalyticsProxy.TrackEvent("Configurator", GetShareLabelPrefix() + "Defaultapp", AnalyticsProxy.GetVariantName());
			SendNotification(Notes.SHARE_IMAGE_ON_DEFAULTAPP, ImageData);
		}


	}
}
