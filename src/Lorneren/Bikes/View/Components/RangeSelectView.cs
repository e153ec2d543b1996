/*
 * Builds a vertical list of range tiles from MenuItems and animates one chosen tile into an
 * expanded view that holds a sub-list. Populate clones the grid's template item for each entry,
 * hands the clones to GridView and sizes the cells through Resize, which also reruns on every
 * InputController resize event while the view is enabled. ExpandRange copies the chosen tile into
 * ExpandView and starts the ExpandItem coroutine, which slides the copy to the top and grows
 * ExpandView's container. Collapsing first hides ExpandView's grid, and HandleGridHidden then runs
 * the same coroutine in reverse. _isAnimating makes ExpandRange and clicks inside the expanded
 * view do nothing while a transition is flagged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Alsanex.UnityLib.UI;
using Alsanex.UnityLib.Input;
using Alsanex.UnityLib.Animation;
using Object = UnityEngine.Object;

namespace Lorneren.Bikes.View.Components
{
	public class RangeSelectView : BaseButtonBehavior
	{
		
		/// <summary>
		/// One tile is built per entry, in list order. Resize divides the free height by this
		/// count, so an empty list gives a non-finite cell height.
		/// </summary>
		public List<RangeSelectItem>	MenuItems = new List<RangeSelectItem>();
		public GridView					GridView;
		public RangeSelectExpandView	ExpandView;
		public GameObject				Header;
		public Text						HeaderText;
		
		protected List<GridViewItem>	_items = new List<GridViewItem>();
		/// <summary>
		/// Vertical anchored position that the expanded copy starts from and returns to; ExpandItem
		/// moves the copy from this value toward 0 as progress goes from 0 to 1.
		/// </summary>
		protected float					_originalItemPos;
	    /// <summary>
	    /// Set by CollapseRange and by ExpandItem, and cleared at the end of ExpandItem;
	    /// ExpandRange and HandleExpandedButtonClick ignore input while it is true.
	    /// </summary>
	    protected bool					_isAnimating;

		protected override void OnEnable()
		{
			base.OnEnable();

			// Subscribing here and unsubscribing in OnDisable means the grid is only resized by
			// screen changes while this view is enabled.
			InputController.Instance.Resize += OnResize;
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			InputController.Instance.Resize -= OnResize;
		}
		
		public void Populate()
		{
			// Without the list, the grid or the expand view nothing is built, and Resize and
			// InitButtons are not run either.
			if (MenuItems == null || GridView == null || ExpandView == null)
				return;
			
			List<GridViewItem> theGridItems = new List<GridViewItem>();
					
			foreach (RangeSelectItem theMenuItem in MenuItems)
			{
				// The clone's name is set to the item ID so that GridView.GetItemByName in
				// ExpandRange can find the tile again by that ID.
				GameObject theGameObject = Instantiate(GridView.gridViewItem.gameObject, GridView.transform);
				theGameObject.name = theMenuItem.ID;
				
				Image theBackgroundImage = theGameObject.transform.Find("Background").GetComponent<Image>();
				theBackgroundImage.sprite = theMenuItem.Icon;
				
				ImageScaler theImageScaler = theBackgroundImage.GetComponent<ImageScaler>();
				if (theImageScaler != null)
				{
					// Reads the sprite's texture size, so each entry needs an Icon whenever the
					// background has an ImageScaler.
					theImageScaler.targetWidth = theBackgroundImage.sprite.texture.width;
					theImageScaler.targetHeight = theBackgroundImage.sprite.texture.height;
				}
				
				theGameObject.transform.Find("Text").GetComponent<Text>().text = theMenuItem.Label.ToUpper();

				GridViewItem theItem = theGameObject.GetComponent<GridViewItem>();
				SetRangeItemState(theItem);

				// Tiles start hidden with zero duration so that GridView.Show can bring them in
				// later.
				theItem.Hide(0f, 0f);
				theGridItems.Add(theItem);
			}
			
			ExpandView.Hide(0f, 0f);
			ExpandView.OnClick = HandleExpandedButtonClick;
			
			// Automatic grid sizing is turned off because Resize sets the cell size itself, one
			// full-width cell per item.
			GridView.autoResizeGrid = false;
			GridView.Populate(theGridItems);
			
			Resize();
			
			InitButtons();
		}
		
		public void Dispose()
		{
			GridView.Dispose();
			ExpandView.Dispose();
			
			ExpandView.OnClick = HandleExpandedButtonClick;
			
			_items.Clear();
		}
		
		public void ExpandRange(string aID, List<RangeSelectExpandView.CategorySelectItem> aItems)
		{
			// Finds the tile by the ID given to it in Populate; an unknown ID, or a call during an
			// animation, leaves everything unchanged.
			GridViewItem theItem = GridView.GetItemByName(aID);
			
			if (_isAnimating == false && theItem != null)
			{
				// Create new expand view object from grid item
				ExpandView.RangeSelectItem = Object.Instantiate(theItem, ExpandView.transform, true);
				SetRangeItemState(ExpandView.RangeSelectItem, false);
				
				RectTransform theRTItem = ExpandView.RangeSelectItem.transform as RectTransform;

				// Anchoring the copy to the top edge makes its y position count from the top of
				// ExpandView, so the animation's end value of 0 places it flush with that edge.
				theRTItem.anchorMin = new Vector2(theRTItem.anchorMin.x, 1f);
				theRTItem.anchorMax = new Vector2(theRTItem.anchorMax.x, 1f);
				theRTItem.anchoredPosition = new Vector2(theRTItem.anchoredPosition.x, _originalItemPos);

				float theItemHeight = theRTItem.rect.height;
				
				RectTransform theRTContainer = ExpandView.Container.transform as RectTransform;
				// This is only a starting offset; ExpandItem overwrites the container's y with the
				// item position minus the item height on every frame.
				theRTContainer.anchoredPosition = new Vector2(theRTContainer.anchoredPosition.x, theItemHeight);
				
				// The suffix keeps the copy's name different from the source tile, which
				// GetItemByName looks up by the bare ID.
				ExpandView.RangeSelectItem.name = aID + "-expand";
				
				// Populate range select expand view
				ExpandView.MenuItems = aItems;
				ExpandView.gameObject.SetActive(true);
				
				// Records where the tapped tile sits in the grid; ExpandItem animates the copy
				// from this height up to the top.
				_originalItemPos = (theItem.transform as RectTransform).anchoredPosition.y;
				
				// Stopping by name first ensures that only one expand or collapse coroutine moves
				// the copy and the container at a time.
				StopCoroutine("ExpandItem");
				StartCoroutine("ExpandItem", true);
			}
		}
		
		public void CollapseRange()
		{
			// The flag is set before the 0.3 s grid hide starts, so clicks in the expanded view
			// are ignored during the whole collapse.
			_isAnimating = true;

			// The collapse continues in HandleGridHidden once ExpandView's grid raises Hidden at
			// the end of its hide.
			ExpandView.GridView.Hidden += HandleGridHidden;
			ExpandView.GridView.Hide(0.3f, 0f);
		}
		
		private void HandleGridHidden(object aSender, System.EventArgs aEventArgs)
		{
			// Clears the sub-list before the reverse animation shrinks the container to zero
			// height.
			ExpandView.GridView.Dispose();

			StopCoroutine("ExpandItem");
			StartCoroutine("ExpandItem", false);
		}
		
		protected override void OnHideComplete()
		{
			base.OnHideComplete();
			
			// When this view finishes hiding, any sub-list left in the expand view is cleared as
			// well.
			if (ExpandView != null && ExpandView.GridView)
			{
				ExpandView.GridView.Dispose();
			}
		}

		/// <summary>
		/// Sends the ID through HandleButtonClick after the delay, so a programmatic expand takes
		/// the same path as a tap.
		/// </summary>
		protected IEnumerator DoExpandDelay(ExpandOptions aOptions)
		{
			yield return new WaitForSeconds(aOptions.Delay);

			HandleButtonClick(aOptions.RangeID);
		} 
		
		protected IEnumerator ExpandItem(bool aExpand)
		{
			if (ExpandView.RangeSelectItem != null)
			{
				_isAnimating = true;

				// Prepare for animation
				RectTransform theRTItem = ExpandView.RangeSelectItem.transform as RectTransform;
				RectTransform theRTContainer = ExpandView.Container.transform as RectTransform;
				
				float theItemHeight = theRTItem.rect.height;
				
				float theUIScale = UICanvasScaler.GetUIScale();
				float theUIScreenHeight = Screen.height / theUIScale;
				
				float theUIHeaderHeight = Header != null ? (Header.transform as RectTransform).rect.height : 0f;
				// Example: Screen.height 1920 at UI scale 2 gives 960 units; with a 200-unit item
				// and a 100-unit header the container grows to 660.
				float theTargetContainerHeight = theUIScreenHeight - theItemHeight - theUIHeaderHeight;
				
				// Animate item and container
				float theDuration = 0.25f;
				float theTime = 0f;
				
				float theStart = aExpand ? 0f : 1f;
				float theTarget = aExpand ? 1f : 0f;
				
				while (theTime < theDuration)
				{
					// Time is eased with quadOut and then passed through SmoothStep between start
					// and target, so on a collapse the progress runs from 1 down to 0.
					float theProgress = Mathf.SmoothStep(theStart, theTarget, Easing.quadOut(theTime / theDuration));
					
					// Example: with _originalItemPos -400, item height 200 and progress 0.5, the
					// item sits at -200, the container at -400, and the container is half of its
					// target height.
					float theItemPos = _originalItemPos * (1f - theProgress);
					float theContainerPos = theItemPos - theItemHeight;
					float theContainerSize = theProgress * theTargetContainerHeight;
					
					theRTItem.anchoredPosition = new Vector2(theRTItem.anchoredPosition.x, theItemPos);
					theRTContainer.anchoredPosition = new Vector2(theRTContainer.anchoredPosition.x, theContainerPos);
					theRTContainer.sizeDelta = new Vector2(theRTContainer.sizeDelta.x, theContainerSize);
					
					yield return 0;
					theTime += Time.deltaTime;
				}
				
				// Finish
				theRTItem.anchoredPosition = new Vector2(theRTItem.anchoredPosition.x, aExpand ? 0f : _originalItemPos);
				// The loop stops on elapsed time before progress reaches its end value, so the
				// exact final positions and size are set here.
				theRTContainer.anchoredPosition = new Vector2(theRTContainer.anchoredPosition.x, -theItemHeight);
				theRTContainer.sizeDelta = new Vector2(theRTContainer.sizeDelta.x, aExpand ? theTargetContainerHeight : 0f);
				
				// Waits until the end of the frame before clearing the flag and filling or
				// clearing the expand view.
				yield return new WaitForEndOfFrame();
				
				_isAnimating = false;
				
				if (aExpand)
				{
					ExpandView.Populate();
				}
				else
				{
					ExpandView.Dispose();
				}
			}
		}
		
		public void ShowAndExpand(string aID, float aDuration = 0.3f, float aStartDelay = 0f)
		{
			StopCoroutine("DoExpandDelay");
			// The expand is timed for the start delay plus the duration, so with the defaults it
			// fires 0.3 s later, when the show has finished.
			StartCoroutine("DoExpandDelay", new ExpandOptions(aID, aStartDelay + aDuration));

			Show(aDuration, aStartDelay);
		}
		
		public override void Show(float aDuration = 0.3f, float aStartDelay = 0f)
		{
			// _FadeEnabled is set false before the base Show runs; the grid is then shown with the
			// same duration and delay.
			_FadeEnabled = false;
			
			base.Show(aDuration, aStartDelay);
			
			GridView.Show(aDuration, aStartDelay);
		}
		
		public override void Hide(float aDuration = 0.3f, float aEndDelay = 0f)
		{
			_FadeEnabled = false;
			
			// The grid starts hiding with the same timing before the base hide of this view.
			GridView.Hide(aDuration, aEndDelay);
			
			base.Hide(aDuration, aEndDelay);
		}

		private void HandleExpandedButtonClick(string aName)
		{
			if (_isAnimating)
				return;
			
			// The literal "collapse" is the name the expand view reports for its collapse control;
			// any other name is handled like a normal button.
			if (aName == "collapse")
			{
				CollapseRange();
			}
			else
			{
				HandleButtonClick(aName);
			}
		}

		protected override void HandleButtonClick(string aName)
		{
			// While a range is expanded, any button name containing "RANGE-" collapses the open
			// range instead of reaching the base handler.
			if (ExpandView.RangeSelectItem != null && aName.IndexOf("RANGE-") != -1)
			{
				CollapseRange();
			}
			else
			{
				base.HandleButtonClick(aName);
			}
		}

		protected void SetRangeItemState(GridViewItem aItem, bool aCollapsed = true)
		{
		}
		
		protected void OnResize(object aSender, UIResizeEventArgs aArgs)
		{
			Resize(aArgs.NewSize.x, aArgs.NewSize.y);
		}

		/// <summary>
		/// Zero arguments fall back to the current Screen size. Example: 1080x1920 at scale 2 with
		/// a 100-unit header and 4 items gives cells 540 wide and round((960-100)/4) = 215 high.
		/// </summary>
		public void Resize(float aScreenWidth = 0f, float aScreenHeight = 0f)
		{
			float theUIScale = UICanvasScaler.GetUIScale();
			
			if (aScreenWidth == 0)
				aScreenWidth = Screen.width;
			
			if (aScreenHeight == 0)
				aScreenHeight = Screen.height;
			
			float theUIHeaderHeight = Header != null ? (Header.transform as RectTransform).rect.height : 0f;
			
			float theGridCellWidth = aScreenWidth / theUIScale;
			float theGridCellHeight = Mathf.Round(((aScreenHeight / theUIScale - theUIHeaderHeight) / MenuItems.Count));
			
			GridView.gridGroup.cellSize = new Vector2(theGridCellWidth, theGridCellHeight);
			GridView.gridGroup.constraintCount = 1;
		}
		
		public class RangeSelectItem
		{
			public string	ID;
			public string	Label;
			public string	ImageUrl;
			public Sprite	Icon;
		}
		
		/// <summary>
		/// Bundles the ID and the delay because a coroutine started by name accepts only one
		/// argument.
		/// </summary>
		protected class ExpandOptions
		{
			public string	RangeID;
			public float	Delay;
			
			public ExpandOptions(string aRangeID, float aDelay = 0f)
			{
				RangeID = aRangeID;
				Delay = aDelay;
			}
		}
	}
	
}
