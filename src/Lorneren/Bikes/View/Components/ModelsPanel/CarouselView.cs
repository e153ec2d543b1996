/*
 * Lays out a horizontal, swipeable carousel of CarouselItem children and tracks which one has
 * focus. Initiate collects the children in reverse sibling order into CItems, links their Previous
 * and Next neighbours and sizes them from the container. Update then positions, resizes and culls
 * each item every frame from the fractional _CurrentIndex. Input arrives only after AnimateIn adds
 * the listeners: drags move _DestIndex, while taps and swipes call SetIndex, which may start
 * AnimateToFocused to ease the index onto the focused item. _IsAnimating freezes layout during
 * Show and Hide, and _IsTransitioning blocks drags and index syncing while the ease runs.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Alsanex.UnityLib.Animation;
using Alsanex.UnityLib.Input;
using Lorneren.Bikes.Model.Enums;


namespace Lorneren.Bikes.View.Components.ModelsPanel
{
    public class CarouselView : UnityEngine.UI.Selectable
    {
        public ItemFocusedHandler OnItemFocused;
        public SelectItemHandler OnSelectItem;

        /// <summary>
        /// Seconds used both for the AnimateToFocused ease and for the state change passed to each
        /// item.
        /// </summary>
        public const float ANIM_DUR = 0.4f;

        /// <summary>
        /// Fractional index the layout is drawn from; for example, 2.5 places the view halfway
        /// between items 2 and 3.
        /// </summary>
        private float _CurrentIndex;    // actual index
        /// <summary>
        /// Target index written by drags and by AnimateToFocused; Update copies it into
        /// _CurrentIndex only while no transition runs.
        /// </summary>
        public float _DestIndex;        // reference to theoritical index

        private CarouselItem _Focused;          // current item
        private CarouselItem _PreviousFocused; // current previous item
        public bool _Initiated;
        private float _ItemWidth;               // current width of items (with respect to Aspect Ratio)

        protected CarouselState _State;

        private float _ScrollPosition;  // current scroll position
        public bool _IsAnimating;       // are we animating the UI for in and out ( and not any item related animations )
        private bool _IsDragging;      // we are dragging?
        private bool _IsTransitioning;  // items are currently animating ( after items are focused or distrarcted maybe ) 
        /// <summary>
        /// Compared with Time.time so that gestures within 0.2 s of the touch count as swipes and
        /// later movement counts as drags.
        /// </summary>
        private float _TouchStart;      // timestamp of when the touch was begun

        List<CarouselItem> CItems = new List<CarouselItem>();


        // helper to get and set carousel state       
        protected CarouselState State
        {
            get
            {
                return _State;
            }

            // Forwards the state to every item along with that item's offset from the focused one,
            // so _Focused must already be set; with item 2 focused, item 0 gets -2 and item 4 gets
            // 2.
            set
            {
                _State = value;

                CItems.ForEach(
                    delegate (CarouselItem item)
                    {
                        // ref everything to the actual focused item
                        int indexOffset = item.Index - _Focused.Index;
                        item.GoToState(_State, ANIM_DUR, null, indexOffset);
                    });
            }
        }


        /// <summary>
        /// Refreshes the item width from the shared browse width and builds the item list only on
        /// the first enable.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            _ItemWidth = CarouselItem.BROWSE_WIDTH;
            if (!_Initiated)
                Initiate();
        }

        protected void AddListeners()
        {
            InputController.Instance.Tap += HandleTap;
            InputController.Instance.Swipe += HandleSwipe;
            InputController.Instance.Drag += HandleDrag;
            InputController.Instance.BeginDrag += HandleBeginTouch;
            InputController.Instance.EndTouch += HandleEndTouch;
        }

        /// <summary>
        /// Only removes listeners; they come back after the next Show, through AnimateIn.
        /// </summary>
        protected override void OnDisable()
        {
            RemoveListeners();
        }

        protected void RemoveListeners()
        {
            InputController.Instance.Tap -= HandleTap;
            InputController.Instance.Swipe -= HandleSwipe;
            InputController.Instance.Drag -= HandleDrag;
            InputController.Instance.BeginDrag -= HandleBeginTouch;
            InputController.Instance.EndTouch -= HandleEndTouch;
        }


        public void Update()
        {
            if (_IsAnimating)
                return;

            RectTransform rt = (RectTransform)transform;
            CarouselItem currItem;
            int i = 0;
            int n = CItems.Count;

            // Drag results are applied here: the new index is copied and focus follows the rounded
            // item without starting an animation, because SetIndex gets FocusAction.None.
            if (!_IsTransitioning && _DestIndex != _CurrentIndex)
            {
                _CurrentIndex = _DestIndex;
                SetIndex(_DestIndex);
            }

            #region Animate and Update Items
            // A lone item fills the container, sits at the origin and hides its left title.
            if (CItems.Count <= 1)
            {
                currItem = CItems[0];
                CItems[0].RectTransform.position = new Vector3(0, 0, 0);
                currItem.Height = rt.rect.height;
                currItem.Width = rt.rect.width;
                currItem.transform.Find("UI/TitleLeft").gameObject.SetActive(false);

                // If there's ONLY ONE model, there's no need to scroll.
                return;
            }

            // Direction is the item's signed distance from the current index, clamped to [-1, 1].
            // With _CurrentIndex 2.3, item 3 gets 0.7, item 2 gets -0.3 and item 0 gets -1;
            // GetWidth turns this into a width.
            for (i = 0; i < n; i++)
            {
                currItem = CItems[i];

                // get the interpolated direction for the item
                currItem.Direction = Mathf.Clamp(-1f * (_CurrentIndex - currItem.Index), -1, 1);

                // get the new width offset for the item
                currItem.Height = rt.rect.height;
                currItem.Width = currItem.GetWidth(currItem.Direction);
            }

            // get the scroll position offset
            _ScrollPosition = -GetItemPosition(_CurrentIndex);
            // The whole strip is shifted left by GetItemPosition of the current index, and item
            // positions accumulate from there.
            float itemPos = _ScrollPosition;

            // Each item starts where the previous one ended, less half a browse width, so
            // neighbours overlap by that much; positions are scaled by lossyScale.x into world
            // units.
            for (i = 0; i < n; i++)
            {
                currItem = CItems[i];
                CItems[i].RectTransform.position = new Vector3(itemPos * rt.lossyScale.x, 0f);
                itemPos += (currItem.Width - ((CarouselItem.BROWSE_WIDTH) * 0.5f));
            }

            itemPos = _ScrollPosition;


            for (i = 0; i < n; i++)
            {
                currItem = CItems[i];
                // don't let them out of screen bounds - conditionally show or hide each item
                currItem.Height = rt.rect.height;

                itemPos = CItems[i].RectTransform.position.x;
                // An item is deactivated when its left edge is within 1 unit of the container's
                // right edge, or its right edge is within 1 unit of the left edge; otherwise it is
                // reactivated if needed.
                if (itemPos >= (rt.rect.width * rt.lossyScale.x) - 1)
                {
                    currItem.gameObject.SetActive(false);
                }
                else if (itemPos + currItem.Width * rt.lossyScale.x <= 1)
                {
                    currItem.gameObject.SetActive(false);
                }
                else if (!currItem.gameObject.activeSelf)
                {
                    currItem.gameObject.SetActive(true);
                }
            }
            #endregion
        }

        /// <summary>
        /// Restarts the intro, and AnimateIn re-adds the input listeners after 1 s. While
        /// _IsAnimating is still set by Hide, the items are shown again. Otherwise, with nothing
        /// focused, the first item gets Direction 0 and the rest get 1; if an item is focused, it
        /// is re-applied.
        /// </summary>
        public void Show()
        {
            StopAllCoroutines();
            gameObject.SetActive(true);

            StartCoroutine("AnimateIn");

            if (_IsAnimating)
            {
                CItems.ForEach(delegate (CarouselItem item)
                {
                    item.Show();
                });
            }
            else
            {
                if (_Focused == null)
                {

                    for (int i = 0; i < CItems.Count; i++)
                    {
                        CarouselItem item = CItems[i];
                        if (i == 0)
                        {
                            item.Direction = 0;
                        }
                        else
                        {
                            item.Direction = 1;
                        }
                    }
                }
                else
                {
                    SetIndex(_Focused.Index);
                }
            }
        }

        /// <summary>
        /// Input stops at once, and _IsAnimating freezes Update's layout; AnimateOut deactivates
        /// the object 1 s later and only starts while the object is active.
        /// </summary>
        public void Hide()
        {
            RemoveListeners();

            StopCoroutine("AnimateToFocused");
            _IsAnimating = true;
            CItems.ForEach(delegate (CarouselItem item)
            {
                item.Hide();
            });

            if (gameObject.activeSelf)
                StartCoroutine("AnimateOut");
        }

        /// <summary>
        /// Clearing _IsAnimating resumes the layout in Update.
        /// </summary>
        IEnumerator AnimateIn()
        {
            yield return new WaitForSeconds(1f);

            AddListeners();
            _IsAnimating = false;
        }

        IEnumerator AnimateOut()
        {
            yield return new WaitForSeconds(1f);
            Debug.Log("CarouselView::AnimateOut -> setActive(false);");
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Drags count only from 0.2 s after the touch and outside a transition. Dragging right
        /// lowers _DestIndex by the delta over half the screen width: on a 1080 px screen, a 270 px
        /// drag moves 0.5 items. It never goes below 0, and SetIndex ignores values past the last
        /// item.
        /// </summary>
        void HandleDrag(object sender, MonoTouchEventArgs eventData)
        {
            if (Time.time - _TouchStart < 0.2f || _IsTransitioning)
                return;

            if (_IsDragging)
            {
                var curMousePosition = eventData.Position;
                var lastMousePosition = eventData.StartPosition;
                var rt = (RectTransform)transform;

                _DestIndex = Math.Max(0, _DestIndex - eventData.Delta.x / (Screen.width * 0.5F));

            }
        }

        /// <summary>
        /// Releasing snaps back onto the focused item with an animation, because Release is not
        /// FocusAction.None.
        /// </summary>
        void HandleEndTouch(object sender, MonoTouchEventArgs eventData)
        {
            _IsDragging = false;

            if (_Focused != null)
            {
                SetIndex(_Focused.Index, FocusAction.Release);
            }
        }

        void HandleBeginTouch(object sender, MonoTouchEventArgs eventData)
        {
            _IsDragging = true;
            _TouchStart = Time.time;
        }


        // left or right
        void HandleSwipe(object aSender, MonoTouchEventArgs eventData)
        {
            // Only quick gestures count, within 0.2 s of the touch, and only while State is
            // Initial. A right swipe moves to the previous item and a left swipe to the next; at
            // either end nothing happens.
            CarouselItem item = null;
            if (Time.time - _TouchStart > 0.2f)
                return;

            if (State == CarouselState.Initial)
            {
                if (eventData.Direction == FingerGestures.SwipeDirection.Right)
                {
                    if (_Focused != null && _Focused.Previous != null)
                    {
                        item = _Focused.Previous;
                    }
                }
                else if (eventData.Direction == FingerGestures.SwipeDirection.Left)
                {
                    if (_Focused != null && _Focused.Next != null)
                    {
                        item = _Focused.Next;
                    }
                }
            }

            if (item != null)
            {
                SetIndex(item.Index, FocusAction.Swipe);
            }
        }

        /// <summary>
        /// Tapping the focused item reports it through OnSelectItem, except within 0.5 s of it
        /// gaining focus or while a Button is the selected object. Tapping another item focuses it
        /// while State is Initial.
        /// </summary>
        void HandleTap(object aSender, MonoTouchEventArgs eventData)
        {
            Vector2 position = eventData.Position;
            CarouselItem item = GetItemAtPosition(position);

            if (item == null)
                return;

            if (item.Focused)
            {
                // delta within group: make sure not too soon
                if (Time.time - _Focused.SelectTime < 0.5f)
                    return;

                StopCoroutine("AnimateToFocused");

                var selected = EventSystem.current.currentSelectedGameObject;
                if (selected && selected.GetComponent<Button>() != null)
                {
                    return;
                }

                if (OnSelectItem != null)
                {
                    OnSelectItem(item.name);
                }
            }
            else if (State == CarouselState.Initial)
            {
                SetIndex(item.Index, FocusAction.Tap);
            }
        }

        /// <summary>
        /// Out-of-range indices are ignored. Otherwise the index is rounded to the nearest item:
        /// 2.6 focuses item 3, and 2.5 focuses item 2, because Math.Round rounds halves to even.
        /// </summary>
        void SetIndex(float index, FocusAction action = FocusAction.None)
        {
            if (index >= 0 && index <= CItems.Count - 1)
            {
                int roundIndex = (int)Math.Round((double)index);
                CarouselItem item = CItems[roundIndex];
                SetFocused(item, action);
            }
        }

        /// <summary>
        /// A target more than one step away is replaced by the focused item's neighbour in that
        /// direction, so focus advances one item per call; from item 1, a target of 4 focuses item
        /// 2. Any action other than None then restarts the ease and marks the view as
        /// transitioning.
        /// </summary>
        void SetFocused(CarouselItem item, FocusAction action)
        {
            if (item != _Focused)
            {

                if (_Focused != null)
                {
                    _Focused.Focused = false;

                    // if it's one item away, animate to it
                    var indexDiff = Math.Abs(_Focused.Index - item.Index);
                    if (indexDiff != 1)
                    {
                        if (_Focused.Index > item.Index)
                            item = _Focused.Previous;
                        else
                        {
                            item = _Focused.Next;
                        }
                    }
                }

                // Setup PreviousFocused -> Focused items
                _PreviousFocused = _Focused;
                _Focused = item;
                _Focused.Focused = true;
                _Focused.SelectTime = Time.time;

                // Invoke OnFocus delegate if it's not null
                if (OnItemFocused != null)
                    OnItemFocused(_Focused.name);

                // Setting State pushes Focused to every item relative to the new _Focused.
                State = CarouselState.Focused;
            }

            if (action != FocusAction.None)
            {
                _IsDragging = false;
                _IsTransitioning = true;

                StopCoroutine("AnimateToFocused");
                StartCoroutine("AnimateToFocused");
            }
        }


        /// <summary>
        /// Get the first item underneath the cursor.
        /// </summary>
        CarouselItem GetItemAtPosition(Vector2 position)
        {
            // Overlapping items resolve to the one with the lower index, since CItems is in index
            // order; null when no item accepts the point.
            for (int i = 0; i < CItems.Count; ++i)
            {
                CarouselItem item = CItems[i];
                if (item.IsTouchGood(position))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Eases from the starting _CurrentIndex to the focused index with expoOut over ANIM_DUR.
        /// It writes _DestIndex too, so both agree when the transition ends; the last step lands
        /// exactly on the index and clears _IsTransitioning.
        /// </summary>
        public IEnumerator AnimateToFocused()
        {

            float duration = Lorneren.Bikes.View.Components.ModelsPanel.CarouselView.ANIM_DUR;

            float prevIndex = _CurrentIndex;
            float theTime = 0;
            while (theTime < duration)
            {
                float progress = theTime / duration;
                float t = Easing.expoOut(progress);

                _CurrentIndex = _DestIndex = prevIndex + (_Focused.Index - prevIndex) * t;

                yield return 0;
                theTime += Time.deltaTime;
            }
            _IsTransitioning = false;
            _CurrentIndex = _DestIndex = _Focused.Index;
        }


        /// <summary>
        /// Each index adds half a browse width, and once the current index passes Count - 2 the
        /// result is pulled back by up to another half width, so the last item can slide fully into
        /// view. With 5 items, a browse width of 200 and index 3.5 (also the current index): 350 -
        /// 200 * 0.5 * 0.5 = 300.
        /// </summary>
        float GetItemPosition(float index)
        {
            //get the index position of where we should be from pivot point
            float indexPos = ((CarouselItem.BROWSE_WIDTH) - (CarouselItem.BROWSE_WIDTH * 0.5f)) * index;

            //determine how close we need to be to the end of the container juuust before we start animating the last item into the viewport
            float ratio = Mathf.Clamp(_CurrentIndex - (CItems.Count - 2), 0, 1f);

            return indexPos - (CarouselItem.BROWSE_WIDTH * 0.5f * ratio);
        }

        /// <summary>
        /// Destroys the CarouselItem components already listed, then rebuilds the list from the
        /// children last sibling first, so the last child in the hierarchy gets index 0.
        /// </summary>
        public void Initiate()
        {
            List<CarouselItem> itemsToDestroy = new List<CarouselItem>();
            foreach (CarouselItem item in CItems)
            {
                itemsToDestroy.Add(item);
            }

            // for each itensm lazy destroy the item [by nexting them in a list for safe deletion]
            itemsToDestroy.ForEach(
                delegate (CarouselItem child)
                {
                    DestroyImmediate(child);
                });
            // remove all unappropriate items
            CItems.Clear();

            RectTransform rt = (RectTransform)transform;
            // The shared static widths come from this container: the browse width from its height,
            // and the focused width as its width less half a browse width. Every item is sized to
            // the focused width and the full height.
            CarouselItem.BROWSE_WIDTH = Mathf.Tan ( 0.2127317f ) * rt.rect.height * 2f;
            CarouselItem.FOCUSED_WIDTH = rt.rect.width - CarouselItem.BROWSE_WIDTH * 0.5f;
            CarouselItem lastItem = null;

            for ( int i = 0; i < transform.childCount; i++ ) {
                var currItem = transform.GetChild ( transform.childCount - 1 - i ).GetComponent<CarouselItem> ( );
                if ( currItem == null )
                    continue;

                currItem.RectTransform.sizeDelta = new Vector2 ( CarouselItem.FOCUSED_WIDTH, rt.rect.height );
                // Index equals the item's position in CItems, which SetIndex and the neighbour
                // links rely on.
                currItem.Index = CItems.Count;
                CItems.Add ( currItem );

                if ( lastItem != null ) {
                    currItem.Previous = lastItem;
                    lastItem.Next = currItem;
                    currItem.MaxWidth = CarouselItem.FOCUSED_WIDTH;
                }
                else {
                    currItem.MaxWidth = CarouselItem.FOCUSED_WIDTH;
                }

                currItem.MinWidth = CarouselItem.BROWSE_WIDTH;
                lastItem = currItem;
            }

            _Initiated = true;
        }
    }
}
