/*
 * Keeps the AR start button's visibility and interactivity in step with application state and AR
 * lifecycle notifications. In kiosk mode the button is hidden once at registration, and later
 * state changes leave it hidden. A click asks for the Android camera permission when needed and
 * sends SHOW_AR once that permission is granted.
 */
using System.Collections.Generic;
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Enums;
using Alsanex.UnityLib.UI;
using PureMVC.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Mediators
{
	/// <summary>
	/// Mediates the button that starts AR; hidden in kiosk mode, in the desktop configurator and
	/// in model selection.
	/// </summary>
	public class StartARButtonMediator : BaseMediator
	{
		//--------------------------------------------------------------------------  
		//  
		//  CONSTANTS  
		//  
		//--------------------------------------------------------------------------  
		
		public const string NAME = "StartARButtonMediator";
		
		//--------------------------------------------------------------------------  
		//  
		//  PROPERTIES  
		//  
		//--------------------------------------------------------------------------  
		
		public FadeButton Button
		{
			get { return ViewComponent as FadeButton; }
		}

		public override IEnumerable<string> ListNotificationInterests
		{
			get { return new List<string> { Notes.APPLICATION_STATE_CHANGED, Notes.AR_FAILED, Notes.AR_STARTING, Notes.AR_STOPPED }; }
		}
		
		//--------------------------------------------------------------------------  
		//  
		//  CONSTRUCTOR  
		//  
		//--------------------------------------------------------------------------  
		
		public StartARButtonMediator(Button aButton)
			: base(NAME, aButton)
		{ 
			
		}
		
		//--------------------------------------------------------------------------  
		//  
		//  PUBLIC METHODS  
		//  
		//--------------------------------------------------------------------------  
		
		public override void OnRegister()
		{
			if (Button == null)
			{
				Debug.LogWarning("No button assigned.");
				return;
			}


			if (TheLocalizationProxy.KioskMode)
			{
				// No click listener is added in kiosk mode, so the hidden button cannot start AR.
				Button.Hide();
			}
			else
			{
				Button.onClick.AddListener(HandleClick);
				// Sets the initial visibility from the current state without animation.
				HandleApplicationState(TheApplicationProxy.State, false);
			}
		}
		
		public override void OnRemove()
		{
			if (Button != null)
			{
				// Removes the handler added in OnRegister; in kiosk mode none was added, and
				// removing it is then a no-op.
				Button.onClick.RemoveListener(HandleClick);
			}
		}
		
		public override void HandleNotification(INotification aNotification)
		{
			if (Button == null)
			{
				return;
			}

			switch (aNotification.Name)
			{
				case Notes.APPLICATION_STATE_CHANGED:
					// The body is unboxed to ApplicationState, so it must carry that enum.
					HandleApplicationState((ApplicationState) aNotification.Body);
					break;
				
				case Notes.AR_STARTING:
					// Disabled while AR starts so further clicks cannot send SHOW_AR again;
					// AR_FAILED or AR_STOPPED enables it.
					Button.interactable = false;
					break;
				
				case Notes.AR_FAILED:
				case Notes.AR_STOPPED:
					Button.interactable = true;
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

		private void HandleApplicationState(ApplicationState aState, bool aAnimated = true)
		{
			// Checked again because state notifications keep arriving in kiosk mode.
			if (!TheLocalizationProxy.KioskMode)
			{
				// Visible in every state except ConfiguratorDesktop and Models.
				Button.Show(aState != ApplicationState.ConfiguratorDesktop && aState != ApplicationState.Models, aAnimated);
			}
		}
		
		//--------------------------------------------------------------------------  
		//  
		//  EVENT HANDLERS  
		//  
		//--------------------------------------------------------------------------  

		private void HandleClick()
		{			
			if (!UniAndroidPermission.IsPermitted(AndroidPermission.CAMERA))
			{				
				// SHOW_AR is sent only from the grant callback; the empty denial callback leaves
				// everything as it was.
				UniAndroidPermission.RequestPremission(AndroidPermission.CAMERA, ()=>
				{
					this.SendNotification(Notes.SHOW_AR);
				}, () => { });
				
				// Returning here keeps SHOW_AR from being sent before the permission request is
				// answered.
				return;
			}

			Debug.Log("SendNotification(LornerenBikesNotes.START_AR);");
			SendNotification(Notes.SHOW_AR);
		}
	}
}
