/*
 * Shows an expandable list of categories with thumbnails and item counts. Populate asks
 * TexturesProxy for every MenuItem's image, and each load resolves even on failure, so Promise.All
 * waits for every load. PopulateView then clones the grid template per item, shows the icon and an
 * upper-cased "LABEL (count)" text, lets the grid size itself and shows the view. Button names
 * containing "expand" are forwarded to the base click handling as "collapse".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Core.Model.Proxies.Loading;
using Alsanex.UnityLib.Animation;
using Alsanex.UnityLib.Input;
using Alsanex.UnityLib.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components {
    public class RangeSelectExpandView : BaseButtonBehavior
    {
        /// <summary>
        /// Without [Serializable], Unity does not show MenuItems in the Inspector, so entries must
        /// be added from code.
        /// </summary>
        public class CategorySelectItem 
        {
            public string ID;
            public string Label;
            public int Count;
            public string ImageUrl;
            public Sprite Icon;
        }
            
        public List<RangeSelectExpandView.CategorySelectItem> MenuItems = new List<RangeSelectExpandView.CategorySelectItem>();
        public GridView GridView;
        public GridViewItem RangeSelectItem;
        public GameObject Container;

        protected List<GridViewItem> _items = new List<GridViewItem>();
        
        protected override void OnEnable()
        {
            base.OnEnable();

            InputController.Instance.Resize += OnResize;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            InputController.Instance.Resize -= OnResize;
        }

        RSG.IPromise LoadImage(CategorySelectItem aItem)
        {
            // Resolves whether or not the texture loads; on failure Icon keeps its previous value
            // and a warning is logged.
            return new RSG.Promise((resolve, reject) =>
            {
                // The proxy is looked up by its registered name on each call.
                TexturesProxy aTextureProxy = ApplicationFacade.GetInstance().RetrieveProxy("TexturesProxy") as TexturesProxy;
                aTextureProxy.GetTexture(aItem.ImageUrl, TextureType.Thumbnail, false, progress => { }).Then(texture =>
                {
                    aItem.Icon = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    resolve();
                }).Catch(e => {
                    Debug.LogWarning("No media loaded for :" + aItem.ImageUrl);
                    resolve();
                });
            });
        }

        public void Populate()
        {
            List<RSG.IPromise> promises = new List<RSG.IPromise>();

            MenuItems.ForEach(item => promises.Add(LoadImage(item)));
            // The view is built even if the combined promise fails, so the list still appears.
            RSG.Promise.All(promises).Then(() => PopulateView()).Catch(e => {
                PopulateView();
                Debug.LogWarning(e.Message);
            });
        }

        protected void PopulateView()
        {
            if (MenuItems == null || GridView == null) 
		    {
                return;
            }

            List<GridViewItem> aItems = new List<GridViewItem>();

            foreach (RangeSelectExpandView.CategorySelectItem aItem in MenuItems) 
            {
                var aObject = Instantiate<GameObject>(GridView.gridViewItem.gameObject, GridView.transform);
                aObject.name = aItem.ID;
                aObject.transform.Find("Icon").GetComponent<Image>().sprite = aItem.Icon;
                // Example: Label "Road" with Count 12 shows "ROAD (12)".
                aObject.transform.Find("Text").GetComponent<Text>().text = aItem.Label.ToUpper() + " (" + aItem.Count + ")";
                
                GridViewItem aGridItem = aObject.GetComponent<GridViewItem>();
                aGridItem.Hide(0, 0);
                aItems.Add(aGridItem);
            }

            // Unlike RangeMenuView, the grid sizes its own cells here.
            GridView.autoResizeGrid = true;
            GridView.Populate(aItems);
            GridView.UpdateGrid();

            Resize();
            Show();
        }

        public void Dispose()
        {
            // The view is deactivated before the extra item template is destroyed and the grid is
            // cleared.
            gameObject.SetActive(false);
            if (RangeSelectItem != null) DestroyImmediate(RangeSelectItem.gameObject);
            RangeSelectItem = null;

            GridView.Dispose();
            _items.Clear();
        }

        public override void Show(float aDuration = 0.3f, float aStartDelay = 0)
        {
            _FadeEnabled = false;
            base.Show(aDuration, aStartDelay);
            GridView.Show(aDuration, aStartDelay);
            // Buttons are set up after the grid is shown, once the items exist.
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
            // Any name containing "expand", such as "expandButton", is forwarded as "collapse".
            if (aName.IndexOf("expand") != -1) aName = "collapse";
            base.HandleButtonClick(aName);
        }

        protected void OnResize(object aSender, UIResizeEventArgs aArgs)
        {
            Resize(aArgs.NewSize.x, aArgs.NewSize.y);
        }
        
        public void Resize(float aScreenWidth = 0, float aScreenHeight = 0)
        {
        }
    }
}
