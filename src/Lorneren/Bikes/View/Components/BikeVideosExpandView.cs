/*
 * Shows a grid of bike videos, each with a thumbnail, an upper-cased label and a duration.
 * Populate requests every item's thumbnail through the TexturesProxy; once all requests have
 * settled, PopulateView builds one card per item from the grid's current template and shows the
 * view. A failed thumbnail is logged and still resolves, so that card simply has no icon and the
 * grid is not held back. While enabled, the view listens to the input controller's Resize event
 * and passes each new size to Resize.
 */
using System;
using System.Collections.Generic;
using Alsanex.UnityLib.Input;
using Alsanex.UnityLib.UI;
using UnityEngine;
using UnityEngine.UI;
using RSG;
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Core.Model.Proxies.Loading;

namespace Lorneren.Bikes.View.Components
{
    public class BikeVideosExpandView : BaseButtonBehavior
    {
        public class BikeVideoItem
        {
            public string ID;
            public string Label;
            public string ImageUrl;
            public string Duration;
            public Sprite Icon;
        }

        public List<BikeVideoItem> MenuItems = new List<BikeVideoItem>();
        public GridView GridView;
        public GridViewItem BikeVideoGridItem;
        public GameObject Container;

        protected List<GridViewItem> _items = new List<GridViewItem>();

        protected override void OnEnable()
        {
            base.OnEnable();
            // Subscribing here and unsubscribing in OnDisable keeps exactly one handler attached,
            // and only while the object is active.
            InputController.Instance.Resize += OnResize;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            InputController.Instance.Resize -= OnResize;
        }

        /// <summary>
        /// Always resolves: on success it stores a sprite covering the whole texture, with a
        /// centred pivot, in aItem.Icon; on failure it logs a warning.
        /// </summary>
        private IPromise LoadImage(BikeVideoItem aItem)
        {
            return new Promise((resolve, reject) =>
            {
                TexturesProxy theTexturesProxy = (TexturesProxy)ApplicationFacade.GetInstance().RetrieveProxy("TexturesProxy");
                theTexturesProxy.GetTexture(aItem.ImageUrl, TextureType.Thumbnail,false, delegate (float progress) { })
                .Then((texture) =>
                    {
                        aItem.Icon = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                        resolve();
                    })
                .Catch((e) =>
                    {
                        Debug.LogWarning("No media loaded for :" + aItem.ImageUrl);
                        resolve();
                    });
            });
        }

        public void Populate()
        {
            var promises = new List<IPromise>();

            MenuItems.ForEach(item =>
            {
                promises.Add(LoadImage(item));
            });

            // Waits until every thumbnail request has settled before building any card.
            Promise.All(promises).Then(() =>
            {
                PopulateView();
            })
            .Catch((e) =>
            {
                Debug.LogWarning(e.Message);
                PopulateView();
            });
        }

        protected void PopulateView()
        {
            if (MenuItems == null || GridView == null)
            {
                return;
            }

            List<GridViewItem> theItems = new List<GridViewItem>();

            foreach (BikeVideoItem theVO in MenuItems)
            {
                // The template is GridView.gridViewItem, not BikeVideoGridItem; it needs children
                // named Icon, Text and Icon/Duration/Text.
                GameObject theItem = GameObject.Instantiate(GridView.gridViewItem.gameObject, GridView.transform);
                theItem.name = theVO.ID;

                theItem.transform.Find("Icon").GetComponent<Image>().sprite = theVO.Icon;
                theItem.transform.Find("Text").GetComponent<Text>().text = theVO.Label.ToUpper();
                theItem.transform.Find("Icon/Duration/Text").GetComponent<Text>().text = theVO.Duration;

                GridViewItem theItemComponent = theItem.GetComponent<GridViewItem>();
                theItemComponent.Hide();
                theItems.Add(theItemComponent);
            }

            GridView.autoResizeGrid = true;
            GridView.Populate(theItems);
            GridView.UpdateGrid();
            Resize();
            Show();
        }

        /// <summary>
        /// Deactivates the view and destroys the BikeVideoGridItem object; the reference is cleared
        /// so a second call skips the destroy.
        /// </summary>
        public void Dispose()
        {
            gameObject.SetActive(false);

            if (BikeVideoGridItem != null)
            {
                DestroyImmediate(BikeVideoGridItem.gameObject);
            }

            BikeVideoGridItem = null;
            GridView.Dispose();
            _items.Clear();
        }

        public override void Show(float aDuration = 0.3f, float aStartDelay = 0)
        {
            _FadeEnabled = false;
            base.Show(aDuration, aStartDelay);
            GridView.Show(aDuration, aStartDelay);
            InitButtons();
        }


        public override void Hide(float aDuration = 0.3f, float aEndDelay = 0)
        {
            _FadeEnabled = false;
            GridView.Hide(aDuration, aEndDelay);
            base.Hide(aDuration, aEndDelay);
        }

        protected override void HandleButtonClick(string aName)
        {
            // Any name containing expand, such as expandButton, is passed to the base handler as
            // collapse.
            if (aName.IndexOf("expand") != -1)
            {
                aName = "collapse";
            }

            base.HandleButtonClick(aName);
        }

        protected void OnResize(object aSender, UIResizeEventArgs aArgs)
        {
            Resize(aArgs.NewSize.x, aArgs.NewSize.y);
        }

        #region API

        public void Resize(float aScreenWidth = 0, float aScreenHeight = 0)
        {

        }
        #endregion

    }
}
