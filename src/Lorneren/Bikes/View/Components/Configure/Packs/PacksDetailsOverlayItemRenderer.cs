/*
 * One slide of the pack details overlay, holding a title, a description and an image. It fades in
 * and out through the BaseFadeTransitionBehavior required on the same object. That component's
 * Hidden event is raised again with this renderer as sender, which tells the overlay which slide
 * finished hiding.
 */
using System;
using Alsanex.UnityLib.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components.Configure.Packs
{
    [RequireComponent(typeof(BaseFadeTransitionBehavior))]
    public class PacksDetailsOverlayItemRenderer : MonoBehaviour
    {
        private BaseFadeTransitionBehavior _FadeComponent;

        public Text TitleText;
        public Text DescriptionText;
        public GameObject ImageContainer;
        public Image Image;

        public EventHandler Hidden { get; set; }

        public string Title
        {
            get { return TitleText.text; }
            set { TitleText.text = value; }
        }

        public string Description
        {
            get { return DescriptionText.text; }
            set { DescriptionText.text = value; }
        }

        public Sprite Sprite
        {
            get { return Image.sprite; }
            // A null sprite also hides the image container, so a missing image leaves no empty
            // frame.
            set
            {
                Image.sprite = value;
                ImageContainer.SetActive(value != null);
            }
        }

        public void Show(bool aImmediate)
        {
            if (aImmediate)
            {
                _FadeComponent.Show(0, 0);
            }
            else
            {
                // Animated fades take 0.15 with a 0.05 delay; immediate ones use zero for both.
                _FadeComponent.Show(0.15f, 0.05f);
            }
        }

        public void Hide(bool aImmediate)
        {
            if (aImmediate)
            {
                _FadeComponent.Hide(0, 0);
            }
            else
            {
                _FadeComponent.Hide(0.15f, 0.05f);
            }
        }

        private void Awake()
        {
            _FadeComponent = GetComponent<BaseFadeTransitionBehavior>();
            _FadeComponent.Hidden += HandleHidden;
        }

        private void HandleHidden(object aSender, EventArgs aEventArgs)
        {
            if (Hidden != null)
            {
                Hidden(this, EventArgs.Empty);
            }
        }
    }
}
