/*
 * Builds and animates a one-column menu of bike video ranges, where opening a range lifts its row
 * to the top and slides a sub-grid open beneath it. Populate clones one grid cell per MenuItems
 * entry and hands the cells to GridView. ExpandRange copies the chosen cell into ExpandView and
 * runs ExpandItem. CollapseRange hides the sub-grid first, and its Hidden event then runs
 * ExpandItem in reverse. _isAnimating is shared by these steps so clicks are dropped while a
 * transition runs. Resize keeps each row at full scaled screen width and splits the height under
 * the header evenly across the rows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Alsanex.UnityLib.UI;
using Alsanex.UnityLib.Input;

using Alsanex.UnityLib.Animation;
using UnityEngine.EventSystems;

namespace Lorneren.Bikes.View.Components
{
    public class BikeVideosView : BaseButtonBehavior
    {
        #region Properties
        public GridView GridView;
        public BikeVideosExpandView ExpandView;
        public GameObject Header;
        public Text HeaderText;
        /// <summary>
        /// Source data for Populate, one row per entry, and the row count that Resize divides the
        /// height by.
        /// </summary>
        public List<BikeVideoItem> MenuItems = new List<BikeVideoItem>();

        /// <summary>
        /// Vertical anchored position of the row being expanded, taken from the grid cell;
        /// ExpandItem animates the copy between this value and 0.
        /// </summary>
        protected float _originalItemPos;
        /// <summary>
        /// Set for the whole of an expand or collapse, from CollapseRange through the end of
        /// ExpandItem; ExpandRange and expanded-view clicks return early while it is true.
        /// </summary>
        protected bool _isAnimating = false;
        protected List<GridViewItem> _items = new List<GridViewItem>();

        public class BikeVideoItem
        {
            public string ID;
            public string Label;
            public string ImageUrl;
            public Sprite Icon;
        }
        #endregion


        #region Event Handlers
        protected override void OnEnable()
        {
            base.OnEnable();
            // The handler is added here and removed in OnDisable, so a disabled view gets no
            // resize calls and re-enabling does not subscribe twice.
            InputController.Instance.Resize += OnResize;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            InputController.Instance.Resize -= OnResize;
        }
        #endregion


        #region Public methods
        public void Populate()
        {
           // With any of these unset it returns without building anything.
           if (MenuItems == null || GridView == null || ExpandView == null) return;

            List<GridViewItem> items = new List<GridViewItem>();
            foreach (BikeVideoItem info in MenuItems)
            {
                GameObject itemObj = Instantiate(GridView.gridViewItem.gameObject, GridView.transform) as GameObject;
                // The cell is named by the item ID, and ExpandRange looks the cell up by this
                // name.
                itemObj.name = info.ID;

                Image bg = itemObj.transform.Find("Background").GetComponent<Image>();
                bg.sprite = info.Icon;
                // When the background has an ImageScaler, it gets the icon texture's pixel size as
                // its target; this reads bg.sprite, so an entry needs an Icon.
                ImageScaler scaler = bg.GetComponent<ImageScaler>();
                if (scaler != null)
                {
                    scaler.targetWidth = bg.sprite.texture.width;
                    scaler.targetHeight = bg.sprite.texture.height;
                }

                itemObj.transform.Find("Text").GetComponent<Text>().text = info.Label.ToUpper();

                GridViewItem item = itemObj.GetComponent<GridViewItem>();
                // New rows start collapsed, with the plus icon on, and hidden at once with zero
                // duration, so Show can reveal them later.
                SetRangeItemState(item, true);
                item.Hide(0f, 0f);
                items.Add(item);
            }

            ExpandView.Hide(0f, 0f);
            ExpandView.OnClick = HandleExpandedButtonClick;

            // Automatic resizing is off because Resize below sets the cell size itself.
            GridView.autoResizeGrid = false;
            GridView.Populate(items);

            Resize();
            // Sizes the new cells before the buttons are set up.
            InitButtons();
        }

        public void Dispose()
        {
            GridView.Dispose();
            ExpandView.Dispose();
            ExpandView.OnClick = HandleExpandedButtonClick;
            _items.Clear();
            _isAnimating = false;
        }

        public void ExpandRange(string aID, List<BikeVideosExpandView.BikeVideoItem> aItems)
        {
            // Nothing happens if a transition is running or no row has this ID.
            GridViewItem item = GridView.GetItemByName(aID);
            if (_isAnimating || item == null) return;

            // The copy keeps its world position when parented to ExpandView, so it starts exactly
            // over the original row.
            ExpandView.BikeVideoGridItem = Instantiate(item, ExpandView.transform, true);
            // The copy shows the minus icon, which marks the range as open.
            SetRangeItemState(ExpandView.BikeVideoGridItem, false);

            RectTransform rtItem = ExpandView.BikeVideoGridItem.transform as RectTransform;
            // Both y anchors are set to the top edge, so the anchored y values in ExpandItem are
            // offsets from the top of ExpandView.
            rtItem.anchorMin = new Vector2(rtItem.anchorMin.x, 1);
            rtItem.anchorMax = new Vector2(rtItem.anchorMax.x, 1);
            rtItem.anchoredPosition = new Vector2(rtItem.anchoredPosition.x, _originalItemPos);
            float itemHeight = rtItem.rect.height;

            RectTransform rtContainer = ExpandView.Container.transform as RectTransform;
            // Places the container one row height above the top before the animation moves it
            // below the copy.
            rtContainer.anchoredPosition = new Vector2(rtContainer.anchoredPosition.x, itemHeight);

            ExpandView.BikeVideoGridItem.name = aID + "-expand";
            ExpandView.MenuItems = aItems;
            ExpandView.gameObject.SetActive(true);

            // ExpandItem animates from this position, so it must be read before the coroutine
            // starts.
            _originalItemPos = (item.transform as RectTransform).anchoredPosition.y;
            // The coroutine is started by name because StopCoroutine with a string only stops
            // coroutines that were started with that string.
            StopCoroutine("ExpandItem");
            StartCoroutine("ExpandItem", true);
        }

        public void CollapseRange()
        {
            // Set before the hide animation so no click can start a new transition while the
            // sub-grid fades out.
            _isAnimating = true;
            ExpandView.GridView.Hidden += HandleGridHidden;
            ExpandView.GridView.Hide();
        }
        #endregion


        #region Protected methods
        /// <summary>
        /// Runs when the sub-grid has finished hiding. It frees the sub-grid, then runs ExpandItem
        /// with false to slide the row back down.
        /// </summary>
        private void HandleGridHidden(object aSender, System.EventArgs aEventArgs)
        {
            ExpandView.GridView.Dispose();
            StopCoroutine("ExpandItem");
            StartCoroutine("ExpandItem", false);
        }

        protected override void OnHideComplete()
        {
            base.OnHideComplete();
            if (ExpandView != null && ExpandView.GridView) ExpandView.GridView.Dispose();
        }

        /// <summary>
        /// Waits aOptions.Delay seconds, then handles the category as a button click. ShowAndExpand
        /// passes the show delay plus duration, so the click happens once the show animation ends.
        /// </summary>
        protected IEnumerator DoExpandDelay(ExpandOptions aOptions)
        {
            yield return new WaitForSeconds(aOptions.Delay);
            HandleButtonClick(aOptions.CategoryID);
        }

        protected IEnumerator ExpandItem(bool aExpand)
        {
            // With no copied row there is nothing to move, and the coroutine ends at once.
            if (ExpandView.BikeVideoGridItem != null)
            {
                _isAnimating = true;
                RectTransform rtItem = ExpandView.BikeVideoGridItem.transform as RectTransform;
                RectTransform rtContainer = ExpandView.Container.transform as RectTransform;
                float theItemHeight = rtItem.rect.height;

                float theScale = UICanvasScaler.GetUIScale();
                float theScreenHeight = Screen.height / theScale;
                float theMenuHeight = Header != null ? (Header.transform as RectTransform).rect.height : 0;
                // The open container fills the screen height in UI units minus the row and the
                // header. Example: Screen.height 1080 at scale 1.5 gives 720, less a 120 row and
                // an 80 header, so 520.
                float theTargetContainerHeight = theScreenHeight - theItemHeight - theMenuHeight;

                float theDuration = 0.25f;
                float theTime = 0f;

                float theStart = aExpand ? 0 : 1;
                float theTarget = aExpand ? 1 : 0;

                while (theTime < theDuration)
                {
                    // t runs from 0 to 1 on expand and from 1 to 0 on collapse. At t 0.5 with
                    // _originalItemPos -300, row height 120 and target 520, the row sits at -150,
                    // the container top at -270 and its height is 260, so the container always
                    // stays right below the row.
                    float t = Mathf.SmoothStep(theStart, theTarget, Easing.quadOut(theTime / theDuration));
                    float itemPos = _originalItemPos * (1f - t);
                    float containerPos = itemPos - theItemHeight;
                    float containerHeight = t * theTargetContainerHeight;
                    rtItem.anchoredPosition = new Vector2(rtItem.anchoredPosition.x, itemPos);
                    rtContainer.anchoredPosition = new Vector2(rtContainer.anchoredPosition.x, containerPos);
                    rtContainer.sizeDelta = new Vector2(rtContainer.sizeDelta.x, containerHeight);
                    yield return 0;
                    theTime += Time.deltaTime;
                }

                // After the loop the end values are set exactly, since the last frame's t usually
                // falls short of the target.
                rtItem.anchoredPosition = new Vector2(rtItem.anchoredPosition.x, aExpand ? 0 : _originalItemPos);
                rtContainer.anchoredPosition = new Vector2(rtContainer.anchoredPosition.x, -theItemHeight);
                rtContainer.sizeDelta = new Vector2(rtContainer.sizeDelta.x, aExpand ? theTargetContainerHeight : 0);

                // Waits one more frame before clearing the flag, then fills the sub-grid after an
                // expand or frees ExpandView after a collapse.
                yield return new WaitForEndOfFrame();
                _isAnimating = false;
                if (aExpand) ExpandView.Populate();
                else ExpandView.Dispose();
            }
        }
        #endregion


        #region Show / Hide
        public void ShowAndExpand(string aID, float aDuration = 0.3f, float aStartDelay = 0f)
        {
            StopCoroutine("DoExpandDelay");
            // The options object is needed because a coroutine started by name takes a single
            // argument.
            StartCoroutine("DoExpandDelay", new ExpandOptions(aID, aStartDelay + aDuration));
            Show(aDuration, aStartDelay);
        }

        public override void Show(float aDuration = 0.3f, float aStartDelay = 0f)
        {
            // Fading is turned off before the base Show runs, and the grid shows with the same
            // timing.
            _FadeEnabled = false;
            base.Show(aDuration, aStartDelay);
            GridView.Show(aDuration, aStartDelay);
        }

        public override void Hide(float aDuration = 0.3f, float aEndDelay = 0f)
        {
            _FadeEnabled = false;
            // The grid starts hiding before the base view, with the same duration and delay.
            GridView.Hide(aDuration, aEndDelay);
            base.Hide(aDuration, aEndDelay);
        }
        #endregion


        #region Button input
        private void HandleExpandedButtonClick(string aName)
        {
            // Clicks during a transition are ignored. The name "collapse" closes the range, and
            // any other name goes to HandleButtonClick.
            if (_isAnimating) return;

            if (aName == "collapse")
            {
                CollapseRange();
                return;
            }

            HandleButtonClick(aName);
        }

        protected override void HandleButtonClick(string aName)
        {
            // While a range is open, a name containing "CAT-" collapses it instead of reaching the
            // base handler.
            if (ExpandView.BikeVideoGridItem != null && aName.IndexOf("CAT-") != -1) CollapseRange();
            else base.HandleButtonClick(aName);
        }

        /// <summary>
        /// The cell needs children named "Icon-plus" and "Icon-minus". Plus is shown when collapsed
        /// and minus when expanded.
        /// </summary>
        protected void SetRangeItemState(GridViewItem aItem, bool aCollapsed = true)
        {
            aItem.gameObject.transform.Find("Icon-plus").gameObject.SetActive(aCollapsed);
            aItem.gameObject.transform.Find("Icon-minus").gameObject.SetActive(!aCollapsed);
        }
        #endregion


        #region Resize
        /// <summary>
        /// Packs the category ID and the delay for DoExpandDelay.
        /// </summary>
        protected class ExpandOptions
        {
            public string CategoryID;
            public float Delay;
            public ExpandOptions(string aCategoryID, float aDelay = 0f) { CategoryID = aCategoryID; Delay = aDelay; }
        }

        protected void OnResize(object aSender, UIResizeEventArgs aArgs)
        {
            Resize(aArgs.NewSize.x, aArgs.NewSize.y);
        }

        public void Resize(float aScreenWidth = 0, float aScreenHeight = 0)
        {
            float theScale = UICanvasScaler.GetUIScale();
            // A size of 0 means use the current screen size, so Populate can call this with no
            // arguments.
            if (aScreenWidth == 0) aScreenWidth = Screen.width;
            if (aScreenHeight == 0) aScreenHeight = Screen.height;

            float theMenuHeight = Header != null ? (Header.transform as RectTransform).rect.height : 0;
            float theWidth = aScreenWidth / theScale;
            // Example: a 1920x1080 screen at scale 1.5 with an 80 header and 4 items gives cells
            // of 1280 wide by Mathf.Round((720-80)/4) = 160 high.
            float theHeight = Mathf.Round(((aScreenHeight / theScale) - theMenuHeight) / MenuItems.Count);

            GridView.gridGroup.cellSize = new Vector2(theWidth, theHeight);
            // With a constraint count of 1, each cell fills the full scaled width computed above.
            GridView.gridGroup.constraintCount = 1;
        }
        #endregion
    }
}
