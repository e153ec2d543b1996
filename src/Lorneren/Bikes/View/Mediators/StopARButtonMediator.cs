/*
 * Shows the AR stop button only while the application is in the AR state. A click announces
 * AR_STOPPING and then asks for the previous state. The resulting APPLICATION_STATE_CHANGED hides
 * the button again unless that state is AR.
 */
using System.Collections.Generic;
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Enums;
using Alsanex.UnityLib.UI;
using PureMVC.Interfaces;
using UnityEngine;

namespace Lorneren.Bikes.View.Mediators
{
	public class StopARButtonMediator : BaseMediator
	{
		//--------------------------------------------------------------------------  
		//  
		//  CONSTANTS  
		//  
		//--------------------------------------------------------------------------  
		
		public const string NAME = "StopARButtonMediator";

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
			get { return new List<string> { Notes.APPLICATION_STATE_CHANGED }; }
		}
		
		//--------------------------------------------------------------------------  
		//  
		//  CONSTRUCTOR  
		//  
		//--------------------------------------------------------------------------  
		
		public StopARButtonMediator(FadeButton aButton)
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
			
			Button.onClick.AddListener(HandleClick);
			
			// Applies the current state without animation, so the button starts out matching it.
			HandleApplicationState(TheApplicationProxy.State, false);
		}
		
		public override void OnRemove()
		{
			if (Button != null)
			{
				Button.onClick.RemoveListener(HandleClick);
			}
		}
		
		public override void HandleNotification(INotification aNotification)
		{
			// With no view component nothing was subscribed, and notifications are ignored.
			if (Button == null)
			{
				return;
			}

			switch (aNotification.Name)
			{
				case Notes.APPLICATION_STATE_CHANGED:
					HandleApplicationState((ApplicationState) aNotification.Body);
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
			// The flag is true only in AR, so a single call covers both entering and leaving AR.
			Button.Show(aState == ApplicationState.AR, aAnimated);
		}
		
		//--------------------------------------------------------------------------  
		//  
		//  EVENT HANDLERS  
		//  
		//--------------------------------------------------------------------------  
		
		private void HandleClick()
		{
			// AR_STOPPING goes out first, so its observers run before the state change is
			// broadcast; PureMVC delivers notifications synchronously.
			SendNotification(Notes.AR_STOPPING);
			// Leaves AR for the state reported by GetLastState rather than a fixed state.
			SendNotification(Notes.SET_APPLICATION_STATE, TheApplicationProxy.GetLastState());
		}
	}
}
