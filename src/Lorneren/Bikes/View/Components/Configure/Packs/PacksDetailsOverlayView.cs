/*
 * Shows a pack's accessories as a stack of up to three slide renderers and cross-fades from the
 * previous slide to the new one on each ChangeData. Renderers are created from a template until
 * three exist, after which the oldest is reused. Sprites loaded from Resources are unloaded when
 * no remaining slide still shows them, either when a renderer is reused or when a slide finishes
 * hiding.
 */
using System.Collections.Generic;
using System.Linq;
using Alsanex.UnityLib.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components.Configure.Packs
{
    public class PacksDetailsOverlayView : BaseButtonBehavior
    {
        /// <summary>
        /// Oldest first; the last entry is the slide currently shown.
        /// </summary>
        private readonly List<PacksDetailsOverlayItemRenderer> _Items = new List<PacksDetailsOverlayItemRenderer>();
        private const int MAX_ITEM_RENDERER_COUNT = 3;

        public Text CurentPositionText;
        public Text MaxPositionText;
        public CloseButtonView CloseButton;
        public Button RightButton;
        public Button LeftButton;
        public RectTransform ContentContainer;
        public PacksDetailsOverlayItemRenderer ContentTemplate;

        public void ChangeData(string aTitle, string aDescription, string aCurrentPosition, string aMaxPosition, string aSpriteResourcePath, bool aImmediate)
        {
            CurentPositionText.text = aCurrentPosition;
            MaxPositionText.text = aMaxPosition;

            var theItem = GetOrCreateItemRenderer();
            theItem.Title = aTitle.ToUpper();
            theItem.Description = aDescription;
            // Resources.Load returns null for a missing path, and the Sprite setter turns that
            // into a hidden image.
            theItem.Sprite = Resources.Load<Sprite>(aSpriteResourcePath);
            theItem.Show(aImmediate);
            // Hides the slide that was on top before this call; with a single renderer there is no
            // such slide.
            if (_Items.Count > 1)
            {
                _Items[_Items.Count - 2].Hide(aImmediate);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (ContentTemplate == null)
            {
                Debug.LogError("No item template specified");
                return;
            }
            // The template stays inactive so that only its copies appear.
            ContentTemplate.gameObject.SetActive(false);
        }

        public override void Show(float aDuration = 0.3f, float aStartDelay = 0)
        {
            base.Show(aDuration, aStartDelay);
            CloseButton.Show();
        }

        public override void Hide(float aDuration = 0.3f, float aEndDelay = 0)
        {
            base.Hide(aDuration, aEndDelay);
            CloseButton.Hide();
        }

        private PacksDetailsOverlayItemRenderer GetOrCreateItemRenderer()
        {
            PacksDetailsOverlayItemRenderer theItem;
            // Example: after three calls the list is [A, B, C]; the fourth call takes A, releases
            // its sprite and leaves [B, C, A], with A moved last among its siblings so it draws on
            // top.
            if (_Items.Count < MAX_ITEM_RENDERER_COUNT)
            {
                theItem = Instantiate(ContentTemplate);
                theItem.transform.SetParent(ContentContainer, false);
                theItem.gameObject.SetActive(true);
                theItem.Hide(true);

                theItem.Hidden += HandleItemHidden;

            }
            else
            {
                theItem = _Items[0];
                _Items.RemoveAt(0);

                ReleaseItem(theItem);
            }

            _Items.Add(theItem);
            theItem.transform.SetAsLastSibling();

            return theItem;
        }

        private void HandleItemHidden(object aSender, System.EventArgs aEventArgs)
        {
            ReleaseItem((PacksDetailsOverlayItemRenderer)aSender);
        }

        private void ReleaseItem(PacksDetailsOverlayItemRenderer aItemRenderer)
        {
            // The sprite is cleared from this renderer first so the checks below count only the
            // other renderers. The texture is unloaded only if no other slide's sprite uses it,
            // and the sprite only if no other slide holds it.
            var theSprite = aItemRenderer.Sprite;
            if (theSprite != null)
            {
                aItemRenderer.Sprite = null;
                var theTexture = theSprite.texture;
                if (theTexture != null
                    && !_Items.Any(aItem => aItem.Sprite != null && aItem.Sprite.texture == theTexture))
                {
                    Resources.UnloadAsset(theTexture);
                }

                if (_Items.All(aItem => aItem.Sprite != theSprite))
                {
                    Resources.UnloadAsset(theSprite);
                }

            }
        }
    }
}
