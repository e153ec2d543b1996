/*
 * Fills one session row: setter-only properties write into its Text and Image fields, and Awake
 * turns clicks on the approver and reviewer texts' Button components into events that carry the
 * row's id. The icon setters disable the Image when given null and otherwise build a sprite from
 * the whole texture. The Enable methods fetch their Button themselves when Awake has not yet run,
 * for example when they are called on an inactive instance.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.ReviewTool.View.Components
{
    public class SessionItemComponent : MonoBehaviour
    {
        // Delegates
        public delegate void OnSelectRoleDelegate(string id);

        /// <summary>
        /// The click lambdas read this field when the click happens, not when Awake runs, so a
        /// value set after Awake is still the one sent.
        /// </summary>
        public string id;

        public Image internalStatusIcon;
        public Text internalStatusLabel;
        public Image externalStatusIcon;
        public Text externalStatusLabel;
        public Text title;
        public Text description;
        public Text date;
        public Text creator;
        public Text artist;
        public Text reviewer;
        public Text approver;
        public Text reviewedItems;

        // Buttons
        private Button approverButton;
        private Button reviewerButton;

        // Events
        public event OnSelectRoleDelegate OnSelectApprover;
        public event OnSelectRoleDelegate OnSelectReviewer;

        private void Awake()
        {
            // Get buttons to handle clicks to select approver and reviewer roles
            approverButton = approver.GetComponent<Button>();
            // The approver and reviewer Text objects must each carry a Button. Without one,
            // GetComponent returns null and AddListener throws in Awake.
            approverButton.onClick.AddListener(() =>
            {
                OnSelectApprover?.Invoke(id);
            });
            reviewerButton = reviewer.GetComponent<Button>();
            reviewerButton.onClick.AddListener(() =>
            {
                OnSelectReviewer?.Invoke(id);
            });
        }

        public string InternalStatusLabel
        {
            set { internalStatusLabel.text = value; }
        }

        public Texture2D InternalStatusIcon
        {
            set
            {
                // A null texture only hides the Image and returns before Sprite.Create. The
                // previous sprite stays assigned but is not drawn.
                internalStatusIcon.enabled = (value != null);
                if (value == null)
                    return;

                internalStatusIcon.sprite = Sprite.Create(value, new Rect(0f, 0f, value.width, value.height),
                                                          Vector2.zero);
            }

        }

        public string ExternalStatusLabel
        {
            set { externalStatusLabel.text = value; }
        }

        public Texture2D ExternalStatusIcon
        {
            set
            {
                // Same rule as the internal icon: null hides the Image, and any other texture
                // becomes a full-size sprite with its pivot at the bottom-left corner.
                externalStatusIcon.enabled = (value != null);
                if (value == null)
                    return;

                externalStatusIcon.sprite = Sprite.Create(value, new Rect(0f, 0f, value.width, value.height),
                                                          Vector2.zero);
            }
        }

        public string Title
        {
            set { title.text = value; }
        }

        public string Description
        {
            set { description.text = value; }
        }

        public string Date
        {
            set { date.text = value; }
        }

        public string Creator
        {
            set { creator.text = value; }
        }

        public string Artist
        {
            set { artist.text = value; }
        }

        public string Reviewer
        {
            set { reviewer.text = value; }
        }

        public string Approver
        {
            set { approver.text = value; }
        }

        public string ReviewedItems
        {
            set { reviewedItems.text = value; }
        }

        /// <summary>
        /// Can run before Awake. The lazy lookup gets the same Button that Awake would cache, and
        /// Awake later adds the click listener to it.
        /// </summary>
        public void EnableApproverButton(bool enabled)
        {
            if (approverButton == null)
            {
                approverButton = approver.GetComponent<Button>();
            }
            approverButton.interactable = enabled;
        }

        public void EnableReviewerButton(bool enabled)
        {
            if (reviewerButton == null)
            {
                reviewerButton = reviewer.GetComponent<Button>();
            }
            reviewerButton.interactable = enabled;
        }
    }
}
