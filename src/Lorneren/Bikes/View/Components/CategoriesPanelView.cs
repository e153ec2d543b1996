/*
 * Shows bike categories as a carousel of panels, three at a time, with a More panel that lists
 * every model in a category. AddCategory builds one panel per category from templates, holding a
 * few model buttons, and appends it to categories. currentCategories holds the three visible
 * indices, and categoryOffset rotates them when buttons or swipes call Next or Previous. Each
 * rotation calls Show again, which restarts DoShow to lay out and reveal the three panels.
 * CheckPos repeats the layout once all three exist. Model clicks in a panel or in the More panel
 * pass the category and model index to OnSelectModel.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Alsanex.UnityLib.Input;
using static Alsanex.UnityLib.Input.FingerGestures;

using Lorneren.Bikes.Controller;
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Configuration;
using Alsanex.UnityLib.UI;
using System.Linq;
using Alsanex.UnityLib.Animation;
using Lorneren.Bikes.View.Enums;
using Lorneren.Bikes.View.Components.ModelsPanel;

namespace Lorneren.Bikes.View.Components
{
    public class CategoriesPanelView : BaseView
    {
        public HandleModelSelectionFromCategory OnSelectModel;
        public OnButtonClick OnButtonClick;

        // UI
        public GameObject Carousel;
        public GameObject PanelTemplate;
        public GameObject BikeTemplate;
        public GameObject MorePanel;

        public Button NextButton;
        public Button PreviousButton;

        public Text Title;

        // State
        private int [] currentCategories;
        /// <summary>
        /// Rotation of the carousel. UpdateCategoryOrder wraps it back to 0 at plus or minus the
        /// category count.
        /// </summary>
        private int categoryOffset;
        private List<Transform> categories = new List<Transform>();
        /// <summary>
        /// Time of the latest touch start, which HandleSwipe uses to accept only quick swipes.
        /// </summary>
        private float _TouchStart;

        // Methods
        public bool IsVisible()
        {
            return _IsVisible;
        }

        public override void Show(float delay = 0.4f)
        {
            AddListeners();

            MorePanel.SetActive(false);
            // The list is copied before the loop because DestroyImmediate removes children while
            // the loop runs.
            foreach (Transform child in MorePanel.transform.Find("Panel/Container").Cast<Transform>().ToList())
            {
                GameObject.DestroyImmediate(child.gameObject);
            }

            this.gameObject.SetActive(true);

            // Stops any earlier DoShow or CheckPos, so rapid Next or Previous clicks do not run
            // layouts at the same time.
            StopAllCoroutines();
            StartCoroutine("DoShow", delay);
            StartCoroutine("CheckPos");

            _IsVisible = true;
        }

        /// <summary>
        /// Checks each frame until there are more than two panels, three indices and all three
        /// indexed panels exist. It then lays them out once as DoShow does and hides the Overlay,
        /// which ends the loop.
        /// </summary>
        private IEnumerator CheckPos()
        {
            bool ok = false;
            while(!ok) {
                ok = categories != null && categories.Count > 2
                       && currentCategories != null && currentCategories.Length > 2
                       && categories[currentCategories[0]] != null && categories[currentCategories[1]] != null && categories[currentCategories[2]] != null;

                if(ok) {
                    // Left edge shift that grows as the parent shrinks: parent scale 1 gives -100,
                    // and parent scale 0.8 gives -120.
                    float x = -(100f * (1f + (1f - this.transform.parent.localScale.x)));

                    Vector3 v = categories[currentCategories[0]].localPosition;
                    v.x = x;
                    categories[currentCategories[0]].localPosition = v;

                    v = categories[currentCategories[1]].localPosition;
                    v.x = GetComponent<RectTransform>().rect.width * 0.3333336f + x;
                    categories[currentCategories[1]].localPosition = v;

                    v = categories[currentCategories[2]].localPosition;
                    v.x = GetComponent<RectTransform>().rect.width * 0.3333336f * 2f + x;
                    categories[currentCategories[2]].localPosition = v;

                    this.transform.Find("Overlay").gameObject.SetActive(false);
                }

                yield return new WaitForEndOfFrame();
            }
        }

        private IEnumerator DoShow(float delay = 0f)
        {
            // Bikes on every panel are hidden before the delay, so panels that stay visible replay
            // their reveal.
            foreach (Transform aChild in categories)
            {
                aChild.GetComponent<CategoryItem>().HideBikes();
            }

            yield return new WaitForSeconds(delay);

            // The first show, or the first after RemoveAllCategories, starts with panels 0, 1 and
            // 2.
            if(currentCategories == null) {
                currentCategories = new int[3];
                currentCategories[0] = 0;
                currentCategories[1] = 1;
                currentCategories[2] = 2;
            }

            float x = -(100f * (1f + (1f - this.transform.parent.localScale.x)));

            foreach(Transform child in categories) {
                // Slot 0 sits at the shifted left edge, slot 1 one third of the view width further
                // right, and slot 2 two thirds further. They reveal with delays of 0.1, 0.2 and
                // 0.3, and every other panel is deactivated.
                if(categories.IndexOf(child) == currentCategories[0]) {
                    child.gameObject.SetActive(true);
                    child.GetComponent<SoftMasking.SoftMask>().enabled = true;

                    Vector3 tp = child.localPosition;
                    tp.x = x;
                    child.localPosition = tp;
                    child.GetComponent<CategoryItem>().Show(0.1f);
                } else if(categories.IndexOf(child) == currentCategories[1]) {
                    child.gameObject.SetActive(true);
                    child.GetComponent<SoftMasking.SoftMask>().enabled = true;

                    Vector3 tp = child.localPosition;
                    tp.x = GetComponent<RectTransform>().rect.width * 0.3333336f + x;
                    child.localPosition = tp;
                    child.GetComponent<CategoryItem>().Show(0.2f);
                } else if(categories.IndexOf(child) == currentCategories[2]) {
                    child.gameObject.SetActive(true);
                    // Only the rightmost panel has its soft mask turned off.
                    child.GetComponent<SoftMasking.SoftMask>().enabled = false;

                    Vector3 tp = child.localPosition;
                    tp.x = GetComponent<RectTransform>().rect.width * 0.3333336f * 2f + x;
                    child.localPosition = tp;
                    child.GetComponent<CategoryItem>().Show(0.3f);
                } else {
                    child.gameObject.SetActive(false);
                }
            }

            try {
                // Later siblings draw on top, so the leftmost panel ends up in front. With fewer
                // than three panels the index lookup throws, and that is only logged.
                categories[currentCategories[2]].SetSiblingIndex(0);
                categories[currentCategories[1]].SetSiblingIndex(1);
                categories[currentCategories[0]].SetSiblingIndex(2);
            } catch(Exception err) {
                Debug.LogWarning("Could not set sibling index: " + err.Message);
            }
        }

        public void ShowView()
        {
            // Resets the rotation but keeps currentCategories.
            categoryOffset = 0;
            this.gameObject.SetActive(true);
        }

        public override void Hide(float delay = 0f)
        {
            this.gameObject.SetActive(false);
            _IsVisible = false;
            RemoveListeners();
        }

        private void HandleBeginTouch(object sender, MonoTouchEventArgs eventData)
        {
            _TouchStart = Time.time;
        }

        private void HandleSwipe(object aSender, MonoTouchEventArgs eventData)
        {
            // Swipes that end more than 0.2 seconds after the touch began are ignored. A right
            // swipe goes back and a left swipe goes forward.
            if (Time.time - _TouchStart > 0.2000f) return;
            if (eventData.Direction == SwipeDirection.Right) PreviousClick();
            else if (eventData.Direction == SwipeDirection.Left) NextClick();
        }

        public void AddListeners()
        {
            // All listeners are cleared first because Show calls this on every rotation.
            NextButton.onClick.RemoveAllListeners();
            PreviousButton.onClick.RemoveAllListeners();

            // Arrows appear only with more than three categories, since with three or fewer all
            // panels already show.
            if (categories.Count > 3)
            {
                 NextButton.gameObject.SetActive(true);
                PreviousButton.gameObject.SetActive(true);
                NextButton.onClick.AddListener(NextClick);
                PreviousButton.onClick.AddListener(PreviousClick);
            }
            else
            {
                NextButton.gameObject.SetActive(false);
                PreviousButton.gameObject.SetActive(false);
            }

            // Removing before adding keeps exactly one subscription no matter how often this runs.
            InputController.Instance.BeginTouch -= HandleBeginTouch;
            InputController.Instance.Swipe -= HandleSwipe;
            InputController.Instance.BeginTouch += HandleBeginTouch;
            InputController.Instance.Swipe += HandleSwipe;


            // More/Close
			MorePanel.transform.Find("Panel/CloseButton").GetComponent<Button>().onClick.AddListener(delegate {
				// Closing hides the More panel and destroys its model buttons at the end of the
				// frame.
				MorePanel.SetActive(false);
				foreach (Transform child in MorePanel.transform.Find("Panel/Container"))
				{
					GameObject.Destroy(child.gameObject);
				}
			});


        }

        public void RemoveListeners()
        {
            NextButton.onClick.RemoveListener(NextClick);
            PreviousButton.onClick.RemoveListener(PreviousClick);
            InputController.Instance.BeginTouch -= HandleBeginTouch;
            InputController.Instance.Swipe -= HandleSwipe;

			// This removes every listener on the close button, including the ones AddListeners
			// added.
			MorePanel.transform.Find("Panel/CloseButton").GetComponent<Button>().onClick.RemoveAllListeners();
        }

        protected void UpdateCategoryOrder(int aDirection = 1)
        {
            categoryOffset += aDirection;

            // Example with 5 categories: an offset of 5 or -5 goes back to 0.
            if (categoryOffset == categories.Count || categoryOffset == -categories.Count) categoryOffset = 0;

            for (int i = 0; i < 3; i++)
            {
                // Each slot index wraps once into range. With 5 categories, an offset of 4 gives
                // 4, 0, 1 and an offset of -1 gives 4, 0, 1. currentCategories must already exist,
                // which DoShow ensures.
                int trueIndex = i + categoryOffset;
                if (trueIndex < 0) trueIndex = i + categoryOffset + categories.Count;
                if (trueIndex >= categories.Count) trueIndex = i + categoryOffset - categories.Count;
                currentCategories[i] = trueIndex;
            }
        }

        protected void NextClick()
        {
            UpdateCategoryOrder(1);
            // Show with no delay re-lays out the panels at once in their new order.
            Show(0f);
        }

        protected void PreviousClick()
        {
            UpdateCategoryOrder(-1);
            Show(0f);
        }

        private void ModelSelectHandler(BikeCategory category, int index)
        {
            if (OnSelectModel != null)
            {
                OnSelectModel(category, index);
            }
        }

        protected void OnMoreClick(BikeCategory category, List<BikeConfiguration.Model> models)
        {
            MorePanel.SetActive(true);
            MorePanel.transform.Find("Panel/Text").GetComponent<Text>().text = category.ToString();

            Transform container = MorePanel.transform.Find("Panel/Container");

            int i = 0;
            int max = 200;
            foreach (BikeConfiguration.Model model in models)
            {
                // The spawn position is replaced below by the local layout.
                GameObject child = GameObject.Instantiate(BikeTemplate, new Vector2(200 + 60 * (i%3), -140 * i), Quaternion.identity, container) as GameObject;
                child.SetActive(true);
                child.name = model.Name;
                child.transform.Find("Label/Text").GetComponent<Text>().text = model.NameStr.ToUpper();

                // Items run in columns of three: every third item moves the column 300 right, and
                // within a column each item steps 60 right and 160 down. Example: item 4 is in
                // column 2 at x 560, y -160.
                if (i > 0 && i % 3 == 0) max += 300;

                float x = max + 60 * (i % 3);
                float y = -160 * (i % 3);
                child.transform.localPosition = new Vector2(x, y);


                // A model whose thumbnail cannot be turned into a sprite is still listed; the
                // failure is only logged.
                try
                {
                    child.transform.Find("Image").GetComponent<Image>().sprite = Sprite.Create(model.Thumb, new Rect(0f, 0f, model.Thumb.width, model.Thumb.height), new Vector2(0.5f, 0.5f));
                }
                catch (Exception)
                {
                    Debug.LogWarning("Could not load thumb for model : " + model.Name);
                }
                    

                child.transform.Find("Label/New").gameObject.SetActive(model.isNew);

                // A copy of i is captured so each button keeps its own index rather than the last
                // value of i.
                int modelIndex = i;
                child.GetComponent<Button>().onClick.AddListener(delegate
                {
                    ModelSelectHandler(category, modelIndex);
                });

                i++;
            }
        }

        public bool HasCategories()
        {
            return categories != null && categories.Count > 0;
        }

        public void RemoveAllCategories()
        {
            foreach (Transform panelObj in categories)
            {
                // Destroyed at once so new panels built in the same frame do not sit beside the
                // old ones.
                GameObject.DestroyImmediate(panelObj.gameObject);
            }

            categories.Clear();
            // Cleared so the next DoShow starts over at panels 0, 1 and 2.
            currentCategories = null;
        }

        public void AddCategory(BikeCategory category, List<BikeConfiguration.Model> models, Texture2D image)
        {
            GameObject theObj = Instantiate(PanelTemplate) as GameObject;
            // The panel is parented with worldPositionStays false, so it keeps the template's
            // local layout inside the carousel.
            theObj.transform.SetParent(Carousel.transform, false);
            theObj.SetActive(true);

            theObj.name = category.ToString();
            if (image != null) theObj.transform.Find("Image").GetComponent<Image>().sprite = Sprite.Create(image, new Rect(0f, 0f, image.width, image.height), new Vector2(0.5f, 0.5f));

            Text text = theObj.GetComponentInChildren<Text>();
            text.text = category.ToString().ToUpper();
            // The title uses the same parent-scale shift as the carousel layout, so it lines up
            // with the panel's left edge.
            text.GetComponent<RectTransform>().offsetMin = new Vector2(-(100f * (1f + (1f - this.transform.parent.localScale.x))), text.GetComponent<RectTransform>().offsetMin.y);


            theObj.transform.SetAsFirstSibling();


            // More
            text.GetComponent<Button>().onClick.AddListener(delegate
            {
                OnMoreClick(category, models);
            });


            // Screens narrower than 1.8:1 show four bikes, for example 1920x1080 at 1.78, and
            // wider ones show three, for example 2560x1080 at 2.37.
            int threshold = ((float)Screen.width / (float)Screen.height < 1.8f) ? 4 : 3;

            Button moreButton = theObj.transform.Find ("MoreButton").GetComponent<Button>();
            if (moreButton != null) {
                // The More button appears only when some models do not fit in the panel.
                moreButton.gameObject.SetActive(models.Count > threshold);

                moreButton.onClick.AddListener(delegate
                {
                    OnMoreClick(category, models);
                });
            }


            int j = 0;
            foreach (BikeConfiguration.Model model in models)
            {
                if (j >= threshold) break;

                GameObject child = Instantiate(BikeTemplate) as GameObject;
                child.transform.SetParent(theObj.transform.Find("Bikes"), false);
                child.SetActive(true);

                child.name = model.Name;
                child.transform.Find("Label/Text").GetComponent<Text>().text = model.NameStr.ToUpper();
                // Bikes step 30 right and 140 down from (350, -40); for example, j 2 goes to (410,
                // -320).
                child.transform.localPosition = new Vector2(350 + 30 * j, (-140 * j) - 40);

                try
                {
                    child.transform.Find("Image").GetComponent<Image>().sprite = Sprite.Create(model.Thumb, new Rect(0f, 0f, model.Thumb.width, model.Thumb.height), new Vector2(0.5f, 0.5f));
                }
                catch (Exception)
                {
                    Debug.LogWarning("Could not load thumb for model : " + model.Name);
                }

                child.transform.Find("Label/New").gameObject.SetActive(model.isNew);

                // A copy of j is captured so each button keeps its own index.
                int modelIndex = j;
                child.GetComponent<Button>().onClick.AddListener(delegate
                {
                    ModelSelectHandler(category, modelIndex);
                });

                j++;
            }

            // The list order gives the indices that currentCategories points to.
            categories.Add(theObj.transform);

            float aspect = (float)Screen.width / (float)Screen.height;
            // On screens narrower than 1.4:1 the bikes are enlarged and moved left. For example,
            // 4:3 (1.33) scales them by about 0.75 inverse, so 1.33, and shifts the left offset to
            // -133.
            if (aspect < 1.4f)
            {
                Transform bikes = theObj.transform.Find("Bikes");
                bikes.localScale = Vector3.one / aspect;
                (bikes as RectTransform).offsetMin = new Vector2(-(aspect * 100f), (bikes as RectTransform).offsetMin.y);
            }
        }
    }
}
