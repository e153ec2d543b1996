/*
 * Returns the x scale of a CanvasScaler's transform. The first one found in the scene is cached in
 * a static field, and 1 is returned when none exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanex.UnityLib.UI
{
    public class UICanvasScaler
    {
        public static CanvasScaler canvasScaler;
        
        public static float GetUIScale()
        {
            if (canvasScaler == null)
            {
                canvasScaler = GameObject.FindObjectOfType<CanvasScaler>();
            }
            
            if (canvasScaler == null)
            {
                return 1.0f;
            }

            return canvasScaler.transform.localScale.x;
        }
        
    }
}
