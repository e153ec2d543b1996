/*
 * Animates the onboarding title and description by fading their text alpha with SmoothStep. Show
 * starts one Fade coroutine per text, with the description 0.1 s behind the title. Each coroutine
 * does one of three things: fades in new text, fades the current text out, or, with crossfade,
 * fades out, swaps the text and fades back in. Hide only fades both texts out.
 */
using System;
using Alsanex.UnityLib.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Alsanex.UnityLib.Animation;

namespace Lorneren.Bikes.View.Components
{
    public class OnBoardingLayout : UIBehaviour
    {
        public Text Title;
        public Text Description;
        public Text SkipText;
        public Button SkipButton;
        public OnBoardingProgress Progress;

        private struct FadeParams
        {
            public float Duration;
            public float Delay; 
            public float CrossDelay;
            public Text TextComponent;
            public string Value;
            public bool Crossfade;
            public bool FadeIn; 
        }

        public void Show(string aTitle, string aDescription, bool aFadeIn, bool aCrossFade)
        {
            // With crossfade the title pauses 0.15 s between fading out and fading back in, while
            // the description doesn't pause. That gives the title about 0.35 + 0.15 + 0.35 = 0.85
            // s and the description about 0.10 + 0.35 + 0.35 = 0.80 s.
            StartCoroutine("Fade", new FadeParams()
            {
                Duration = 0.35f,
                Delay = 0,
                CrossDelay = aCrossFade ? 0.15f : 0,
                TextComponent = Title,
                Value = aTitle,
                FadeIn = aFadeIn,
                Crossfade = aCrossFade
            });
            StartCoroutine("Fade", new FadeParams()
            {
                Duration = 0.35f,
                Delay = 0.10f,
                CrossDelay = 0f,
                TextComponent = Description,
                Value = aDescription,
                FadeIn = aFadeIn,
                Crossfade = aCrossFade
            });
        }

        public void Hide()
        {
            // Fading out without crossfade never writes Value, so the old strings stay in place,
            // only fully transparent.
            Show("", "", false, false);
        }


        IEnumerator Fade(FadeParams param)
        {
            // Alpha runs from 0 to 1 on fade-in and from 1 to 0 otherwise; it is set to the start
            // value before the delay.
            var theStartAlpha = param.FadeIn ? 0f : 1f;
            var theTargetAlpha = param.FadeIn ? 1f : 0f;
            var theDuration = param.Duration;
            var theTime = 0f;

            // New text is set up front only on fade-in; on fade-out it is swapped in during the
            // crossfade phase or not at all.
            if (param.FadeIn)
            {
                param.TextComponent.text = param.Value;
            }

            param.TextComponent.color = new Color(param.TextComponent.color.r, param.TextComponent.color.g, param.TextComponent.color.b, theStartAlpha);
            yield return new WaitForSeconds(param.Delay);
            while (theTime < theDuration)
            {
                var value = Mathf.SmoothStep(theStartAlpha, theTargetAlpha, Mathf.Clamp01(theTime / theDuration));
                param.TextComponent.color = new Color(param.TextComponent.color.r, param.TextComponent.color.g, param.TextComponent.color.b, value);
                yield return 0;
                // Time advances after the yield, so the first frame draws at t = 0; Clamp01 keeps
                // the fraction in range.
                theTime += Time.deltaTime;
            }

            // The crossfade phase always runs from 0 to 1 and swaps in Value after CrossDelay. It
            // also leaves theTargetAlpha at 1, so the final assignment keeps the text visible.
            if (param.Crossfade)
            {
                theStartAlpha = 0f;
                theTargetAlpha = 1f;
                theTime = 0f;
                yield return new WaitForSeconds(param.CrossDelay);
                param.TextComponent.text = param.Value;
                while (theTime < theDuration)
                {
                    var value = Mathf.SmoothStep(theStartAlpha, theTargetAlpha, Mathf.Clamp01(theTime / theDuration));
                    param.TextComponent.color = new Color(param.TextComponent.color.r, param.TextComponent.color.g, param.TextComponent.color.b, value);
                    yield return 0;
                    theTime += Time.deltaTime;
                }
            }

            // Sets the alpha exactly to the target, since the loop's last SmoothStep sample can
            // fall short of it.
            param.TextComponent.color = new Color(param.TextComponent.color.r, param.TextComponent.color.g, param.TextComponent.color.b, theTargetAlpha);
        }
    }
}
