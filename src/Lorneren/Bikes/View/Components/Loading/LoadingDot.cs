/*
 * Struct holding a dot's RectTransform and its white and red GameObjects.
 */
using UnityEngine;

namespace Lorneren.Bikes.View.Components.Loading
{
    public struct LoadingDot
    {
        public RectTransform RectTransform;
        public GameObject WhiteDot;
        public GameObject RedDot;
    }
}
