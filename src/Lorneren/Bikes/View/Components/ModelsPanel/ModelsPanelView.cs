/*
 * Drives a carousel of bike models. SetModels rebuilds the carousel's items from a model list, and
 * Show and Hide run timed coroutines that reveal or hide the carousel and then each item's UI in
 * turn. Each item is named after its model, and the carousel's select and focus callbacks use that
 * name to find the item again. Selection goes out through OnSelectModel with the item's index in
 * ModelItems, and button clicks through OnButtonClick with the model name and the button's name.
 * Coroutines are started and stopped by name, so Show and Hide can cancel each other's pending
 * steps.
 */
using System.Collections;
using System.Collections.Generic;
using Lorneren.Bikes.Configuration;
using Alsanex.UnityLib.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components.ModelsPanel
{
    public class ModelsPanelView : BaseView
    {
        public HandleModelSelection OnSelectModel;
        public OnButtonSelected OnButtonClick;

        public CarouselView Carousel;
        public GameObject ItemTemplate;

        public List<Text> ConfigureText
        {
            get
            {
                // Collects one label per item, in ModelItems order, by a path from the item root;
                // each item is expected to contain that path.
                var retList = new List<Text>();
                ModelItems.ForEach((item) =>
                {
                    retList.Add(item.gameObject.transform.Find("UI/Buttons/Configure/ConfigureText").GetComponent<Text>());
                });
                return retList;
            }
        }

        public List<Text> WebsiteText
        {
            get
            {
                var retList = new List<Text>();
                ModelItems.ForEach((item) =>
                {
                    retList.Add(item.gameObject.transform.Find("UI/Buttons/Website/WebsiteText").GetComponent<Text>());
                });
                return retList;
            }
        }

        public List<Text> VideoText
        {
            get
            {
                var retList = new List<Text>();
                ModelItems.ForEach((item) =>
                {
                    retList.Add(item.gameObject.transform.Find("UI/Buttons/Video/VideoText").GetComponent<Text>());
                });
                return retList;
            }
        }

        public List<Text> RemoveText
        {
            get
            {
                var retList = new List<Text>();
                ModelItems.ForEach((item) =>
                {
                    var t = item.gameObject.transform.Find("UI/Buttons/Remove/Text");
                    // Unlike the other label lists, this one allows a missing path, because
                    // AddModel detaches the remove button from items whose prefab is already
                    // loaded.
                    if(t != null)
                    {
                        retList.Add(t.GetComponent<Text>());
                    }
                });
                return retList;
            }
        }

        public RawImage RenderItem;

        public List<ModelsPanelItem> ModelItems = new List<ModelsPanelItem>();

        public int bikeIndex;

        private Material _RenderItemMaterial;
        protected float _GryoRads;

        protected Animator Animation;

        public ModelsPanelView() {}

        public void SetModels(List<BikeConfiguration.Model> models)
        {
            // Old items are dropped from the list and their GameObjects destroyed immediately, so
            // the carousel is empty before new items are parented to it in this same call.
            ModelItems.Clear();

            var children = new List<GameObject>();
            foreach (Transform child in Carousel.transform)
            {
                children.Add(child.gameObject);
            }

            children.ForEach((child) =>
            {
                DestroyImmediate(child);
            });

            var carouselGO = Carousel.gameObject;
            // The CarouselView component is replaced by a fresh one on the same GameObject, which
            // resets its state. The handlers at the end are attached to this new instance.
            DestroyImmediate(Carousel);

            Carousel = carouselGO.AddComponent<CarouselView>();
            Carousel._Initiated = false;
            Carousel.gameObject.SetActive(false);


            // Models are added last to first, and only when they have an image. ModelItems is
            // therefore the reverse of the input without imageless models: [A, B, C] gives [C, B,
            // A].
            for (var i = models.Count - 1; i >= 0; i--)
            {
                var model = models[i];

                if (model.Image != null)
                {
                    AddModel(model);
                }

                // This runs on every pass, so the carousel stays inactive only when the list is
                // empty.
                Carousel.gameObject.SetActive(true);
            }

            // Initiate runs after all items exist, so the carousel sees the full set.
            Carousel.Initiate();

            Carousel.OnSelectItem += ModelSelectHandler;
            Carousel.OnItemFocused += ItemFocusHandler;
        }

        public ModelsPanelItem GetModelItemByName(string id)
        {
            return ModelItems.Find((item) =>
            {
                return item.name == id;
            });
        }

        protected override void Start()
        {
            if (_IsVisible)
            {
                Carousel.Show();
            }
        }

        protected void InitShader()
        {
            // Loads the wipe shader from Resources into a new material for RenderItem, and gives
            // it the screen size and an angle of 0.7.
            var shader = Resources.Load("Materials/WipeShader") as Shader;
            _RenderItemMaterial = new Material(shader);

            RenderItem.material = _RenderItemMaterial;

            _RenderItemMaterial.SetFloat("_RectWidth", Screen.width);
            _RenderItemMaterial.SetFloat("_RectHeight", Screen.height);
            _RenderItemMaterial.SetFloat("_Angle", 0.7f);
        }

        public override void Show(float delay = 0.0f)
        {
            // Cancels a pending hide so the carousel is not hidden after being shown again.
            StopCoroutine("AnimateOut");
            _IsVisible = true;

            gameObject.SetActive(true);

            if (Carousel)
            {
                Carousel._DestIndex = bikeIndex;
                Carousel.Show();

                // The item UI appears 0.4 seconds later, through AnimateIn and ShowUI.
                StartCoroutine("AnimateIn");
            }
        }

        public override void Hide(float delay = 0.0f)
        {
            // The animated path needs the panel active, since coroutines cannot start on an
            // inactive GameObject. Otherwise the panel is simply deactivated.
            if (_IsVisible && gameObject.activeSelf && Carousel != null)
            {
                StopCoroutine("AnimateIn");
                StopCoroutine("AnimateUIIn");
                HideUI();
                StartCoroutine("AnimateOut");
            }
            else
            {
                gameObject.SetActive(false);
            }

            _IsVisible = false;
        }

        public void HideUI()
        {
            StartCoroutine("AnimateUIOut");
        }

        private IEnumerator AnimateUIOut()
        {
            // Hides items from the last to the first, 0.03 seconds apart.
            var count = ModelItems.Count - 1;
            while (count >= 0)
            {
                ModelItems[count--].HideUI();

                yield return new WaitForSeconds(0.03f);
            }
        }

        public void ShowUI()
        {
            StartCoroutine("AnimateUIIn");
        }

        private IEnumerator AnimateUIIn()
        {
            // Shows items from last to first, waiting 0.05 seconds before each. Since ModelItems
            // is reversed, this follows the order of the list given to SetModels.
            var count = ModelItems.Count - 1;
            while (count >= 0)
            {
                yield return new WaitForSeconds(0.05f);
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                }

                ModelItems[count--].ShowUI();
            }

            // Once every item is shown, the carousel becomes the event system's selected object
            // and is sent back to bikeIndex.
            EventSystem.current.SetSelectedGameObject(Carousel.gameObject);

            Carousel._DestIndex = bikeIndex;
        }

        private void Awake()
        {
        }

        private IEnumerator AnimateIn()
        {
            yield return new WaitForSeconds(0.4f);
            ShowUI();
        }

        private IEnumerator AnimateOut()
        {
            yield return new WaitForSeconds(0.2f);
            Carousel.Hide();
        }

        private void ItemFocusHandler(string name)
        {
            // Matches on GameObject name, which AddModel set to the model's Name.
            var item = ModelItems.Find((mI) => mI.name == name);
            item.ShowButtons();
        }

        private void ModelSelectHandler(string name)
        {
            if (OnSelectModel != null)
            {
                // The index is the position in ModelItems, which is reversed from the list given
                // to SetModels. With [A, B, C], selecting A reports index 2.
                var index = ModelItems.IndexOf(GetModelItemByName(name));
                OnSelectModel(name, index);
            }
        }

        private void AddModel(BikeConfiguration.Model model)
        {
            var itemGO = (GameObject)GameObject.Instantiate(ItemTemplate);

            // Passing false for worldPositionStays keeps the template's local layout under the
            // carousel.
            itemGO.transform.SetParent(Carousel.transform, false);
            itemGO.SetActive(true);
            itemGO.name = model.Name;

            var modelItemComp = itemGO.GetComponent<ModelsPanelItem>();
            modelItemComp.Setup(model.Image, null);

            modelItemComp.Titles.ForEach((title) =>
            {
                title.text = model.NameStr.ToUpper();
            });

            // The item follows later model state changes. When the model becomes NotLoaded, the
            // download label shows its size again.
            model.OnStateChange += (m) =>
            {
                modelItemComp.SetState(model.State);

                if (model.State == Model.Enums.ModelState.NotLoaded)
                {
                    modelItemComp.ConfigureButton.DownloadText.text = model.SizeStr;
                }
            };
            // Applies the current state once, since the handler above only fires on changes.
            modelItemComp.SetState(model.State);
            if (model.PrefabLoaded)
            {
                // Detaching takes effect at once, while Destroy waits until the end of the frame.
                // The remove button is therefore already out of the hierarchy for the Find calls
                // and the button scan below.
                modelItemComp.RemoveButton.gameObject.transform.SetParent(null);
                GameObject.Destroy(modelItemComp.RemoveButton);
                GameObject.Destroy(modelItemComp.RemoveButtonText);
                modelItemComp.RemoveButtonText = null;
            }
            itemGO.transform.Find("UI/TitleBottom/ModelDescription").GetComponent<Text>().text = model.VariantsStr;
            itemGO.transform.Find("UI/Buttons/Configure/DownloadText").GetComponent<Text>().text = model.SizeStr;
            var buttons = itemGO.GetComponentsInChildren<Button>();
            foreach (var button in buttons)
            {
                var active = true;
                // Only the Video button depends on data: it is hidden when the model has no video
                // URL, and every other button is shown.
                if (button.name == "Video")
                {
                    active = !string.IsNullOrEmpty(model.videoUrl);
                }
                button.gameObject.SetActive(active);

                // Each listener captures its own button and model, and reports the button's
                // GameObject name as the action.
                button.onClick.AddListener(() => 
                {
                    var buttonAction = button.name; 
                    var bikeName = model.Name;
                    OnButtonClick(bikeName, buttonAction);
                });
            }

            ModelItems.Add(modelItemComp);
        }


        private float GetGryoRotation()
        {
            // With prev fixed at identity, the swing is the rotation that carries the world right
            // axis to the device's right axis. Removing it leaves a rotation that keeps the right
            // axis fixed, and that rotation's Euler y angle is returned.
            var prev = Quaternion.identity;
            var current = GyroToUnity(Input.gyro.attitude);

            var fromToRot = Quaternion.FromToRotation(prev * Vector3.right, current * Vector3.right);
            var diffRot = Quaternion.Inverse(fromToRot) * current;

            return diffRot.eulerAngles.y;
        }

        private static Quaternion GyroToUnity(Quaternion q)
        {
            // Negating z and w is the common conversion of the device's right-handed gyro attitude
            // into Unity's left-handed frame.
            return new Quaternion(q.x, q.y, -q.z, -q.w);
        }
    }
}
