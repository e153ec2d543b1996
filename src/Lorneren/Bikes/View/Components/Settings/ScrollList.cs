using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components.Settings
{
	/// <summary>
	/// Vertical picker on a ScrollRect: one row per item, the row in the middle is the current
	/// one. A drag snaps to the nearest row; landing on another row raises ItemSelected. A click
	/// on the current row raises CurrentItemClicked, a click on another row selects it.
	/// </summary>
	[RequireComponent(typeof(ScrollRect))]
	public class ScrollList : MonoBehaviour, IBeginDragHandler, IEndDragHandler
	{
		private const float SNAP_DURATION = 0.2f;

		/// <summary>
		/// Inactive row with a Text child, anchored and pivoted at its top.
		/// </summary>
		public Button Template;
		public float ItemHeight = 80f;

		public Action<ListItem> CurrentItemClicked;
		public Action<ListItem> ItemSelected;

		private List<ListItem> _Items = new List<ListItem>();
		private List<Button> _Rows = new List<Button>();
		private int _CurrentIndex = -1;

		public List<ListItem> Items
		{
			get { return _Items; }
		}

		/// <summary>
		/// Null while the list is empty.
		/// </summary>
		public ListItem CurrentItem
		{
			get { return _CurrentIndex < 0 ? null : _Items[_CurrentIndex]; }
		}

		private RectTransform Content
		{
			get { return GetComponent<ScrollRect>().content; }
		}

		/// <summary>
		/// Rebuilds the rows and starts at the first one, without raising ItemSelected.
		/// </summary>
		public void SetItems(IEnumerable<ListItem> aItems)
		{
			foreach (Button theRow in _Rows)
			{
				Destroy(theRow.gameObject);
			}
			_Rows.Clear();
			_Items = new List<ListItem>(aItems);

			// Half the view less half a row is left above the first row and below the last, so
			// every row can come to the middle. Example: a 400 high view and 80 high rows give 160.
			float thePadding = 0.5f * (((RectTransform)transform).rect.height - ItemHeight);
			for (int i = 0; i < _Items.Count; i++)
			{
				Button theRow = Instantiate(Template, Content);
				theRow.gameObject.SetActive(true);
				theRow.GetComponentInChildren<Text>(true).text = _Items[i].Label;
				((RectTransform)theRow.transform).anchoredPosition = new Vector2(0f, -thePadding - i * ItemHeight);
				int theIndex = i;
				theRow.onClick.AddListener(() => HandleRowClick(theIndex));
				_Rows.Add(theRow);
			}
			Content.sizeDelta = new Vector2(Content.sizeDelta.x, 2f * thePadding + _Items.Count * ItemHeight);

			_CurrentIndex = -1;
			if (_Items.Count > 0)
			{
				SetScrollPosition(0, 0f);
			}
		}

		/// <summary>
		/// Makes the row current and scrolls it to the middle; a zero duration jumps there.
		/// Raises no event.
		/// </summary>
		public void SetScrollPosition(int aIndex, float aDuration)
		{
			_CurrentIndex = aIndex;
			StopCoroutine("ScrollToCurrent");
			if (aDuration > 0f)
			{
				StartCoroutine("ScrollToCurrent", aDuration);
			}
			else
			{
				SetContentPosition(_CurrentIndex * ItemHeight);
			}
		}

		public void OnBeginDrag(PointerEventData aEventData)
		{
			StopCoroutine("ScrollToCurrent");
		}

		public void OnEndDrag(PointerEventData aEventData)
		{
			GetComponent<ScrollRect>().StopMovement();
			if (_Items.Count > 0)
			{
				Select(Mathf.Clamp(Mathf.RoundToInt(Content.anchoredPosition.y / ItemHeight), 0, _Items.Count - 1));
			}
		}

		private void HandleRowClick(int aIndex)
		{
			if (aIndex != _CurrentIndex)
			{
				Select(aIndex);
			}
			else if (CurrentItemClicked != null)
			{
				CurrentItemClicked(CurrentItem);
			}
		}

		private void Select(int aIndex)
		{
			bool theIsChanged = aIndex != _CurrentIndex;
			SetScrollPosition(aIndex, SNAP_DURATION);
			if (theIsChanged && ItemSelected != null)
			{
				ItemSelected(CurrentItem);
			}
		}

		private IEnumerator ScrollToCurrent(float aDuration)
		{
			float theStart = Content.anchoredPosition.y;
			float theEnd = _CurrentIndex * ItemHeight;
			for (float theTime = 0f; theTime < aDuration; theTime += Time.deltaTime)
			{
				SetContentPosition(Mathf.SmoothStep(theStart, theEnd, theTime / aDuration));
				yield return null;
			}
			SetContentPosition(theEnd);
		}

		private void SetContentPosition(float aY)
		{
			Content.anchoredPosition = new Vector2(Content.anchoredPosition.x, aY);
		}
	}
}
