/*
 * Lays out filter option chips, cloned from a template, in rows that run left to right and wrap.
 * It also reports a vertical offset for placing controls beneath the chips. Populate first calls
 * Dispose to destroy the previous chips. It then creates one chip per option, keeps it in
 * _Options, and wires its "Border" button to send the option's Value through OnClick. After
 * layout, it sizes the content, turns on scrolling only when the rows pass a fixed depth, and
 * sizes this view to match.
 */
using System.Collections.Generic;
using Lorneren.Bikes.Model;
using Lorneren.Bikes.View.Components;
using Alsanex.UnityLib;
using Alsanex.UnityLib.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{
	public class AccessoryCatalogueFilterOptionsView:BaseFadeTransitionBehavior
	{
		public delegate void OnButtonClickType( string id );
		//=====================================//
		//  PUBLIC VARIABLES & ACCESSORS
		//=====================================//

		public OnButtonClickType OnClick;

		public GameObject OptionTemplate;

		public ScrollRect ScrollRect;

		public Transform Content;
		
		/// <summary>
		/// During layout this holds the bottom edge of the last row as a negative y. Afterwards it
		/// is clamped and shifted up by one item height.
		/// </summary>
		protected float _OffsetHeight;
		public float OffsetHeight { get { return this._OffsetHeight; } }

		//=====================================//
		//  OVERRIDE METHODS
		//=====================================//

		public void Populate(List<FilterOption> aOptions)
		{
			Dispose();

			if (OptionTemplate)
			{
				int theStartX = 16;
				// Each chip's width is the ceiling of its text width plus 64 plus the 16 start
				// margin.
				int thePadding = 16 + 48;

				Vector2 thePos = new Vector2(theStartX, 0);

				RectTransform rt = Content.transform as RectTransform;
				RectTransform view = transform as RectTransform;

				float theItemHeight = 0;
				float theWidth = rt.rect.width + 5;
				// Rows reaching more than 200 units down are clamped to this depth and made
				// scrollable.
				float theTreshold = -200;
				
				this._OffsetHeight = 0;

				foreach (FilterOption theOption in aOptions)
				{
					GameObject theGO = GameObject.Instantiate(OptionTemplate, Content);
					
					if (theGO)
					{
						theGO.name = theOption.Value;

						// The foreach variable is a fresh one on each pass, so each chip's
						// listener sends its own option's Value.
						theGO.transform.Find("Border").GetComponent<Button>().onClick.AddListener(() => {
							this.HandleButtonClick(theOption.Value);
						});

						Text theText = theGO.GetComponent<Text>();
						theText.text = theOption.Label;
						RectTransform itemRt = theGO.transform as RectTransform;
						theItemHeight =	itemRt.rect.height;

						float theTextWidth = Mathf.Ceil(theText.preferredWidth + thePadding + theStartX);
						
						float theX = thePos.x;
						float theY = thePos.y;
						
						// This wraps to a new row when the chip would pass the content width.
						// Example: width 400, x 300 and chip 120 give 420, which is more than 400.
						// So x resets to 16 and y moves from 0 to ceil(0 - 40 - 16) = -56 for a
						// 40-high item.
						if ((theTextWidth + theX) > theWidth) 
						{
							theX = theStartX;
							theY = Mathf.Ceil(thePos.y - theItemHeight - theStartX);
						}
						
						// Rewritten for every chip, so it ends at the last row's bottom. For
						// example, y -56 and height 40 give -96.
						this._OffsetHeight = theY - theItemHeight;

						itemRt.anchoredPosition = new Vector2(theX, theY);
						
						thePos = new Vector2(theX + theTextWidth, theY);
						
						this._Options.Add(theGO);
					}						
				}
				
				// The content height becomes the positive depth of all rows, 96 in the example.
				rt.sizeDelta = new Vector2(rt.sizeDelta.x, -this._OffsetHeight);

				// Example: -96 is not below -200, so scrolling stays off. A depth of -260 is
				// clamped to -200 and scrolling turns on.
				if (this._OffsetHeight < theTreshold)
				{
					this._OffsetHeight = theTreshold;
					this.ScrollRect.enabled = true;
				}
				else
				{
					this.ScrollRect.enabled = false;
				}
				
				view.sizeDelta = new Vector2(view.sizeDelta.x, -this._OffsetHeight);
				
				// Shifts the offset up by one row, so -96 becomes -56. With a single row, 0 - 40 +
				// 40 gives 0. With no options, every value stays 0.
				this._OffsetHeight += theItemHeight;
			}
		}

		public void Dispose()
		{
			foreach (GameObject theGo in this._Options)
			{
				theGo.transform.Find("Border").GetComponent<Button>().onClick.RemoveAllListeners();
				// Unity's Destroy would wait until the end of the frame. Destroying immediately
				// keeps old chips from sitting under Content beside the new ones that Populate
				// creates in the same call.
				DestroyImmediate(theGo);
			}
			
			this._Options.Clear();
		}
		
		public override void Show(float aDuration = 0.2F, float aStartDelay = 0)
		{
			base.Show(aDuration, aStartDelay);
		}
		
		public override void Hide(float aDuration = 0.2F, float aEndDelay = 0)
		{
			base.Hide(aDuration, aEndDelay);
		}
		//=====================================//
		//  PROTECTED VARIABLES & ACCESSORS
		//=====================================//

		protected List<GameObject> _Options = new List<GameObject>();

		//=====================================//
		//  PROTECTED METHODS
		//=====================================//

		protected void HandleButtonClick(string aName)
		{
			if (OnClick != null)
				OnClick(aName);
		}

		//=====================================//
		//  PUBLIC CLASSES
		//=====================================//

		public class FilterOption
		{
			public string Label;

			public string Value;
		}
	}
}
