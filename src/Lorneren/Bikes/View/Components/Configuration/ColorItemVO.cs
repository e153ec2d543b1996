/*
 * Mutable struct pairing a color ID, a sprite and a variant string.
 */
using UnityEngine;

namespace Lorneren.Bikes.View.Components.Configuration
{
    public struct ColorItemVO
    {
        public string ColorID;
        public Sprite Image;
        public string Variant;
    }
}
