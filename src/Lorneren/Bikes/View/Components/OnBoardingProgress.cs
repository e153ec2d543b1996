/*
 * Builds a row of progress markers from a template and highlights one of them. CreateItems first
 * destroys any earlier markers, so repeated calls don't stack up, then spaces new copies 40 units
 * apart. SetItemActive restyles every marker on each call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{
    public class OnBoardingProgress : UIBehaviour
    {
        protected List<GameObject> _Items = new List<GameObject>();

        public GameObject ItemTemplate;


        public void CreateItems(int aCount)
        {
            Dispose();
            for (var i = 0; i < aCount; ++i)
            {
                var theItem = Instantiate(ItemTemplate, transform);
                var theTransform = theItem.transform as RectTransform;
                // Each copy keeps the template's y and sits 40 units right of the one before: item
                // 0 at x 0, item 2 at x 80.
                theTransform.anchoredPosition = new Vector2(i * 40, theTransform.anchoredPosition.y);
                _Items.Add(theItem);
            }
        }

        public void Dispose()
        {
            foreach (var theItem in _Items)
            {
                // DestroyImmediate removes the markers at once, so markers created right after
                // don't share the frame with the old ones.
                DestroyImmediate(theItem);
            }
            _Items.Clear();
        }

        public void SetItemActive(int aIndex, float aProgress = 0f)
        {
            for (var i = 0; i < _Items.Count; ++i)
            {
                var theItemImage = _Items[i].GetComponent<Image>();
                // The chosen marker gets full alpha and height 10, the others half alpha and
                // height 5. An index outside 0 to Count-1 dims every marker, and each item needs
                // an Image.
                theItemImage.color = new Color(1, 1, 1, (aIndex == i) ? 1f : 0.5f);
                theItemImage.rectTransform.sizeDelta = new Vector2(theItemImage.rectTransform.sizeDelta.x, (aIndex == i) ? 10 : 5);
            }
        }
    }
}
