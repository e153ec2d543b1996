/*
 * Side menu that lists accessory categories as buttons, which fade in and out through a ListTween.
 * Populate destroys the previous buttons and instantiates one Template copy per category under the
 * cached Content transform. It then registers each button in the ListTween's list and calls
 * InitButtons, and SelectButton highlights the button whose CategoryID matches. Show and Hide
 * check _IsVisible, so repeated calls do nothing. Hide deactivates the object only when the
 * fade-out callback reaches OnHideComplete.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.View.Components.Animation;
using Alsanex.UnityLib.UI;

namespace Lorneren.Bikes.View.Components.Configure
{
    /// <summary>
    /// Menu for Accesories Categories, on the side
    /// </summary>
    public class ConfigureMenuView : BaseButtonBehavior
    {
        public ScrollRect ScrollRect;
        public ConfigureMenuViewItem Template;

        protected ListTween TheListTween;
        private RectTransform _Layout;
        protected List<ConfigureMenuViewItem> _Items = new List<ConfigureMenuViewItem>();
        #region Configurable in editor

        public string EaseIn = "expoOut"; // name of the ease to use
        public string EaseOut = "expoIn"; // name of the ease to use
 
        public float AnimDurationIn = 0.4f;
        public float AnimDurationOut = 0.2f;

        #endregion

        protected override void OnEnable()
        {
            // Lookups are cached on the first enable. _Layout is the descendant at
            // Buttons/Mask/Content, searched from the first RectTransform found, which is this
            // object's own when it has one.
            if(TheListTween == null)
                TheListTween = GetComponent<ListTween>();

            if(_Layout == null)
                _Layout = (RectTransform)transform.GetComponentInChildren<RectTransform>().Find("Buttons/Mask/Content");
        }

        public override void Show(float aDuration = 0.3f, float aStartDelay = 0f)
        {
            if(!_IsVisible)
            {
                _IsVisible = true;
                this.gameObject.SetActive(true);

                // Resets the scroll to the top, where 1 is top, and re-enables input. A duration
                // approximately 0 is passed to FadeIn as true.
                ScrollRect.verticalNormalizedPosition = 1f;
                _CanvasGroup.blocksRaycasts = true;
                TheListTween.FadeIn(Mathf.Approximately(aDuration, 0f));
            }
        }


        public override void Hide(float aDuration = 0.3f, float aEndDelay = 0f)
        {
            if(_IsVisible)
            {
                _IsVisible = false;

                _CanvasGroup.blocksRaycasts = false;

                // The object stays active during the fade-out so the tween can run. OnHideComplete
                // deactivates it afterward.
                this.gameObject.SetActive(true);
                TheListTween.FadeOut(() => OnHideComplete(), Mathf.Approximately(aDuration, 0f));
            }
            else
            {
                // If the menu is already marked hidden but the object is still active, it is
                // deactivated at once without a fade.
                if(gameObject.activeSelf)
                    OnHideComplete();
            }
        }

        protected override void OnHideComplete()
        {
            ScrollRect.verticalNormalizedPosition = 1f;
            this.gameObject.SetActive(false);
        }

        public void SelectButton(string aID)
        {
            foreach(var aItem in _Items)
                aItem.SetSelected(aItem.CategoryID == aID);
        }

        public void Populate(List<AccessoryCategoryItemVO> aItems)
        {
            ClearItems();

            // The tween list is rebuilt alongside _Items, so both hold the same buttons in the
            // same order.
            TheListTween._List.Clear();

            foreach(var aItem in aItems)
            {
                var aCategoryItem = Instantiate(Template, _Layout.transform);
                // ConfigureMenuViewItem stores CategoryID as the GameObject's name.
                aCategoryItem.CategoryID = aItem.CatergoryID;
                aCategoryItem.SetLabel(aItem.CategoryName);

                _Items.Add(aCategoryItem);
                TheListTween._List.Add(aCategoryItem.gameObject);
            }
            InitButtons();
        }

        // Deletes all the children elements in the layout container
        protected void ClearItems()
        {
            // DestroyImmediate removes the old buttons at once, before the new ones are created
            // under the same parent in the same call.
            foreach(var aItem in _Items)
                DestroyImmediate(aItem.gameObject);

            _Items.Clear();
        }

        struct ScaleParams
        {
            public bool FadeIn { get; set; }
            public float Duration { get; set; }
            public System.Func<float, float> Ease { get; set; }
        }
    }
}
