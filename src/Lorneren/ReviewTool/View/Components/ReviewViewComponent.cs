/*
 * Drives the review screen UI: it turns Unity button clicks into plain C# events for a listening
 * controller, builds list rows cloned from template objects, and animates panels through tween
 * components that Awake caches. Awake must run before Show, ShowFeedback or the panel toggle,
 * because those calls use the cached tweens. Review rows and feedback rows live in two lists, and
 * the clear methods destroy their objects and empty the lists. Feedback images load in a coroutine
 * that is started by name, so HideFeedback and ClearFeedbackItems can stop it by the same name.
 * The status strings "Approved", "Approved With Changes" and "Rejected" choose the icon textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Easing;
using Lorneren.ReviewTool.Model.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Lorneren.ReviewTool.View.Components
{
    public class ReviewViewComponent : MonoBehaviour, IViewComponent
    {
        // Variables visible in inspector
        [SerializeField]
        public CameraButton[] cameraButtons;

        /// <summary>
        /// Show compares this entry's name with the names in cameraButtons to highlight the
        /// matching buttons, and passes the same name to OnChangeCamera each time the view is
        /// shown.
        /// </summary>
        public CameraButton defaultCameraButton;
        /* end of inspector variables */

        // Components
        public GameObject topPanel;
        public Text reviewItemTitle;

        public GameObject leftPanel;
        public GameObject itemListView;
        public GameObject feedbackView;
        public Image feedbackViewStatusIcon;

        public Transform reviewItemListContainer;
        public GameObject reviewItemTemplate;

        public Transform feedbackItemListContainer;
        public GameObject feedbackItemTemplate;

        public GameObject rightPanel;
        public GameObject bottomPanel;
        public Button prevItemButton;
        public Button nextItemButton;

        public Button leftPanelToggleButton;
        public Button feedbackBackButton;

        public Button rejectButton;
        public Button approveChangesButton;
        public Button approveButton;
        public Button finishButton;

        // Status Icons
        public Texture2D approvedTexture;
        public Texture2D rejectedTexture;
        public Texture2D changesTexture;

        /// <summary>
        /// Moves the bottom panel's x between 240 and 0 as the left panel opens and closes, and
        /// leaves its y unchanged.
        /// </summary>
        private RectTransformAnchoredPositionTweenComponent buttonPanelTween;
        private TransformLocalRotationTweenComponent leftPanelToggleRotationTween;

        // Left panel visibility colors
        private Color leftPanelColor;

        // Tween animators
        private RectTransformSizeDeltaTweenComponent leftSizeTween;
        private RectTransformAnchoredPositionTweenComponent leftPostionTween;
        private ImageColorTweenComponent leftColorFade;
        private CanvasGroupAlphaTweenComponent itemListViewFade;
        private CanvasGroupAlphaTweenComponent feedbackViewFade;
        private CanvasGroupAlphaTweenComponent rightFade;
        private CanvasGroupAlphaTweenComponent bottomFade;
        private CanvasGroupAlphaTweenComponent topFade;

        // Review items
        private List<FeedbackItemComponent> _feedbackItems = new List<FeedbackItemComponent>();
        /// <summary>
        /// Rows here are destroyed by ClearReviewItems, and SetActiveReviewItemButton matches them
        /// by SID.
        /// </summary>
        private List<ReviewItemComponent> _reviewItems = new List<ReviewItemComponent>();

        // Are the left panels visible?
        private bool isLeftPanelActive = true;
        /// <summary>
        /// Guards HideFeedback so a repeated call does not restart the fades or the clearing. Hide
        /// resets it directly, with no animation.
        /// </summary>
        private bool isFeedbackShown = false;

        // Delegates
        public delegate void CameraDelegate(string camera);
        public delegate void ButtonClickDelegate();
        public delegate void ReviewItemDelegate(string id);

        // Events
        public event CameraDelegate OnChangeCamera;
        public event ReviewItemDelegate OnReviewItemClicked;
        public event ReviewItemDelegate OnViewFeedbackClicked;
        public event ButtonClickDelegate OnPrevItem;
        public event ButtonClickDelegate OnNextItem;
        public event ButtonClickDelegate OnReject;
        public event ButtonClickDelegate OnApprove;
        public event ButtonClickDelegate OnApproveChanges;
        public event ButtonClickDelegate OnFinish;
        public event ButtonClickDelegate OnMenuOpen;
        public event ButtonClickDelegate OnMenuClose;

        // Structs
        [Serializable]
        public struct CameraButton
        {
            /// <summary>
            /// The name is both the key that picks which buttons are highlighted and the string
            /// passed to OnChangeCamera.
            /// </summary>
            public string name;
            public CameraButtonComponent button;
        }

        /// <summary>
        /// Each referenced panel must carry the tween component fetched for it here. A missing one
        /// stays null, and the later tween call on it throws.
        /// </summary>
        public void Awake()
        {
            leftSizeTween = leftPanel.GetComponent<RectTransformSizeDeltaTweenComponent>();
            leftPostionTween = leftPanel.GetComponent<RectTransformAnchoredPositionTweenComponent>();
            leftColorFade = leftPanel.GetComponent<ImageColorTweenComponent>();

            itemListViewFade = itemListView.GetComponent<CanvasGroupAlphaTweenComponent>();
            feedbackViewFade = feedbackView.GetComponent<CanvasGroupAlphaTweenComponent>();
            rightFade = rightPanel.GetComponent<CanvasGroupAlphaTweenComponent>();
            bottomFade = bottomPanel.GetComponent<CanvasGroupAlphaTweenComponent>();
            topFade = topPanel.GetComponent<CanvasGroupAlphaTweenComponent>();


            prevItemButton.onClick.AddListener(OnPrevItemClick);
            nextItemButton.onClick.AddListener(OnNextItemClick);
            leftPanelToggleButton.onClick.AddListener(OnLeftPanelToggleClick);
            feedbackBackButton.onClick.AddListener(OnFeedbackBackButtonClick);

            rejectButton.onClick.AddListener(OnRejectClick);
            approveChangesButton.onClick.AddListener(OnApproveChangesClick);
            approveButton.onClick.AddListener(OnApproveClick);
            finishButton.onClick.AddListener(OnFinishClick);

            leftPanelToggleRotationTween = leftPanelToggleButton.GetComponentInChildren<TransformLocalRotationTweenComponent>();
            buttonPanelTween = bottomPanel.GetComponent<RectTransformAnchoredPositionTweenComponent>();

            foreach (var cameraButton in cameraButtons)
            {
                // Each lambda captures its own loop variable. A click highlights only the buttons
                // whose name equals this one, then raises OnChangeCamera with that name.
                cameraButton.button.onClick.AddListener(
                    () =>
                    {
                        cameraButtons.ToList().ForEach(btn => btn.button.SetActiveState(btn.name == cameraButton.name));
                        OnChangeCamera?.Invoke(cameraButton.name);
                    });
            }

            // Stored so that Show can fade the left panel from white back to the color it was
            // designed with.
            leftPanelColor = leftPanel.GetComponent<Image>().color;

            // The top panel is deactivated first. HandleTopPanel(true) then finds it inactive and
            // does nothing, so the view starts with the top panel hidden.
            topPanel.SetActive(false);
            HandleTopPanel(isLeftPanelActive);
            // The bottom panel stays inactive until a caller passes true to
            // SetReviewButtonsActive.
            SetReviewButtonsActive(false);
        }

        public void SetFinishButtonActive(bool isActive)
        {
            finishButton.interactable = isActive;
        }

        private void OnPrevItemClick()
        {
            OnPrevItem?.Invoke();
        }

        private void OnNextItemClick()
        {
            OnNextItem?.Invoke();
        }

        /// <summary>
        /// Flips the state, then animates to match it. Example: closing slides the left panel to x
        /// -480 over 0.4 s, rotates the toggle icon to 90° over 0.15 s after a 0.15 s delay, sets
        /// the label to "open" and moves the bottom panel's x from 240 to 0. Opening reverses each
        /// of these.
        /// </summary>
        private void OnLeftPanelToggleClick()
        {
            isLeftPanelActive = !isLeftPanelActive;

            Vector2 leftPanelDestination = isLeftPanelActive  ? Vector2.zero :  new Vector2(-480f, 0f);
            leftPostionTween.To(leftPanelDestination, 0.4f, Functions.QuadraticEaseOut);

            Quaternion toggleRotation =  isLeftPanelActive ? Quaternion.Euler(0f, 0f, 0f) :  Quaternion.Euler(0f, 0f, 90f);
            leftPanelToggleRotationTween.To(toggleRotation, 0.15f, Functions.QuadraticEaseOut, 0.15f);
            leftPanelToggleButton.GetComponentInChildren<Text>().text = (isLeftPanelActive ? "close" : "open");
            
            // The current y is read and reused, so only x is tweened.
            var bottomPanelYPosition = ((RectTransform)bottomPanel.transform).anchoredPosition.y;
            var bottomPanelNewPosition = isLeftPanelActive ? new Vector2(240f, bottomPanelYPosition): new Vector2(0f, bottomPanelYPosition);
            buttonPanelTween.To(bottomPanelNewPosition, 0.5f, Functions.CubicEaseOut);

            if (isLeftPanelActive)
            {
                OnMenuOpen?.Invoke();
            }
            else
            {
                OnMenuClose?.Invoke();
            }
            
            // Runs after the menu events on both paths. The top panel appears only while the left
            // panel is closed.
            HandleTopPanel(isLeftPanelActive);
        }

        public bool MenuOpen => isLeftPanelActive;

        /// <summary>
        /// Closing activates the top panel and fades it in over 0.2 s. Opening fades it out and
        /// deactivates it in the completion callback. The activeSelf check skips the fade when the
        /// panel is already hidden. The parameter shadows the field of the same name.
        /// </summary>
        private void HandleTopPanel(bool isLeftPanelActive)
        {
            if (topPanel == null)
            {
                return;
            }
            if (!isLeftPanelActive)
            {
                topPanel.SetActive(true);
                topFade.To(1f, 0.2f);
            }
            else
            {
                if (topPanel.activeSelf)
                {
                    topFade.To(0f, 0.2f, () => { topPanel.SetActive(false); });
                }
            }
        }

        private void OnFeedbackBackButtonClick()
        {
            HideFeedback();
        }

        private void OnRejectClick()
        {
            OnReject?.Invoke();
        }

        private void OnApproveChangesClick()
        {
            OnApproveChanges?.Invoke();
        }

        private void OnApproveClick()
        {
            OnApprove?.Invoke();
        }

        private void OnFinishClick()
        {
            OnFinish?.Invoke();
        }

        public void Show()
        {
            gameObject.SetActive(true);
            // The object is activated before StartCoroutine because Unity cannot start a coroutine
            // on an inactive object.
            StartCoroutine(AlignmentFixCoroutine());
        }

        /// <summary>
        /// Alpha is held at 0 until the end of the first frame. The object is then toggled off and
        /// on so its layout is rebuilt before it becomes visible. After that it plays the intro:
        /// the left panel's width shrinks from 1920 to 480 over 0.5 s, its color fades from white
        /// to the stored color over 1 s, and the other panels fade in.
        /// </summary>
        private IEnumerator AlignmentFixCoroutine()
        {
            var cg = GetComponent<CanvasGroup>();
            cg.alpha = 0f;
            yield return new WaitForEndOfFrame();

            gameObject.SetActive(false);
            gameObject.SetActive(true);

            cg.alpha = 1f;

            leftSizeTween.FromTo(new Vector2(1920f, 0f), new Vector2(480f, 0f), 0.5f, Functions.QuadraticEaseOut);
            leftColorFade.FromTo(Color.white, leftPanelColor, 1.0f);

            itemListViewFade.FromTo(0f, 1f, 0.25f, 0.6f);
            rightFade.FromTo(0f, 1f, 0.25f, 0.4f);
            // The bottom panel is faded in only if SetReviewButtonsActive has left it active.
            if (bottomPanel.activeSelf)
            {
                bottomFade.FromTo(0f, 1f, 0.25f, 0.4f);
            }

            // Each Show resets the camera selection to the default button and reports it.
            cameraButtons.ToList().ForEach(btn => btn.button.SetActiveState(btn.name == defaultCameraButton.name));
            OnChangeCamera?.Invoke(defaultCameraButton.name);
        }

        /// <summary>
        /// Clones the template under the list container. Both the row click and the feedback click
        /// raise events with the captured id. An unrecognised status leaves the icon null, which is
        /// what gets passed to SetStatusIcon.
        /// </summary>
        public void AddReviewItem(string id, string label, int feedbackCount, string status)
        {
            GameObject reviewItemGameObject = Object.Instantiate(reviewItemTemplate, reviewItemListContainer);

            ReviewItemComponent reviewItemComponent = reviewItemGameObject.GetComponent<ReviewItemComponent>();

            reviewItemComponent.onClick.AddListener(() =>
            {
                OnReviewItemClicked?.Invoke(id);
            });

            reviewItemComponent.OnFeedbackClick += () =>
            {
                OnViewFeedbackClicked?.Invoke(id);
            };

            // Select the right status icon
            Texture2D statusIcon = null;
            if (status == "Approved")
            {
                statusIcon = approvedTexture;
            }
            if (status == "Approved With Changes")
            {
                statusIcon = changesTexture;
            }
            if (status == "Rejected")
            {
                statusIcon = rejectedTexture;
            }

            // The clone is activated explicitly so it shows even if the template object is
            // inactive.
            reviewItemGameObject.SetActive(true);

            reviewItemComponent.SID = id;
            reviewItemComponent.SetLabel(label);
            reviewItemComponent.SetFeedbackCount(feedbackCount);
            reviewItemComponent.SetStatusIcon(statusIcon);

            _reviewItems.Add(reviewItemComponent);
        }

        /// <summary>
        /// Only rows whose SID equals id become active. When no row matches, every row is set
        /// inactive.
        /// </summary>
        public void SetActiveReviewItemButton(string id)
        {
            _reviewItems.ForEach(item => item.SetActiveState(item.SID == id));
        }

        /// <summary>
        /// An unrecognised status hides the icon object and returns before Sprite.Create, which
        /// needs a texture.
        /// </summary>
        public void SetFeedbackViewStatusIcon(string status)
        {
            Texture2D statusIcon = null;
            if (status == "Approved")
            {
                statusIcon = approvedTexture;
            }
            if (status == "Approved With Changes")
            {
                statusIcon = changesTexture;
            }

            if (status == "Rejected")
            {
                statusIcon = rejectedTexture;
            }

            feedbackViewStatusIcon.gameObject.SetActive(statusIcon != null);

            if (statusIcon == null)
            {
                return;
            }
            // The sprite covers the whole texture and has its pivot at the bottom-left corner
            // (Vector2.zero).
            feedbackViewStatusIcon.sprite = Sprite.Create(statusIcon, new Rect(0f, 0f, statusIcon.width, statusIcon.height), Vector2.zero);
        }

        /// <summary>
        /// Only the Button's onClick listeners are removed before destruction. Destroy takes effect
        /// at the end of the frame, but the list is emptied at once, so rows added afterwards start
        /// a fresh list.
        /// </summary>
        public void ClearReviewItems()
        {
            foreach (var reviewItem in _reviewItems)
            {
                Component itemComponent = reviewItem;
                itemComponent.GetComponent<Button>().onClick.RemoveAllListeners();
                Object.Destroy(itemComponent.gameObject);
            }

            _reviewItems.Clear();
        }

        public void SetCurrentReviewItemTitle(string title)
        {
            reviewItemTitle.text = title;
        }

        public void SetFeedbackViewItemTitle(string title)
        {
            // Looks up the child by the path "Panel/Title" on each call. Renaming or moving that
            // child makes Find return null, and the call then throws.
            feedbackView.transform.Find("Panel/Title").GetComponent<Text>().text = title;
        }

        /// <summary>
        /// Enables raycasts on the feedback view and cross-fades: the list fades out over 0.25 s
        /// while the feedback view fades in. Because the loader waits until the end of the frame
        /// before it reads _feedbackItems, rows added in the same frame still get their images.
        /// </summary>
        public void ShowFeedback()
        {
            feedbackView.gameObject.SetActive(true);
            feedbackView.GetComponent<CanvasGroup>().blocksRaycasts = true;
            itemListViewFade.To(0f, 0.25f);
            feedbackViewFade.To(1f, 0.25f, 0.2f);
            isFeedbackShown = true;
            StartCoroutine("LoadFeedbackImages");
        }

        /// <summary>
        /// Turning raycasts off stops the fading view from catching clicks. The rows are cleared in
        /// the completion callback of the list fade-in, so they stay visible while the fade runs.
        /// The feedback view object itself stays active.
        /// </summary>
        public void HideFeedback()
        {
            if (!isFeedbackShown)
            {
                return;
            }
            isFeedbackShown = false;
            StopCoroutine("LoadFeedbackImages");
            feedbackView.GetComponent<CanvasGroup>().blocksRaycasts = false;
            feedbackViewFade.To(0f, 0.25f);
            itemListViewFade.To(1f, 0.25f, Functions.QuadraticEaseOut, 0.2f, () =>
            {
                ClearFeedbackItems();
            });
        }

        /// <summary>
        /// Here the icon defaults to approvedTexture, so any status other than the two checked
        /// shows the approved icon. AddReviewItem and SetFeedbackViewStatusIcon instead show
        /// nothing in that case.
        /// </summary>
        public void AddFeedbackItem(string status, string itemNumber, string reviewer, string date, string comment, string aImageUrl, string aRefImageUrl)
        {
            GameObject feedbackItemGameObject = Object.Instantiate(feedbackItemTemplate, feedbackItemListContainer);
            feedbackItemGameObject.SetActive(true);
            FeedbackItemComponent feedbackItemComponent = feedbackItemGameObject.GetComponent<FeedbackItemComponent>();

            // Select the right status icon
            Texture2D statusIcon = approvedTexture;
            if (status == "Approved With Changes")
            {
                statusIcon = changesTexture;
            }
            if (status == "Rejected")
            {
                statusIcon = rejectedTexture;
            }

            feedbackItemComponent.statusIcon.sprite = Sprite.Create(statusIcon, new Rect(0f, 0f, statusIcon.width, statusIcon.height), Vector2.zero);
            feedbackItemComponent.itemNumber.text = itemNumber;
            feedbackItemComponent.reviewer.text = "Reviewer: " + reviewer;
            feedbackItemComponent.data.text = "Date: " + date;
            feedbackItemComponent.comment.text = comment;
            // The URLs are kept on the row for LoadFeedbackImages. A row with no reference URL has
            // its reference image object hidden.
            feedbackItemComponent.ImageUrl = aImageUrl;
            feedbackItemComponent.RefImageUrl = aRefImageUrl;
            feedbackItemComponent.refImage.gameObject.SetActive(!string.IsNullOrEmpty(aRefImageUrl));
            _feedbackItems.Add(feedbackItemComponent);
        }

        /// <summary>
        /// The loader is stopped first so it does not keep walking a list that is being cleared.
        /// DestroyImmediate removes the rows at once rather than at the end of the frame.
        /// </summary>
        public void ClearFeedbackItems()
        {
            StopCoroutine("LoadFeedbackImages");
            foreach (var feedbackItem in _feedbackItems)
            {
                Object.DestroyImmediate(feedbackItem.gameObject);
            }

            _feedbackItems.Clear();
        }

        public void UpdateApprovedButton(bool active)
        {
            approveButton.GetComponent<Outline>().enabled = active;
        }

        public void UpdateApprovedWithChangesButtonLabel(bool feedbackExists)
        {
            // With feedback present the button reads "Add more feedback" and its outline is turned
            // on. Otherwise it shows its default label with no outline.
            string updatedText = feedbackExists ? "Add more feedback" : "Approve with changes";
            UpdateText(approveChangesButton, updatedText);
            approveChangesButton.GetComponent<Outline>().enabled = feedbackExists;
        }

        public void UpdateRejectedButtonLabel(bool feedbackExists)
        {
            string updatedText = feedbackExists ? "Add more feedback" : "Reject";
            UpdateText(rejectButton, updatedText);
            rejectButton.GetComponent<Outline>().enabled = feedbackExists;
        }

        public void SetReviewButtonsActive(bool aEnabled)
        {
            bottomPanel.SetActive(aEnabled);
        }

        /// <summary>
        /// Does nothing when the button has no Text child. The resize coroutine starts only when
        /// the text actually changes, so repeated calls with the same label cost nothing.
        /// </summary>
        private void UpdateText(Button aButton, string aText)
        {
            Text txt = aButton.GetComponentInChildren<Text>();
            if (txt == null)
                return;

            if (txt.text != aText)
            {
                txt.text = aText;
                StartCoroutine("UpdateSizing", aButton);
            }
        }

        /// <summary>
        /// Keeps the button inactive for one frame between two end-of-frame waits, so Unity
        /// rebuilds it with the new label.
        /// </summary>
        private IEnumerator UpdateSizing(Button aButton)
        {
            // Deactivate and activate the button to let unity recalculate the components
            // This fixes the sprite state rendering
            yield return new WaitForEndOfFrame();
            aButton.gameObject.SetActive(false);
            yield return new WaitForEndOfFrame();
            aButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Resets the feedback state at once, with no fades. Deactivating the object also stops its
        /// running coroutines.
        /// </summary>
        public void Hide()
        {
            ClearFeedbackItems();
            feedbackView.gameObject.SetActive(false);
            isFeedbackShown = false;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Loads images for one row per frame, so a long list spreads its requests over several
        /// frames.
        /// </summary>
        private IEnumerator LoadFeedbackImages()
        {
            yield return new WaitForEndOfFrame(); //Load images in next frame, UI first, images later.

            foreach (FeedbackItemComponent feedbackItemComponent in _feedbackItems)
            {
                // When the object is inactive this waits one frame and then carries on with the
                // same row.
                if (!gameObject.activeSelf)
                {
                    yield return 0;
                }

                if (!string.IsNullOrEmpty(feedbackItemComponent.ImageUrl))
                {
                    LoadTextureUtils.LoadImage(feedbackItemComponent.ImageUrl, feedbackItemComponent.image, true);
                }

                if (!string.IsNullOrEmpty(feedbackItemComponent.RefImageUrl))
                {
                    LoadTextureUtils.LoadImage(feedbackItemComponent.RefImageUrl, feedbackItemComponent.refImage, true);   
                }

                yield return new WaitForEndOfFrame(); //wait for next frame
            }
        }
    }
}
