/*
 * Shows the title, description and price of one ConfigureItem and turns a single button into an
 * add or a remove control, depending on whether the item is already an option. UpdateData stores
 * the item, fills the texts and chooses which of the button's two child Images is visible and acts
 * as its target graphic. A later click reads that stored item and raises RemoveItem or AddItem
 * with its ID. Show also restarts a coroutine that grows Line horizontally from zero width.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Lorneren.Bikes.Model;
using Alsanex.UnityLib.Animation;
using Alsanex.UnityLib.UI;

namespace Lorneren.Bikes.View.Components.Configure
{
    public class ConfigureDetailsView : ConfigureSceneView
    {
        public Action<string> AddItem;
        public Action<string> RemoveItem;

        public Button AddButton;

        public Text DescriptionText;
        public Text TitleText;
        public Text PriceText;

        public GameObject Line;

        private ConfigureItem _Item;

        public override GameObject GetContent() { return null; }

        public void UpdateData(ConfigureItem aItem)
        {
            _Item = aItem;

            DescriptionText.text = aItem.Description;
            TitleText.text = aItem.Title;
            PriceText.text = aItem.Price;

            // AddButton colour
            var aImages = AddButton.gameObject.GetComponentsInChildren<Image>();
            // This needs at least two Image components under the button, in hierarchy order.
            // GetComponentsInChildren also returns the button's own Image if it has one. Index 0
            // is shown for options, which are removed, and index 1 for non-options, which are
            // added.
            AddButton.targetGraphic = aImages[_Item.IsOption ? 0 : 1];
            aImages[1].enabled = !_Item.IsOption;
            aImages[0].enabled = _Item.IsOption;

            var aButtonText = _Item.IsOption ? LanguageUtilities.GetText("APP_CONFIGURATION_REMOVE", "N/A") : LanguageUtilities.GetText("APP_CONFIGURATION_ADD", "N/A");
            AddButton.gameObject.GetComponentInChildren<Text>().text = aButtonText.ToUpper();

        }

        #region Show/Hide

        public override void Show(float aDuration = 0.3f, float aStartDelay = 0f)
        {
            base.Show(aDuration, aStartDelay);

            Line.transform.localScale = new Vector3(0f, 1f, 1f);
            // The X scale is reset to 0 first, so every Show replays the line growth from nothing.
            StartCoroutine("ScaleLine");
        }

        IEnumerator ScaleLine()
        {
            yield return new WaitForSeconds(0.3f);

            var aDuration = 0.5f;
            // After a 0.3 s wait, the loop runs for one second of frame time with aTime /
            // aDuration fed to the ease. The assignment after the loop pins the scale at exactly
            // 1.
            for (float aTime = 0f; aTime < 1f; aTime += Time.deltaTime)
            {
                float s = Easing.expoOut(aTime / aDuration);
                Line.transform.localScale = new Vector3(s, 1f, 1f);
                yield return 0;
            }
            Line.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        #endregion

        #region MonoBehaviour events

        protected override void Start()
        {
            base.Start();

            // The listener is registered once. UpdateData only replaces _Item, so each click acts
            // on the most recent item.
            AddButton.onClick.AddListener(HandleAddButtonClick);
        }

        #endregion

        #region Handlers

        void HandleAddButtonClick()
        {
            // Clicks before the first UpdateData do nothing. IsOption picks remove or add,
            // matching the label that UpdateData set.
            if(_Item != null)
            {
                if(_Item.IsOption)
                {
                    if(RemoveItem != null)
                        RemoveItem(_Item.ID);
                }
                else
                {
                    if(AddItem != null)
                        AddItem(_Item.ID);
                }
            }
        }

        #endregion
    }
}
