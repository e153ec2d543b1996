/*
 * Drives one model's panel inside the carousel: its state visuals, background tint and fading UI.
 * SetState and enable or disable only flag the item, and Update then pushes the state to
 * ConfigureButton and sets the background greyscale and the remove button. Every frame, Update
 * also darkens the background by the attached CarouselItem's FocusOffset unless a UI fade is
 * running. ShowUI and HideUI fade the UI's CanvasGroup with coroutines, and ShowButtons fades the
 * titles in one after another. The CarouselItem's direction updates show the buttons only while
 * the item is less than one step from the current index.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

using Alsanex.UnityLib.UI;

namespace Lorneren.Bikes.View.Components.ModelsPanel
{
    public class ModelsPanelItem : BaseView
    {


        protected Lorneren.Bikes.Model.Enums.ModelState _State;
        private bool _Invalidated = false;
        /// <summary>
        /// Set while AnimateUIIn or AnimateUIOut runs; it pauses the darkness update in Update.
        /// </summary>
        private bool _IsAnimating = false;
        CanvasGroup _UICanvasGroup;

        public List<Text> Titles;
        public ModelsPanelBgImage BgImage;
        public GameObject Logo;

        public ModelConfigureButton ConfigureButton;
        public Button WebsiteButton, VideoButton, RemoveButton;
        public Text RemoveButtonText, VideoButtonText, WebsiteButtonText;

        GameObject _UI;
        GameObject _Buttons;
        Text _ModelDescriptionText;

        CarouselItem _CarouselItem;

        /// <summary>
        /// Set 1 s after the fade-in ends and cleared as soon as a fade-out starts.
        /// </summary>
        public bool IsReadyToPress = false;

        public bool CanRemove {
			set {
                if (RemoveButton != null)
                {
                    RemoveButton.gameObject.SetActive(value);
                }
			}
		}

		public bool CanViewOnline {
			set {
                 WebsiteButton.gameObject.SetActive(value);
			}
		}





		public Lorneren.Bikes.Model.Enums.ModelState State {
            get {
                return _State;
            }
        }

        /// <summary>
        /// Starts with the UI transparent and the remove button hidden; the state visuals are
        /// applied on the first Update.
        /// </summary>
        protected override void Awake() {
            _UI = transform.Find("UI").gameObject;
            _Buttons = _UI.transform.Find("Buttons").gameObject;
            _UICanvasGroup = _UI.GetComponent<CanvasGroup>();
            _UICanvasGroup.alpha = 0f;

            _CarouselItem = GetComponent<CarouselItem>();
            _CarouselItem.OnDirectionUpdate += new HandleAnimationComplete(DirectionUpdateHandler);

            BgImage.name = name + "_image";

            _ModelDescriptionText = transform.Find("UI/TitleBottom/ModelDescription").GetComponent<Text>();
            WebsiteButtonText = WebsiteButton.GetComponentInChildren<Text>();
            if (RemoveButton != null)
			{
                RemoveButtonText = RemoveButton.GetComponentInChildren<Text>();
                RemoveButton.gameObject.SetActive(false);
            }

            _Invalidated = true;
        }

        void Update() {
            if (_Invalidated) {
                _Invalidated = false;
                ConfigureButton.State = _State;

                // Downloading matches no case, so the greyscale and the remove button keep their
                // previous settings.
                switch (_State) {
                    case Lorneren.Bikes.Model.Enums.ModelState.Loaded:
						case Lorneren.Bikes.Model.Enums.ModelState.CanUpdate:
						BgImage.GreyScale = 0f;
						if (RemoveButton != null)
						{
							RemoveButton.gameObject.SetActive(true);
						}
						break;

					case Lorneren.Bikes.Model.Enums.ModelState.NotLoaded:
                        BgImage.GreyScale = 1f;
						if (RemoveButton != null)
						{
							RemoveButton.gameObject.SetActive(false);
						}
						break;
                }
            }

            if (!_IsAnimating) {
                // For example, a FocusOffset of 2 gives a darkness of 0.5.
                BgImage.Darkness = 1 - _CarouselItem.FocusOffset / 4f;
            }
        }

        protected override void OnEnable() {
            _Invalidated = true;
        }

        /// <summary>
        /// Re-flags the state for the next enable and leaves a hidden UI fully transparent.
        /// </summary>
        protected override void OnDisable() {
            _Invalidated = true;
            if (!_IsVisible) {
                _UICanvasGroup.alpha = 0f;
            }
        }

        /// <summary>
        /// Builds a sprite from the whole texture with a centred pivot; a null texture keeps the
        /// current sprite.
        /// </summary>
        public void Setup(Texture2D tex, GameObject logo) {
            if ( tex != null ) {
                 BgImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
        }

        public void SetState(Lorneren.Bikes.Model.Enums.ModelState v) {
            if (_State == v)
                return;

            _State = v;
            _Invalidated = true;
        }

        /// <summary>
        /// A wrong state only logs a warning, and the progress is forwarded anyway.
        /// </summary>
        public void SetDownloadProgress(float progress) {
            if (_State != Lorneren.Bikes.Model.Enums.ModelState.Downloading) {
                Debug.LogWarning("Model Item not downloading");
            }
            ConfigureButton.LoadPercentage = progress;
        }

        public void ShowButtons() {
            ConfigureButton.State = _State;
            GetTitles().ForEach(delegate (Text text) {
                text.color = new Color(1f, 1f, 1f, 0f);
            });
            StartCoroutine("ButtonsAnim");
        }

        /// <summary>
        /// Coroutines need an active object, so otherwise the UI is made transparent at once.
        /// </summary>
        public void HideUI() {
            _IsVisible = false;
            BgImage.GreyScale = 1;

            if (gameObject.activeSelf && gameObject.activeInHierarchy) {
                _IsAnimating = true;
                StopCoroutine("AnimateUIIn");
                StartCoroutine("AnimateUIOut");
            }
            else {
                _IsAnimating = false;
                _UICanvasGroup.alpha = 0f;
            }
        }

        /// <summary>
        /// NotLoaded models stay greyscale. When the object is inactive, the UI turns opaque at
        /// once instead of fading.
        /// </summary>
        public void ShowUI() {
            _IsVisible = true;
            BgImage.GreyScale = State == Lorneren.Bikes.Model.Enums.ModelState.NotLoaded ? 1 : 0;

            if (gameObject.activeSelf) {
                _IsAnimating = true;
                StopCoroutine("AnimateUIOut");
                StartCoroutine("AnimateUIIn");
            }
            else {
                _IsAnimating = false;
                _UICanvasGroup.alpha = 1f;
            }
        }

        private void DirectionUpdateHandler()
        {
            _Buttons.SetActive(Math.Abs(_CarouselItem.Direction) < 1f);
        }

        /// <summary>
        /// The order here is the order of the staggered fade: description, remove, website, video,
        /// then the configure button's current label. Missing texts are skipped.
        /// </summary>
        private List<Text> GetTitles()
        {
            List<Text> titles = new List<Text>();
            titles.Add(_ModelDescriptionText);

            if (RemoveButtonText != null)
                titles.Add(RemoveButtonText);

            if (WebsiteButtonText != null)
                titles.Add(WebsiteButtonText);

            if (VideoButtonText != null)
                titles.Add(VideoButtonText);

            titles.Add(ConfigureButton.GetText());
            
            return titles;
        }

        /// <summary>
        /// Each title starts 0.05 s (0.4 - 0.35) after the previous one and fades over 0.4 s. With
        /// 5 titles the loop runs 0.05 * 4 + 0.4 = 0.6 s, after which all titles are set fully
        /// opaque.
        /// </summary>
        IEnumerator ButtonsAnim() {
            yield return new WaitForSeconds ( 0.1f );
            List<Text> titles = GetTitles ( );

            titles.ForEach(delegate (Text text) {
                text.color = new Color(1f, 1f, 1f, 0f);
            });

            var theTime = 0.4f;
            var theStep = 0.35f;
            var totalTime = 0f;
            var theDuration = (theTime - theStep) * (titles.Count-1) + theTime;
            while (totalTime < theDuration) {
                int i = 0;
                titles.ForEach(delegate (Text text) {
                    if (totalTime > (theTime - theStep) * i) {
                        var amount = (totalTime - (theTime - theStep) * i) / theTime;
                        text.color = new Color(1f, 1f, 1f, amount);
                    }
                    i++;
                });
                yield return 0;
                totalTime += Time.deltaTime;
            }

            titles.ForEach(delegate (Text text) {
                text.color = new Color(1f, 1f, 1f, 1f);
            });
        }

        IEnumerator AnimateUIIn() {
            var theTime = 0f;
            var theDuration = 0.4f;
            var startAlpha = 0;
            var destAlpha = 1;

            while (theTime < theDuration) {
                var progress = theTime / theDuration;

                _UICanvasGroup.alpha = startAlpha + (destAlpha - startAlpha) * progress;
                yield return 0;

                theTime += Time.deltaTime;
            }

            _UICanvasGroup.alpha = destAlpha;
            _IsAnimating = false;

            yield return new WaitForSeconds(1f);
            this.IsReadyToPress = true;
        }

        /// <summary>
        /// Fades from the current alpha, so an interrupted fade-in continues from where it stopped;
        /// it takes 0.2 s, against 0.4 s for the fade-in.
        /// </summary>
        IEnumerator AnimateUIOut() {
            this.IsReadyToPress = false;

            var theTime = 0f;
            var theDuration = 0.2f;
            var startAlpha = _UICanvasGroup.alpha;
            var destAlpha = 0;

            while (theTime < theDuration) {
                var progress = theTime / theDuration;

                _UICanvasGroup.alpha = startAlpha + (destAlpha - startAlpha) * progress;
                yield return 0;

                theTime += Time.deltaTime;
            }

            _UICanvasGroup.alpha = destAlpha;
            _IsAnimating = false;
        }
    }
}
