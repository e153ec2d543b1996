/*
 * Callback type taking an item id and an isOption flag.
 */
namespace Lorneren.Bikes.View.Components.ShopList
{
    public delegate void OnShopListItemClick(string id, bool isOption);
}
