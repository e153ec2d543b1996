using UnityEngine;

namespace Lorneren.Bikes.View.Components
{
    /// <summary>
    /// Holds no logic; the camera components skip touches that fall inside its RectTransform.
    /// </summary>
    public class CameraUIBlockerComponent : MonoBehaviour
    {
    }
}
