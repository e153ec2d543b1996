/*
 * Builds a bar of colour buttons by cloning a template under the ColorBar child, shows only the
 * buttons for one variant, marks one as selected, and raises ColorSelected with the clicked
 * colour's ID. Each button's name is its variant and colour joined by TOKEN. SetVariantColours and
 * SetActiveColour find buttons by that name, so SetAllColours must run first to fill _Items.
 * Rebuilding destroys the previous buttons along with their sprite textures.
 */
using UnityEngine;


using Alsanex.UnityLib;
using Alsanex.UnityLib.UI;
using UnityEngine.UI;
using Alsanex.UnityLib.Input;
using System.Collections.Generic;
using Lorneren.Bikes.View.Components.ModelsPanel;

namespace Lorneren.Bikes.View.Components.Configuration
{
	public class ColorSelectorView : BaseFadeTransitionBehavior
	{
		/* Exposed Properties
		---------------------------------*/

		public UnityEngine.UI.Text selectText;
	

		/* Public
		---------------------------------*/

		public System.Action<string> ColorSelected;
		/// <summary>
		/// Separator inside button names: variant "A" and colour "red" give "A:red", which
		/// SetVariantColours splits back into its two parts.
		/// </summary>
		public const char TOKEN = ':';

		/* Protected / Private
		---------------------------------*/

		private UnityEngine.UI.Button _Template;
		private Transform _ColorBar;
        protected List<UnityEngine.UI.Button> _Items = new List<UnityEngine.UI.Button>();
        protected UnityEngine.UI.Button _ActiveButton;

        /* IMPLEMENTATION
		---------------------------------*/

        protected override void Awake()
		{
			// Needs a child "ColorBar" that holds a "Template" button; every colour button is a
			// clone of that template.
			_ColorBar = transform.Find("ColorBar");
			_Template = _ColorBar.Find("Template").GetComponent<UnityEngine.UI.Button>();
			_CanvasGroup = GetComponent<CanvasGroup>();
		}

		public override void Show(float aDuration = 0.3f, float aStartDelay = 0) 
		{
			base.Show(aDuration, aStartDelay);
			// The prompt text appears at once with zero duration and stays until a colour is
			// clicked.
			selectText.GetComponent<BaseFadeTransitionBehavior>().Show(0, 0);
		}

		public void SetActiveColour(string variantId, string activeColorId, bool aDoAnimate)
		{
            UnityEngine.UI.Button newActive = null;

            // Only buttons active in the hierarchy, the ones SetVariantColours left on, are
            // compared. The previous active one fades out over 0.15 s, and the match fades in at
            // once unless aDoAnimate is set. _ActiveButton ends up null when nothing matches.
            foreach (Button item in _Items)
            {
                if(item.gameObject.activeInHierarchy)
                {
                    bool isActive = (item.name == GetButtonName(variantId, activeColorId));

                    // The selected button gets no transition, so hover and press tints don't apply
                    // to it.
                    item.transition = isActive ? Selectable.Transition.None : Selectable.Transition.ColorTint;

                    BaseFadeTransitionBehavior fader = item.transform.Find("SelectedImage").GetComponent<BaseFadeTransitionBehavior>();

                    if(isActive)
                    {
                        newActive = item;
                        fader.Show(aDoAnimate ? 0.15f : 0, 0);

                    } else if(item == _ActiveButton) {

                        fader.Hide(0.15f, 0);
                    }

                }
            }

            _ActiveButton = newActive;
		}

        public void SetVariantColours(Dictionary<string,string> colorPrices, string variant)
        {
            string price;

            foreach (Button item in _Items)
            {
                // Relies on the name format from GetButtonName: index 0 is the variant and index 1
                // is the colour ID.
                string[] data = item.name.Split(TOKEN);

                string itemVariant = data[0];
                string colorId = data[1];

                // A button stays visible only if it belongs to the requested variant and its
                // colour has an entry in colorPrices. Its price label is then blanked and its
                // selected marker faded out.
                if(variant == itemVariant && colorPrices.TryGetValue(colorId, out price))
                {
                    item.transform.Find("SelectedImage/Price").GetComponent<Text>().text = "";
                    item.gameObject.SetActive(true);
                    item.transform.Find("SelectedImage").GetComponent<BaseFadeTransitionBehavior>().Hide(0.3f, 0);
                } else {
                    item.gameObject.SetActive(false);
                }
            }

        }

        public void SetAllColours(List<ColorItemVO> items)
		{
			// Earlier buttons are removed first, so calling this twice leaves only the second
			// list's buttons.
			DestroyItems();

            items.ForEach(item => {

                var newItem = Instantiate(_Template);

                newItem.name = GetButtonName(item.Variant, item.ColorID);

                var image = newItem.transform.Find("Image").GetComponent<UnityEngine.UI.Image>();

                // With no image, the clone keeps the template's sprite.
                if(item.Image != null)
                {
                    image.sprite = item.Image;
                }

                // Passing false keeps the template's local layout values instead of preserving its
                // world position.
                newItem.transform.SetParent(_ColorBar, false);
                // The lambda captures this item, so each button reports its own ColorID.
                newItem.onClick.AddListener(() => HandleColorSelected(item.ColorID));
                newItem.gameObject.SetActive(true);

                _Items.Add(newItem); });

		}

		void HandleColorSelected(string aName)
		{
			//Mark mouse as used by unity GUI
			InputController.Instance.SetMouseUsedByUnityGUI();

			selectText.GetComponent<BaseFadeTransitionBehavior>().Hide(0.3f, 0);

			if(ColorSelected != null) ColorSelected(aName);
		}

        protected void DestroyItems()
        {
            while (_Items.Count > 0)
            {
                // Works from the end of the list. Each button is unparented at once because
                // Destroy only takes effect later in the frame, so the button leaves the bar's
                // layout immediately. Its sprite texture is destroyed right away, with asset
                // destruction allowed.
                UnityEngine.UI.Button item = _Items[_Items.Count - 1];
                item.transform.SetParent(null);

                var texture = item.transform.Find("Image").GetComponent<UnityEngine.UI.Image>().sprite.texture;
                Destroy(item.gameObject);
                DestroyImmediate(texture, true);
                _Items.Remove(item);
            }

            _Items.Clear();
        }

        private string GetButtonName(string variantId, string colorName)
        {
            return variantId + TOKEN + colorName;
        }

    }






}
