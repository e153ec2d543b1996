/*
 * Struct of title, price string, option flag, ID and sprite; assigning it copies the fields, but
 * Image still refers to the same Sprite.
 */
using UnityEngine;

namespace Lorneren.Bikes.View.Components.ShopList
{
    public struct ShopListItem
    {
        public string Title;
        public string Price;
        public bool IsOption;
        public string ID;
        public Sprite Image;
    }
}
