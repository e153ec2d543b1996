/*
 * A fade-transition overlay that exposes an icon image and a raw texture image; its Start only
 * runs the base Start.
 */
using Alsanex.UnityLib.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{

    public class MissingAccessoryIconOverlay : BaseFadeTransitionBehavior
    {
        public Image Icon;
        public RawImage ImageTexture;

        protected override void Start()
        {
            base.Start();
        }
    }
}
