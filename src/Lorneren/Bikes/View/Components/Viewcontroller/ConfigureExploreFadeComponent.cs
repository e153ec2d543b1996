/*
 * Fades a canvas group out during configure-explore and back in afterwards, using blocksRaycasts
 * as the state flag, where true means the normal state. StartConfigureExplore hides the group at
 * once and disables raycasts. SetConfigureExploreFraction adjusts alpha only while the group is
 * still in the normal state. StopConfigureExplore fades it back over 0.4 s and re-enables raycasts
 * only at the end.
 */
using Alsanex.UnityLib.Animation;
using System.Collections;
using UnityEngine;

namespace Lorneren.Bikes.View.Components.ViewController
{
    [RequireComponent(typeof(CanvasGroup))]
    public class ConfigureExploreFadeComponent : MonoBehaviour
    {
        private CanvasGroup _CanvasGroup;
        private Rect bgUVRect;

        public void SetConfigureExploreFraction(float aValue)
        {
            if (this._CanvasGroup.blocksRaycasts)
            {
                this._CanvasGroup.alpha = Easing.quartIn(1f - aValue);
            }
        }

        public void StartConfigureExplore()
        {
            if (this._CanvasGroup.blocksRaycasts)
            {
                this._CanvasGroup.alpha = 0f;
                this._CanvasGroup.blocksRaycasts = false;
            }
        }

        public void StopConfigureExplore()
        {
            if (!this._CanvasGroup.blocksRaycasts)
            {
                base.StartCoroutine(this.RestoreVisibiliy(0.4f));
            }
        }

        private IEnumerator RestoreVisibiliy(float aDuration)
        {
            float theStartAlpha = this._CanvasGroup.alpha;
            for (float theTime = 0f; theTime < aDuration; theTime += Time.deltaTime)
            {
                // Alpha moves from its starting value to 1, eased by quartIn of elapsed time over
                // the duration.
                this._CanvasGroup.alpha = Mathf.Lerp(theStartAlpha, 1f, Easing.quartIn(theTime / aDuration));
                yield return null;
            }
            this._CanvasGroup.alpha = 1f;
            this._CanvasGroup.blocksRaycasts = true;
        }

        private void Awake()
        {
            this._CanvasGroup = base.GetComponent<CanvasGroup>();
            this._CanvasGroup.blocksRaycasts = true;
            this._CanvasGroup.alpha = 1f;
        }
    }
}
