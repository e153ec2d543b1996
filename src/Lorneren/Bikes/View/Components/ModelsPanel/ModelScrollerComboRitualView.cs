using UnityEngine;
using UnityEngine.UI;
using PureMVC.Interfaces;
using Lorneren.Bikes.Controller.Notes;
using Lorneren.Core.Controller.Notes;
using Lorneren.Bikes.View;
using Lorneren.Bikes.Controller.Commands;
using Lorneren.Bikes.Model.VO;

namespace Lorneren.Bikes.View.Components.ModelsPanel
{
    public delegate void ItemFocusedHandler(string name);
    public delegate void SelectItemHandler(string name);
    public delegate void OnButtonSelected(string ID, string name);
    /// <summary>
    /// Distinct from the AssetSizeTextButton in Lorneren.Bikes.View.Components; code in this
    /// namespace binds to this one first.
    /// </summary>
    public delegate void AssetSizeTextButton(Text text, string name);
    public delegate void HandleAnimationComplete();
    public delegate void HandleModelSelection(string ID, int index);
    /// <summary>
    /// Used as the type of ScrollAnimParams.Ease.
    /// </summary>
    public delegate float EasingHandler(float value);
}
