/*
 * Shows and hides the terms panel on SHOW_TERMS and HIDE_TERMS and fills its two body text
 * components with the localized terms. The text is refreshed on each LANGUAGE_LOADED and again
 * every time the panel is shown. Text of 15000 characters or more is split at a line break, with
 * the remainder going to the second component.
 */
using System.Collections.Generic;
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.View.Components;
using Alsanex.UnityLib.UI;
using PureMVC.Interfaces;
using UnityEngine;

namespace Lorneren.Bikes.View.Mediators
{
	public class TermsPanelMediator : BaseMediator
	{
		//--------------------------------------------------------------------------  
		//  
		//  CONSTANTS  
		//  
		//--------------------------------------------------------------------------  
		
		public const string NAME = "TermsPanelMediator";

		//--------------------------------------------------------------------------  
		//  
		//  PROPERTIES  
		//  
		//--------------------------------------------------------------------------  
		
		public TermsPanel TermsPanelView
		{
			get { return ViewComponent as TermsPanel; }
		}

		public override IEnumerable<string> ListNotificationInterests
		{
			get { return new List<string> { Notes.SHOW_TERMS, Notes.HIDE_TERMS, Notes.LANGUAGE_LOADED }; }
		}
		
		//--------------------------------------------------------------------------  
		//  
		//  CONSTRUCTOR  
		//  
		//--------------------------------------------------------------------------  
		
		public TermsPanelMediator(TermsPanel aTermsPanel)
			: base(NAME, aTermsPanel)
		{ 
			
		}
		
		//--------------------------------------------------------------------------  
		//  
		//  PUBLIC METHODS  
		//  
		//--------------------------------------------------------------------------  
		
		public override void OnRegister()
		{
			if (TermsPanelView == null)
			{
				Debug.LogWarning("No TermsPanel assigned.");
				return;
			}
			
			TermsPanelView.OnClick = HandleButtonClick;
			// Both arguments are zero, so the panel starts out hidden until SHOW_TERMS arrives.
			TermsPanelView.Hide(0f, 0f);

			SendNotification(Notes.REGISTER_TEXT, new TextVO("APP_T&C'S_T&C'S", TermsPanelView.titleText, true));
		}

		public override void HandleNotification(INotification aNotification)
		{
			switch (aNotification.Name)
			{
				case Notes.SHOW_TERMS:
					Show();
					break;
				
				case Notes.HIDE_TERMS:
					Hide();
					break;

				case Notes.LANGUAGE_LOADED:
					HandleLanguageLoaded();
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
		
		private void Show()
		{
			TheAnalyticsProxy.LogPage("TERMS");
			if (TermsPanelView != null)
			{
				// Reloads the text first so the panel shows the current language.
				HandleLanguageLoaded();
				TermsPanelView.Show();
			}
		}
		
		private void Hide()
		{
			if (TermsPanelView != null)
			{
				TermsPanelView.Hide();
			}
		}

		private void HandleLanguageLoaded()
		{
			if (TermsPanelView != null)
			{
				string termsAndConditions = LanguageUtilities.GetText("APP_T&C'S_FULL_T&C'S", "N/A");
				// Below 15000 characters all text goes to the first component. The second is
				// emptied so nothing from an earlier, longer text remains.
				if (termsAndConditions.Length < 15000)
				{
					// The leading line break and the three trailing ones pad the text at the top
					// and bottom.
					TermsPanelView.bodyText1.text = "\n" + termsAndConditions + "\n\n\n";
					TermsPanelView.bodyText2.text = "";

				}
				else
				{
					// Splits at the last line break within the first 15000 characters, so no line
					// is cut in two. The line break itself goes to neither part.
					int aSplitIndex = termsAndConditions.Substring(0, 15000).LastIndexOf("\n");

					TermsPanelView.bodyText1.text = "\n" + termsAndConditions.Substring(0, aSplitIndex);
					// The rest after the line break, e.g. split 14990 of 20000 gives 5009 characters,
					// indices 14991 to 19999.
					string text2 = termsAndConditions.Substring(aSplitIndex+1, termsAndConditions.Length - aSplitIndex-1);
					// The trailing padding moves to the second component, which now holds the end
					// of the text.
					TermsPanelView.bodyText2.text = text2 + "\n\n\n";
				}			
				
			}
		}
		
		//--------------------------------------------------------------------------  
		//  
		//  EVENT HANDLERS  
		//  
		//--------------------------------------------------------------------------  
		
		private void HandleButtonClick(string aName)
		{
			// Other button names are ignored. Close goes through HIDE_TERMS, which comes back to
			// HandleNotification and hides the panel.
			if (aName == "CloseTerms")
			{
				SendNotification(Notes.HIDE_TERMS);
			}
		}
	}
}
