/*
 * Builds a settings menu grid from MenuItems and animates the tint of a background image between
 * black and white. Populate clones the grid's template for each entry and records each label's
 * Text component, which GetLocalizableText hands to callers. Show and Hide, when given a positive
 * duration, drive the grid and start the FadeImage coroutine. After a fade-out, FadeImage calls
 * OnHideComplete itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Alsanex.UnityLib.UI;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{
	public class SettingsMenuView : BaseButtonBehavior
	{
		[System.Serializable]
		public class SettingsMenuItem
		{
			public string	ID;
			public string	Label;
			public Sprite 	Icon;
		}
		
		public List<SettingsMenuItem>	MenuItems = new List<SettingsMenuItem>();
		public GridView					GridView;
        public GameObject               Background;
		public Text						versionText;
		
		protected List<GridViewItem>	_items = new List<GridViewItem>();
		
		protected Image _bgImage;
		
		/// <summary>
		/// Keyed by the displayed label, not by the ID. Populate replaces this dictionary with a
		/// new one on each call.
		/// </summary>
		protected Dictionary<string, Text> _textComponents = new Dictionary<string, Text>();

		public Dictionary<string, Text> GetLocalizableText()
		{
			return _textComponents;
		}
		
		protected override void Start()
		{
			base.Start();
			SetImageProperties();
	    }

	    public void Populate()
		{
			if (MenuItems == null || GridView == null)
				return;
			
			List<GridViewItem> theGridItems = new List<GridViewItem>();
			_textComponents = new Dictionary<string, Text>();
			foreach (SettingsMenuItem theMenuItem in MenuItems)
			{
				GameObject theGameObject = Instantiate(GridView.gridViewItem.gameObject, GridView.transform);
				theGameObject.name = theMenuItem.ID;
				
				theGameObject.transform.Find("Icon").GetComponent<Image>().sprite = theMenuItem.Icon;
				Text text = theGameObject.transform.Find("Text").GetComponent<Text>();
				text.text = theMenuItem.Label;
				
				// Two entries with the same Label make Dictionary.Add throw an ArgumentException,
				// which stops Populate partway through.
				_textComponents.Add(theMenuItem.Label, text);
				
				GridViewItem theItem = theGameObject.GetComponent<GridViewItem>();
				// Items start hidden so that the grid's show can bring them in.
				theItem.Hide(0f, 0f);
				theGridItems.Add(theItem);
			}
			
			GridView.gameObject.SetActive(true);
			GridView.Populate(theGridItems);
			
			InitButtons();
		}

        protected void SetImageProperties()
        {
            _bgImage = Background.GetComponent<Image>();
            // Resets the image to opaque black. Start calls this, and so does every
            // StartFadeImage, before FadeImage sets its own starting colour.
            _bgImage.color = new Color(0f, 0f, 0f, 1f);
        }

		public void Dispose()
		{
			GridView.Dispose();
			_textComponents.Clear();
			_items.Clear();
		}

        public override void Show(float aDuration = 0.3f, float aStartDelay = 0f)
        {
            _FadeEnabled = true;
            
            base.Show(aDuration, aStartDelay);

            // With a zero duration only the base Show runs, and neither the grid show nor the fade
            // starts.
            if (aDuration > 0.0f)
            {
                // The grid appears 0.3 s after the panel's own start delay.
                GridView.Show(aDuration, aStartDelay + 0.3f);
                StartFadeImage(true);
            }
        }

        public override void Hide(float aDuration = 0.3f, float aEndDelay = 0f)
        {
            // A coroutine can't be started on an inactive object, so the grid hide and the
            // fade-out run only while this behaviour is active and enabled.
            if (aDuration > 0.0f && isActiveAndEnabled)
            {
                GridView.Hide(aDuration, aEndDelay);
                StartFadeImage(false);
            }
            
            base.Hide(aDuration, aEndDelay);
        }
        
        

        protected void StartFadeImage(bool aIn) {
            SetImageProperties();
            
            StopCoroutine("FadeImage");
            StartCoroutine("FadeImage", aIn);
        }
        
        private IEnumerator FadeImage(bool aIn) {
            if (_bgImage == null) {
                yield return 0;
            }
            
            float alphaValue = aIn ? 0.0f : 1.0f;
            // The three-argument Color constructor leaves alpha at 1, so only the grey level
            // changes: 0 is black and 1 is white.
            _bgImage.color = new Color(alphaValue, alphaValue, alphaValue);
            yield return new WaitForEndOfFrame();
            
            float time = 0;
            // The fade always lasts 0.6 s, whatever duration was passed to Show or Hide.
            float duration = 0.6f;
            while (time < duration)
            {
                var t = Alsanex.UnityLib.Animation.Easing.quadOut(time / duration);
                t = aIn ? t : 1f - t;
                _bgImage.color = new Color(t,t,t);
                yield return 0;
                time += Time.deltaTime;
            }

            alphaValue = aIn ? 1.0f : 0.0f;
            _bgImage.color = new Color(alphaValue, alphaValue, alphaValue);
            if (!aIn) {
                // Only the fade-out reports completion here.
                OnHideComplete();
            }
        }
	}
}
