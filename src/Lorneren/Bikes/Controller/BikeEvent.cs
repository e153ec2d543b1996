/*
 * Declares four callback types: color and item updates that pass the BikeVO, a parameterless model
 * update, and a conflict handler that is given an Action<bool>.
 */
using Lorneren.Bikes.Model.VO;
using Lorneren.Core.Model.Enums;
using System;

namespace Lorneren.Bikes.Controller
{
    public delegate void HandleBikeColorUpdate(BikeVO configuration, ColorMapVO item);
    public delegate void HandleBikeItemUpdate(BikeVO configuration, BikeItemVO item);
    public delegate void HandleBikeModelUpdate();
    public delegate void HandleBikeConflict(NotificationType notificationType, BikeItemVO item, BikeItemVO conflict, Action<bool> calllback);
}
