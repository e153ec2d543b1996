/*
 * Builds a vertical list of ConfigureListViewItem rows from ConfigureItem data and relays the
 * rows' events outward. UpdateData clears any previous rows and instantiates one Template copy per
 * item under ParentTransform. It marks the last row and registers each row in both _Items and the
 * base class's _List before calling UpdateTweenList. A row's add/remove click becomes AddItem or
 * RemoveItem. An expand toggle collapses the other rows, scrolls the opened row into view and
 * raises ExpandItem or CollapseItem. UpdateOptions refreshes the option state of existing rows by
 * ID without rebuilding them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components.Configure
{
    public class ConfigureListView : ConfigureSceneView
    {
        public ConfigureListViewItem Template;
        public Transform ParentTransform;

        public ScrollRect scroll;

        public Action<string> AddItem;
        public Action<string> RemoveItem;

        public Action<string> CollapseItem;
        public Action<string> ExpandItem;

        protected List<ConfigureListViewItem> _Items = new List<ConfigureListViewItem>();

        public GameObject Content;

        public override GameObject GetContent() { return Content; }

        #region Show/Hide

        public override void Show(float aDuration = 0.3f, float aStartDelay = 0f)
        {
            base.Show(aDuration, aStartDelay);
        }

        #endregion


        public void UpdateData(List<ConfigureItem> aItems)
        {
            // On the first call _List is null and is created here. On later calls, Destroy
            // disposes and clears the existing rows and then runs the base Destroy.
            if(_List != null)
                Destroy();
            else
                _List = new List<GameObject>();

            int index = 0;
            aItems.ForEach(delegate(ConfigureItem aItem)
            {
                // The pre-increment makes the comparison true only for the final element. With 3
                // items, index becomes 1, 2, 3, and only the third call passes true.
                CreateItem(aItem, ++index == aItems.Count);
            });

            UpdateTweenList();
        }

        public void UpdateOptions(List<ConfigureItem> aItems)
        {
            if(aItems != null && _Items != null)
            {
                // Each incoming item is compared against every row. Every row with a matching ID
                // gets the new flag, and IDs without a row are ignored.
                foreach(ConfigureItem aItem in aItems)
                {
                    foreach(ConfigureListViewItem aListItem in _Items)
                    {
                        if(aItem.ID == aListItem.ID)
                            aListItem.SetOption(aItem.IsOption);
                    }  
                }
            }
        }

        protected override void Destroy()
        {
            // Each row's resize and fade coroutines are stopped before the list is emptied.
            foreach(var aItem in _Items)
                aItem.Dispose();

            _Items.Clear();

            base.Destroy();
        }

        void CreateItem(ConfigureItem aItem, bool aIsLastItem)
        {
            var aObj = Instantiate(Template, Vector3.zero, default(Quaternion));

            aObj.transform.SetParent(ParentTransform, /* worldPositionStays: */ true); // Keep true for setting scale to work properly
            aObj.gameObject.SetActive(true);
            // The scale is forced back to 1 after parenting, because keeping world position can
            // leave a local scale derived from the parent.
            aObj.transform.localScale = Vector2.one;

            aObj.Populate(aItem);
            aObj.IsLastItem(aIsLastItem);
            // Rows report back through these delegates. HandleAddToCart receives aAdd = true when
            // the row is not yet an option.
            aObj.OnHandleAddToCart = HandleAddToCart;
            aObj.OnHandleExpandState = HandleExpandState;

            _Items.Add(aObj);
            _List.Add(aObj.gameObject);
        }

        protected void HandleAddToCart(string aID, bool aAdd)
        {
            if(aAdd)
            {
                if(AddItem != null)
                    AddItem(aID);
            }
            else
            {
                if(RemoveItem != null)
                    RemoveItem(aID);
            }
        }

        protected void HandleExpandState(bool aExpanded, string aID)
        {
            // Do scroll
            ConfigureListViewItem aDestination = null;
            foreach (var aItem in _Items)
            {
                // When expanding, only the row with the matching ID is asked to expand and all
                // others to collapse. When collapsing, every row is asked to collapse. SetExpanded
                // ignores rows that are already in that state or still animating.
                aItem.SetExpanded(aExpanded ? aItem.ID == aID : false);

                if(aItem.ID == aID && aExpanded)
                    aDestination = aItem; 
            }

            if(aDestination != null)
            {
                // Any earlier scroll is stopped, so rapid toggles never run two scrolls at once.
                StopCoroutine("ScrollToItem");
                StartCoroutine("ScrollToItem", aDestination);
            }

            if(!aExpanded && CollapseItem != null)
                CollapseItem(aID); 

            if(aExpanded && ExpandItem != null)
                ExpandItem(aID);
        }

        IEnumerator ScrollToItem(ConfigureListViewItem aItem)
        {
            // Waits one frame so the layout reflects the new state before the row position is
            // read.
            yield return 0;

            float aItemPosY = scroll.transform.InverseTransformPoint(aItem.transform.position).y;

            // This wait lets the row's 0.2 s resize and 0.2 s detail fade run before the content
            // and row positions are read again.
            yield return new WaitForSeconds(0.405f);

            var aDuration = 0.25f;
            float aTime = 0f;

            Vector2 aCPos = scroll.transform.InverseTransformPoint(scroll.content.position);
            Vector2 aIPos = scroll.transform.InverseTransformPoint(aItem.transform.position);

            // The list scrolls only when the row's local y, measured before the wait, is below 45.
            // The target offset is the content-to-row distance, clamped to content height minus
            // viewport height. For example, content 1000 tall in a 600 viewport allows at most
            // 400.
            if(aItemPosY < 45f)
            {
                var aMaxDisp = scroll.content.rect.height - scroll.viewport.rect.height;

                var aStartValue = scroll.content.anchoredPosition.y;
                var aEndValue = Mathf.Min(aMaxDisp, aCPos.y - aIPos.y);

                while(aTime < aDuration)
                {
                    float t = aTime / aDuration;
                    // SmoothStep over a quadOut-eased fraction moves anchoredPosition.y over 0.25
                    // s. The assignment after the loop pins the exact end value.
                    float T = Mathf.SmoothStep(aStartValue, aEndValue, Alsanex.UnityLib.Animation.Easing.quadOut(t));

                    scroll.content.anchoredPosition = new Vector2(scroll.content.anchoredPosition.x, T);

                    yield return 0;
                    aTime += Time.deltaTime;
                }

                scroll.content.anchoredPosition = new Vector2(scroll.content.anchoredPosition.x, aEndValue);
            }
        }

        IEnumerator EnableScrolling()
        {
            yield return 0;

            // After one frame for layout, the ScrollRect is enabled only when the content is
            // taller than its viewport.
            bool aEnableScroll = scroll.viewport.rect.height < scroll.content.rect.height;
            scroll.enabled = aEnableScroll;
        }
    }
}
