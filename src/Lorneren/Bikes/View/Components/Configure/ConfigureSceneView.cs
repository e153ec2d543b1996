/*
 * Base for the configurator's full-panel views, giving them a shared show and hide that switch the
 * GameObject, its raycast blocking and an optional DetailsTween fade. Subclasses supply their
 * scrolling content through GetContent, keep their generated rows in _List, hand that list to the
 * tween with UpdateTweenList and clear it with Destroy before rebuilding.
 */
using System;
using System.Collections.Generic;
using Lorneren.Bikes.View.Components.Animation;
using Alsanex.UnityLib.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components.Configure
{
    [RequireComponent(typeof(CanvasGroup))]
    public abstract class ConfigureSceneView : UIBehaviour
    {
        /// <summary>
        /// Starts true, so until Hide has run once, Show on a fresh view only resets the content
        /// position.
        /// </summary>
        protected bool _Visible = true;
        protected CanvasGroup _CanvasGroup;
        protected List<GameObject> _List;

        public Action<string> OnItemClick;


        public abstract GameObject GetContent();

        public virtual void Show(float aDuration = 0.3f, float aStartDelay = 0)
        {
            var theContent = GetContent();
            if (theContent != null)
            {
                // Putting the content back at its origin on every Show undoes any scroll offset
                // left from the last visit.
                theContent.GetComponent<RectTransform>().localPosition = new Vector3(0, 0);
            }

            if (!_Visible)
            {
                _Visible = true;
                _CanvasGroup.blocksRaycasts = true;
                gameObject.SetActive(true);

                var theDetailsTween = GetComponent<DetailsTween>();
                if (theDetailsTween != null)
                {
                    theDetailsTween.FadeIn(null, Mathf.Approximately(aDuration, 0));
                }
            }
        }

        public virtual void Hide(float aDuration = 0.3f, float aEndDelay = 0)
        {
            if (_Visible)
            {
                _Visible = false;
                // Input is cut at once, so a view that is still fading out cannot take clicks.
                _CanvasGroup.blocksRaycasts = false;
                var theDetailsTween = GetComponent<DetailsTween>();
                if (theDetailsTween != null)
                {
                    // With a tween, deactivation waits until the fade-out finishes; a duration of
                    // about zero asks the tween to jump straight to the end.
                    theDetailsTween.FadeOut(() => { gameObject.SetActive(false); }, Mathf.Approximately(aDuration, 0));
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();

            _CanvasGroup = GetComponent<CanvasGroup>();
        }

        protected void UpdateTweenList()
        {
            var theDetailsTween = GetComponent<DetailsTween>();
            if (theDetailsTween != null)
            {
                theDetailsTween.List = _List;
            }
        }

        /// <summary>
        /// Destroys every row GameObject and empties the list; _List must already exist.
        /// </summary>
        protected virtual void Destroy()
        {
            _List.ForEach(Destroy);
            _List.Clear();
        }

        protected virtual void HandleItemClick(string aName)
        {
            if (OnItemClick != null)
            {
                OnItemClick(aName);
            }
        }
    }
}
