/*
 * Grid of GridViewItem children that fade in and out with per-item delays. The column count and
 * cell size are recomputed from the screen size in UI units and the template item's preferred
 * sizes. Hiding counts each item's Hidden event and calls OnHideComplete once every current item
 * has reported. Populate replaces all items: it destroys the old ones through Dispose before
 * subscribing to the new ones.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Lorneren.Bikes.View.Components
{	
	public class GridView : NavigatorViewItem
	{
		public GridLayoutGroup gridGroup;
		public GridViewItem gridViewItem;
		public ScrollRect scrollRect;
		public Vector2 preferredItemSize = new Vector2(320,320);
		/// <summary>
		/// x is used in portrait and y in landscape; SetGridSize overwrites this from the template
		/// item.
		/// </summary>
		public Vector2 preferredColumSize = new Vector2(2,2);
		public Vector2 maxColumSize = new Vector2(2,2);
		public bool autoResizeGrid = true;
		
		protected List<GridViewItem> _items = new List<GridViewItem>();
		
		protected bool _isShowing = false;
		
		protected int _currentScreenWidth = 0;
		protected int _currentScreenHeight = 0;
		
		/// <summary>
		/// Counts Hidden events since the last Hide or HideFast; it is compared with the item count
		/// to detect completion.
		/// </summary>
		protected int _itemsHidden = 0;
		
		protected override void Start()
		{
			_DeactivateAtHide = true;
		
			base.Start();
		}
						
		public List<GridViewItem> GetItems()
		{
			return _items;
		}
		
		public GridViewItem GetItemByName(string aName)
		{
			foreach (GridViewItem item in _items)
			{
				if (item.name == aName)
				{
					return item;
						
				}
			}
			
			return null;
		}
		
		public void UpdateGrid()
		{
			this.SetGridSize();
		}
		
		/// <summary>
		/// Does nothing without both a template item and a grid group. Old items are destroyed even
		/// though the new list is supplied by the caller.
		/// </summary>
		public void Populate(List<GridViewItem> aItems)
		{
			if (this.gridViewItem == null || this.gridGroup == null)
				return;
			
			Dispose();
			
			foreach (GridViewItem item in aItems)
			{
				item.Hidden += HandleItemHidden;
				_items.Add (item);
			}
			
			SetGridSize();
		}
		
		public override void Dispose()
		{
			foreach (GridViewItem item in _items)
			{
				item.Hidden -= HandleItemHidden;
				// Unsubscribing first keeps destroyed items out of the hidden count.
				DestroyImmediate(item.gameObject);
			}
			
			if (scrollRect != null)
			{
				// 1 is the top of a vertical ScrollRect, so a new population starts scrolled to
				// the top.
				scrollRect.verticalNormalizedPosition = 1;
			}
			
			_items.Clear();
		}
		
		public override void Show(float aFadeIn = 0.3f, float aDelay = 0)
		{
			_IsVisible = true;
			gameObject.SetActive(true);
						
			SetGridSize();
			
			for (int i = 0; i < _items.Count; i++)
			{
				// Each item starts 0.02 s after the previous one, so items appear in list order.
				_items[i].Show(aFadeIn, i*0.02f + aDelay);
			}
		}
		
		public override void Hide(float aFadeOut = 0.3f, float aDelay = 0)
		{
			if (gameObject.activeInHierarchy)
			{
				_IsVisible = false;
				
				_itemsHidden = 0;

				for (int i = 0; i < _items.Count; i++)
				{
					// The delay falls as the index rises, so the last item hides first. With 3
					// items the delays are 0.03, 0.02 and 0.01 s plus aDelay.
					_items[i].Hide(aFadeOut, (_items.Count - i)*0.01f + aDelay);
				}
			}
		}
		
		/// <summary>
		/// Hides in list order with a shorter 0.005 s step.
		/// </summary>
		public void HideFast(float aFadeOut = 0.3f, float aDelay = 0)
		{
			if (gameObject.activeInHierarchy)
			{
				_IsVisible = false;
				
				_itemsHidden = 0;
				
				for (int i = 0; i < _items.Count; i++)
				{
					_items[i].Hide(aFadeOut, (i)*0.005f + aDelay);
				}
			}
		}
		
		protected override void OnHideComplete ()
		{
			base.OnHideComplete ();
		}

		private void HandleItemHidden(object aSender, EventArgs aEventArgs)
		{			
			_itemsHidden++;
						
			// Only exact equality triggers completion, and the counter is reset by each Hide or
			// HideFast call.
			if (_itemsHidden == _items.Count)
			{
				this.OnHideComplete();
			}		
		}	
				
		protected void SetGridSize()
		{
			if (this.gridGroup == null || this.gridViewItem == null || !this.autoResizeGrid)
			{
				return;
			}
			
			this.preferredColumSize = this.gridViewItem.preferredColSize;
			this.preferredItemSize = this.gridViewItem.preferredSize;
			this.maxColumSize = this.gridViewItem.maxColSize;
			
			float theScale = Alsanex.UnityLib.UI.UICanvasScaler.GetUIScale();
			
			// Screen pixels divided by the UI scale give the size in canvas units.
			int theScreenWidth = (int)Math.Ceiling(Screen.width/theScale);
			int theScreenHeight = (int)Math.Ceiling(Screen.height/theScale);

			bool isLandscape = (theScreenWidth > theScreenHeight);
			
			int theUsedColumsSize = (theScreenWidth > theScreenHeight) ? (int) this.preferredColumSize.y : (int) this.preferredColumSize.x;
			int theMaxColumSize = isLandscape ? (int) this.maxColumSize.y : (int) this.maxColumSize.x;
			
			Vector2 theNewCellSize = this.preferredItemSize;
										
			// Uses as many preferred-width cells as fit, but at least the preferred count and at
			// most the maximum. For example, 1000 x 600 landscape with 320 px items and (2,2)
			// limits gives min(2, max(2, 3)) = 2 columns. Cells are then 500 x 500, keeping the
			// preferred aspect.
			int theUsedConstraintCount = Math.Min(theMaxColumSize, Math.Max(theUsedColumsSize, (int)Mathf.Floor((theScreenWidth)/this.preferredItemSize.x)));
			theNewCellSize.x = Mathf.Floor( (int)(theScreenWidth/theUsedConstraintCount) );
			theNewCellSize.y = Mathf.Floor( theNewCellSize.x/(this.preferredItemSize.x/this.preferredItemSize.y));
			
			gridGroup.cellSize = theNewCellSize;
			gridGroup.constraintCount = theUsedConstraintCount;
		}
	}
}
