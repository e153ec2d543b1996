/*
 * Lists the available packs as rows built from a template. Each row shows a title, an accessory
 * count and a price, and reports its pack ID when clicked. UpdateData replaces all rows and hands
 * them to the shared tween, and both UpdateData and Show check again on the next frame whether the
 * list needs scrolling.
 */
using System.Collections;
using System.Collections.Generic;
using Lorneren.Bikes.Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components.Configure.Packs
{
    public class PacksListView : ConfigureSceneView
    {
        public GameObject Template;
        public Transform ParentTransform;
        public ScrollRect scroll;
        public GameObject Content;

        public override GameObject GetContent()
        {
            return Content;
        }

        public override void Show(float aDuration = 0.3f, float aStartDelay = 0)
        {
            base.Show(aDuration, aStartDelay);

            // This runs after base.Show has activated the object, so the coroutine can start.
            StartCoroutine(EnableScrolling());
        }

        public void UpdateData(List<ConfigureItem> aItems)
        {
            if (_List != null)
            {
                Destroy();
            }
            else
            {
                _List = new List<GameObject>();
            }

            int theIndex = 0;
            foreach (var theItem in aItems)
            {
                // Pre-increment makes the flag true only for the last row: with three items the
                // counter reads 1, 2, 3, and only the third row hides its divider Line.
                CreateItem(theItem, ++theIndex == aItems.Count);
            }

            UpdateTweenList();

            if (isActiveAndEnabled)
            {
                StartCoroutine(EnableScrolling());
            }
        }

        private void CreateItem(ConfigureItem aItem, bool aIsLastItem)
        {
            var theGameObject = Instantiate(Template, Vector3.zero, default(Quaternion));
            theGameObject.transform.SetParent(ParentTransform);
            theGameObject.SetActive(true);
            theGameObject.transform.localScale = Vector2.one;
            theGameObject.name = aItem.Title;
            var theText = theGameObject.transform.Find("Layout/Title").gameObject.GetComponent<Text>();
            theText.text = aItem.Title;
            // Packs with IsOption set get a half-transparent title.
            theText.color = new Color(1, 1, 1, aItem.IsOption ? 0.5f : 1);
            // For a ChildCount of 4 this reads as 4 followed by the upper-case localized items
            // text.
            theGameObject.transform.Find("Layout/DetailsLayout/Details").gameObject.GetComponent<Text>().text = 
                aItem.ChildCount + " " + LanguageUtilities.GetText("APP_CONFIGURATION_ITEMS", "N/A").ToUpper();
            theGameObject.transform.Find("Layout/DetailsLayout/Price").gameObject.GetComponent<Text>().text = aItem.Price;

            theGameObject.transform.Find("Line").gameObject.SetActive(!aIsLastItem);

            theGameObject.GetComponentInChildren<Button>(true).onClick.AddListener(() => HandleItemClick(aItem.ID));

            // Rows created while the view is hidden start at alpha 0; a row without a CanvasGroup
            // is left as it is.
            var theCanvasGroup = theGameObject.GetComponent<CanvasGroup>();
            if (theCanvasGroup != null)
            {
                theCanvasGroup.alpha = _Visible ? 1 : 0;
            }
            _List.Add(theGameObject);
        }

        private IEnumerator EnableScrolling()
        {
            yield return null;
            // Scrolling is enabled only when the content is taller than the viewport.
            scroll.enabled = scroll.viewport.rect.height < scroll.content.rect.height;
        }

    }
}
