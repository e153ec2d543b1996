/*
 * Declares six view callback types: clicks passing an ID and name or a single id, a Text with a
 * name, a category with an index, a parameterless load callback, and a Texture2D handoff.
 */
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.View.Enums;
using UnityEngine;

namespace Lorneren.Bikes.View.Components
{
    public delegate void OnButtonClick(string ID, string name);
    public delegate void OnButtonClickType(string id);
    public delegate void AssetSizeTextButton( UnityEngine.UI.Text text, string name);
    public delegate void HandleModelSelectionFromCategory(BikeCategory category, int index);
    public delegate void ModelLoadHandler();
    public delegate void ScreenGrabHandler(Texture2D texture);
}
