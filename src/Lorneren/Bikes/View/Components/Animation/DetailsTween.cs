/*
 * Fades a list of objects in or out by tweening the alpha of each one's CanvasGroup, with
 * staggered starts. FadeIn and FadeOut first stop any running fadeItem coroutines, then FadeList
 * starts one per item, each with its own delay. Every item reports to a shared counting delegate,
 * which calls the caller's callback once the last item is done. An item without a CanvasGroup
 * still waits out its delay and duration before it reports.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Alsanex.UnityLib.Animation;

namespace Lorneren.Bikes.View.Components.Animation
{
    public class DetailsTween : MonoBehaviour
    {
        public List<GameObject> List;
        public float DelayIn = 0.2f;
        public float DelayOut = 0.2f;
        /// <summary>
        /// Offset is the extra delay before the second item, and OffsetDamp shrinks the gap after
        /// each item: with DelayIn 0.2, Offset 0.05 and OffsetDamp 0.95, fade-ins start at 0.2,
        /// 0.25, 0.2975 and 0.3426 seconds.
        /// </summary>
        public float Offset = 0.05f;
        public float AnimDurOut = 0.5f;
        public float AnimDurIn = 0.5f;
        public float OffsetDamp = 0.95f;

        public void FadeOut(Action aOnComplete = null, bool aImmediate = false)
        {
            // Coroutines stopped here never call their completion delegate, so the callback of an
            // interrupted fade is not invoked.
            StopCoroutine("fadeItem");

            // With an empty list no coroutine runs, so the callback is invoked directly.
            if(List.Count > 0)
            {
                int theNumComplete = 0;
                Action theOnComplete = delegate()
                {
                    // The post-increment compares the count from before this call, so with three
                    // items the callback fires on the third completion; List.Count is read at that
                    // moment, not when the fade started.
                    if(theNumComplete++ == List.Count - 1)
                    {
                        if(aOnComplete != null)
                        {
                            aOnComplete();
                        }
                    }
                };
                FadeList(false, theOnComplete, aImmediate);
            }
            else if(aOnComplete != null)
            {
                aOnComplete();
            }
        }

        public void FadeIn(Action aOnComplete = null, bool aImmediate = false)
        {
            StopCoroutine("fadeItem");

            if(List.Count > 0)
            {
                int theNumComplete = 0;
                Action theOnComplete = delegate()
                {
                    if(theNumComplete++ == List.Count - 1)
                    {
                        if(aOnComplete != null)
                        {
                            aOnComplete();
                        }
                    }
                };
                FadeList(true, theOnComplete, aImmediate);
            }
            else if(aOnComplete != null)
            {
                aOnComplete();
            }
        }

        private void FadeList(bool aDoFadeIn, Action aOnComplete, bool aImmediate = false)
        {
            float theStartDelay;
            float theOffset;
            // An immediate fade has zero delay, offset and duration, so each coroutine skips its
            // wait and loop, sets the end alpha and completes inside StartCoroutine.
            theStartDelay = aImmediate ? 0f : aDoFadeIn ? DelayIn : DelayOut;
            theOffset = aImmediate ? 0f : Offset;

            foreach (var theItem in List)
            {
                // Starting by name allows only one argument, hence FadeParams, and lets
                // StopCoroutine with the same name cancel it.
                StartCoroutine("fadeItem", new FadeParams()
                {
                    Item = theItem,
                    Duration = aImmediate ? 0f : aDoFadeIn ? AnimDurIn : AnimDurOut,
                    StartDelay = theStartDelay,
                    EndAlpha = aDoFadeIn ? 1 : 0,
                    OnComplete = aOnComplete,
                    Ease = EaseUtils.GetEaseByString(aDoFadeIn ? EaseIn : EaseOut)
                });

                theStartDelay += theOffset;
                theOffset *= OffsetDamp;
            }
        }

        public string EaseIn = "expoIn";
        public string EaseOut = "expoIn";
        private IEnumerator fadeItem(FadeParams aParams)
        {
            var theCanvasGroup = aParams.Item.GetComponent<CanvasGroup>();
            // Start alpha is captured before the delay, so the tween runs from the alpha the item
            // had when the fade was requested.
            float theStartAlpha = theCanvasGroup != null ? theCanvasGroup.alpha : 0f;
            float theEndAlpha = aParams.EndAlpha;

            float theDuration = aParams.Duration;

            if(aParams.StartDelay > 0f)
            {
                yield return new WaitForSeconds(aParams.StartDelay);
            }

            for(float theTime = 0f; theTime < theDuration; theTime += Time.deltaTime)
            {
                if(theCanvasGroup != null)
                {
                    // The eased fraction is also passed through SmoothStep, so the alpha follows
                    // the ease and then a smooth-step blend.
                    theCanvasGroup.alpha = Mathf.SmoothStep(theStartAlpha,
                        theEndAlpha,
                        aParams.Ease(theTime / theDuration));
                }
                yield return 0;
            }

            // The loop exits before the fraction reaches 1, so the exact end alpha is set here.
            if(theCanvasGroup != null)
            {
                theCanvasGroup.alpha = theEndAlpha;
            }
            if(aParams.OnComplete != null)
            {
                aParams.OnComplete();
            }
        }

        private struct FadeParams
        {
            public GameObject Item;
            public float Duration;
            public float EndAlpha;
            public float StartDelay;
            public Action OnComplete;
            public Func<float, float> Ease;
        }
    }
}
