/*
 * Share dialog that shows an image, reveals a chosen set of share buttons and raises one
 * EventHandler per button. Start finds the image and the background, gives the background a new
 * material built from the ShareWipeShader resource, applies the visible-button list and then calls
 * Hide. Show and Hide run the base transition together with a coroutine that animates the
 * material's _Value between 0 and SWIPE_AMOUNT. HandleButtonClick maps each button name constant
 * to its event and logs any unknown name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanex.UnityLib.Animation;
using Alsanex.UnityLib.UI;
using Object = System.Object;
using UnityEngine;
using UnityEngine.UI;
using Lorneren.Bikes;

namespace Lorneren.Bikes.View.Components
{
	public class ShareDialog : BaseButtonBehavior
	{
		private RawImage _ShareImage;
		
		public Text Title;

		public EventHandler Close;
		public EventHandler ShareEmail;
		public EventHandler ShareFacebook;
		public EventHandler ShareTwitter;
		public EventHandler SaveToLibrary;
		public EventHandler ShareWhatsapp;
		public EventHandler ShareDefaultapp;

		public Material PostEffectMaterial;
	    public Texture2D Logo;

	    public Texture Texture
	    {
	        // _ShareImage is assigned in Start, so this property can only be used after Start has
	        // run.
	        get { return _ShareImage.texture; }
            set { _ShareImage.texture = value; }
	    }

	    private float SWIPE_AMOUNT = 0.6f;
		private Material _SwipeMaterial;
		private float _Swipe;

        public const string BUTTON_FACEBOOK = "FacebookButton";
        public const string BUTTON_TWITTER = "TwitterButton";
        public const string BUTTON_PHOTOLIBRARY = "PhotoLibraryButton";
        public const string BUTTON_WHATSAPP = "WhatsappButton";
        public const string BUTTON_EMAIL = "EmailButton";
        public const string BUTTON_DEFAULT = "DefaultappButton";
        public const string BUTTON_CLOSE = "CloseButton";

		private List<string> _visibleButtons = new List<string>();

        private Button getButtonByName(string name) {
            // Returns null when there is no direct child with that name or when the child has no
            // Button.
            return transform.Find(name)?.GetComponent<Button>() ?? null;
        }

        protected override void Start()
		{
			base.Start();
			
			_ShareImage = transform.Find("Image").GetComponent<RawImage>();
	        
	        var theShader = Resources.Load<Shader>("Materials/ShareWipeShader");
			_SwipeMaterial = new Material(theShader);
	        gameObject.transform.Find("Background").GetComponent<Image>().material = _SwipeMaterial;

	        _SwipeMaterial.SetColor("_Color", new Color(0.8f, 0.0f, 0f, 1.0f));
			_SwipeMaterial.SetFloat("_Angle", 0.3f);

            SetShareButtons();
	        Hide(0, 0);
		}

		public void SetVisibleButtons(List<string> aButtonList)
		{
			// The caller's list is stored as given and then applied right away.
			_visibleButtons = aButtonList;
			SetShareButtons();
		}

		private void SetShareButtons()
		{
			// All six share buttons are switched off first and only the listed ones are turned
			// back on. The close button is not part of this reset, and listed names with no
			// matching child are skipped.
			SetButtonVisible(BUTTON_EMAIL, false);
			SetButtonVisible(BUTTON_DEFAULT, false);
			SetButtonVisible(BUTTON_TWITTER, false);
			SetButtonVisible(BUTTON_FACEBOOK, false);
			SetButtonVisible(BUTTON_WHATSAPP, false);
			SetButtonVisible(BUTTON_PHOTOLIBRARY, false);

			foreach (var button in _visibleButtons)
			{
				SetButtonVisible(button, true);
			}
		}

		private void SetButtonVisible(string aButton, bool aActive)
		{
			var button = getButtonByName(aButton);
			if (button != null && button.gameObject != null)
			{
				button.gameObject.SetActive(aActive);
			}
		}

		public float Swipe
	    {
	        set
	        {
	            _Swipe = value;
	            // Needs the material created in Start.
	            _SwipeMaterial.SetFloat("_Value", _Swipe);
	        }
	    }

		public override void Show(float aDuration = 0.3f, float aStartDelay = 0f)
		{
			base.Show(aDuration, aStartDelay);
			
			// AnimateIn waits 0.3 s and then eases the wipe up to SWIPE_AMOUNT over 0.6 s.
			StartCoroutine(AnimateIn());
		}

		public override void Hide(float aDuration = 0.3f, float aEndDelay = 0f)
		{
            // The base hide always runs with a 0.3 s duration and a 0.15 s delay, whatever
            // arguments are passed, while AnimateOut takes the wipe back to 0 over 0.2 s.
            base.Hide(0.3f, 0.15f);

            StartCoroutine(AnimateOut());
		}

	    private IEnumerator AnimateOut()
	    {
	        float theDuration = 0.2f;
	        float theTime = 0.0f;

	        while (theTime < theDuration)
	        {
	            var t = Easing.expoOut(theTime / theDuration);

	            // Falls from 0.6 toward 0 along an expoOut curve; the line after the loop sets
	            // exactly 0.
	            Swipe = (1 - t) * SWIPE_AMOUNT;

	            yield return 0;
	            theTime += Time.deltaTime;
	        }

	        Swipe = 0;
	    }
	    
		private IEnumerator AnimateIn()
		{
            yield return new WaitForSeconds(0.3f);

            float theDuration = 0.6f;
            float theTime = 0.0f;

            while (theTime < theDuration)
			{
				var t = Easing.expoOut(theTime / theDuration);

				Swipe = t * SWIPE_AMOUNT;

                yield return 0;
                theTime += Time.deltaTime;
            }

			Swipe = SWIPE_AMOUNT;
		}
		
		/// <summary>
		/// The base handler runs first for every name, and then the matching event is raised if it
		/// has subscribers.
		/// </summary>
		protected override void HandleButtonClick(string aName)
		{
			base.HandleButtonClick(aName);

			switch (aName)
			{
				case BUTTON_CLOSE: 
					if (Close != null)
						Close(this, EventArgs.Empty);
					break;
				case BUTTON_EMAIL: 
					if (ShareEmail != null)
						ShareEmail(this, EventArgs.Empty);
					break;
				case BUTTON_FACEBOOK: 
					if (ShareFacebook != null)
						ShareFacebook(this, EventArgs.Empty);
					break;
				case BUTTON_TWITTER: 
					if (ShareTwitter != null)
						ShareTwitter(this, EventArgs.Empty);
					break;
				case BUTTON_PHOTOLIBRARY:
					if (SaveToLibrary != null)
						SaveToLibrary(this, EventArgs.Empty);
					break;
				case BUTTON_WHATSAPP:
					if (ShareWhatsapp != null)
						ShareWhatsapp(this, EventArgs.Empty);
					break;
				case BUTTON_DEFAULT:
					if (ShareDefaultapp != null)
						ShareDefaultapp(this, EventArgs.Empty);
					break;
				default:
					Debug.LogWarning("Unknown share button: " + aName);
					break;
			}
		}
	}
}
