/*
 * Shows a full-screen menu of MenuItems as a single-column grid over a background image. Populate
 * clones the grid's item template for each entry, fills in its icon and label, records each
 * label's Text component for localisation, and hands the items to GridView before sizing the
 * cells. Resize runs again on InputController resize events while the view is enabled. Show and
 * Hide animate the grid and fade the background's brightness through the FadeImage coroutine. On
 * an animated hide, OnHideComplete is called when the fade ends, instead of by the base Hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanex.UnityLib.UI;
using UnityEngine.UI;
using System;
using Alsanex.UnityLib.Input;
using Alsanex.UnityLib.Animation;

namespace Lorneren.Bikes.View.Components { 

    public class RangeMenuView : BaseButtonBehavior
    {
        [Serializable]
        public class RangeMenuItem 
		{
            public string ID;
            public string Label;
            public Sprite Icon;
        }

        /// <summary>
        /// RangeMenuItem is marked Serializable, so these entries can be set in the Inspector.
        /// </summary>
        public List<RangeMenuView.RangeMenuItem> MenuItems = new List<RangeMenuView.RangeMenuItem>();
        public GridView GridView;
		public GameObject Background;

        protected List<GridViewItem> _items = new List<GridViewItem>();
        /// <summary>
        /// Keyed by Label, so two items with the same Label make Add throw.
        /// </summary>
        protected Dictionary<string, Text> _textComponents = new Dictionary<string, Text>();
        protected Image _bgImage;
        
        public Dictionary<string, Text> GetLocalizableText()
        {
            return _textComponents;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Subscribing and unsubscribing in pairs keeps the shared InputController from calling
            // a disabled view.
            InputController.Instance.Resize += OnResize;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            InputController.Instance.Resize -= OnResize;
        }

        protected override void Start()
        {
            base.Start();

            SetImageProperties();
        }

        public void Populate()
        {
            if (MenuItems == null || GridView == null) 
		    {
                return;
            }

            List<GridViewItem> aItems = new List<GridViewItem>();
            // A fresh dictionary on each Populate drops entries from any earlier population.
            _textComponents = new Dictionary<string, Text>();

		    foreach (RangeMenuView.RangeMenuItem aItem in MenuItems) 
		    {
                var aObject = Instantiate<GameObject>(GridView.gridViewItem.gameObject, GridView.transform);
                aObject.name = aItem.ID;
                // The template must have children named "Icon" and "Text".
                aObject.transform.Find("Icon").GetComponent<Image>().sprite = aItem.Icon;

                Text aText = aObject.transform.Find("Text").GetComponent<Text>();
                aText.text = aItem.Label;
                _textComponents.Add(aItem.Label, aText);

                GridViewItem aGridItem = aObject.GetComponent<GridViewItem>();
                // Items start hidden, with no animation.
                aGridItem.Hide(0, 0);
                aItems.Add(aGridItem);
            }

            // Cell size is set by Resize instead of by the grid itself.
            GridView.autoResizeGrid = false;
            GridView.gameObject.SetActive(true);
            GridView.Populate(aItems);

            Resize();
            InitButtons();
        }

        protected void OnResize(object aSender, UIResizeEventArgs aArgs)
        {
            Resize(aArgs.NewSize.x, aArgs.NewSize.y);
        }

        public void Resize(float aScreenWidth = 0, float aScreenHeight = 0)
        {
            // Screen pixels are divided by the UI scale to get canvas units.
            float _UIScale = UICanvasScaler.GetUIScale();

            if (aScreenWidth == 0) aScreenWidth = Screen.width;
            if (aScreenHeight == 0) aScreenHeight = Screen.height;

            Vector2 aCellSize = GridView.gridViewItem.preferredSize;

            float aWidth = aScreenWidth / _UIScale;
            float aMaxHeight = aScreenHeight / _UIScale * 0.7f;
            float aRatio = (aCellSize.y / aCellSize.x);
            float aResizedHeight = aRatio * aWidth;

            // Example: a 1080x1920 screen, scale 1, a 400x200 cell and 4 items. The width is 1080,
            // the aspect-based height is 540, and the cap is round(1344/4) = 336, so the minimum
            // is 336. The floor is 1920*0.5/4 = 240, so rows are 336 high.
            float aHeight = Math.Max(aScreenHeight / _UIScale * 0.5f / MenuItems.Count, Math.Min(aResizedHeight, Mathf.Round(aMaxHeight / MenuItems.Count)));

            GridView.gridGroup.cellSize = new Vector2(aWidth, aHeight);
            GridView.gridGroup.constraintCount = 1;

            // Resize can run from Populate before Start has cached the image.
            if (_bgImage == null) 
            {
                SetImageProperties();
            }

            ImageScaler aScaler = _bgImage.GetComponent<ImageScaler>();
            if (aScaler != null)
            {
                // With autoResize off, the scaler only updates when asked to here or in SetImage.
                aScaler.autoResize = false;
                aScaler.UpdateScale();
            }
        }

        protected void SetImageProperties()
        {
            _bgImage = Background.GetComponent<Image>();
            // The background starts opaque black; FadeImage then drives its brightness.
            _bgImage.color = new Color(0, 0, 0, 1);
        }

        public void SetImage(Texture2D aTexture)
        {
            // A null texture or a missing ImageScaler raises an exception that is logged as a
            // warning instead of propagating.
            try 
            {
                SetImageProperties();
                _bgImage.sprite = Sprite.Create(aTexture, new Rect(0, 0, aTexture.width, aTexture.height), new Vector2(0.5f, 0.5f));

                ImageScaler aScaler = _bgImage.GetComponent<ImageScaler>();
                aScaler.targetWidth = aTexture.width;
                aScaler.targetHeight = aTexture.height;
                aScaler.UpdateScale();
            }
            catch(Exception e)
            {
                Debug.LogWarning("Could not load background: " + e.Message);
            }
        }

        public void Dispose()
        {
            GridView.Dispose();

            if (_bgImage != null) _bgImage.sprite = null;

            _textComponents.Clear();
            _items.Clear();
        }

        public override void Show(float aDuration = 0.3f, float aStartDelay = 0)
        {
            // The base fade is turned off because the background fade is done by FadeImage.
            _FadeEnabled = false;
            
            base.Show(aDuration, aStartDelay);
            
            // With a zero duration the view appears without grid animation or fade.
            if (aDuration > 0)
            {
                GridView.Show(aDuration, aStartDelay);
                StartFadeImage(true);
            }
        }  
        
        public override void Hide(float aDuration = 0.3f, float aEndDelay = 0)
        {
            // Coroutines cannot start on an inactive object, so an inactive view, like a zero
            // duration, hides immediately through the base.
            if (aDuration > 0 && isActiveAndEnabled)
            {
                GridView.Hide(aDuration, aEndDelay);
                
                StartFadeImage(false);
            }
            else
            {
                _FadeEnabled = false;
                base.Hide(aDuration, aEndDelay);
            }
        }
        
        protected void StartFadeImage(bool aIn)
        {
            // The name-based Stop/Start pair ends any running fade before starting the next one.
            StopCoroutine("FadeImage");
            StartCoroutine("FadeImage", aIn);
        }

        IEnumerator FadeImage(bool aIn)
        {
            if (_bgImage == null) yield return 0;
            
            // Fading in goes from black (0) to white (1) and fading out goes the other way; the
            // three-argument Color keeps alpha at 1.
            float aTo = aIn ? 0 : 1;
            _bgImage.color = new Color(aTo, aTo, aTo);

            yield return new WaitForEndOfFrame();
            
            float aDuration = 0.6f;
            // The fade lasts 0.6 s with quadOut easing, one step per frame.
            for (float theTime = 0, theDuration = aDuration; theTime < theDuration; theTime += Time.deltaTime)
            {
                float t = Easing.quadOut(theTime / theDuration);
                t = aIn ? t : 1 - t;

                _bgImage.color = new Color(t, t, t);
                
                yield return 0;
            }
            
            aTo = aIn ? 1 : 0;
            _bgImage.color = new Color(aTo, aTo, aTo);

            // This completes the animated hide, since Hide skipped base.Hide on that path.
            if (!aIn) OnHideComplete();
        }
    }
}
