/*
 * Applies a DPI-based drag threshold to the assigned EventSystem once at startup. Start asks
 * TouchDragThresholdUtil for a pixel threshold, rounds it to whole pixels, logs it with the screen
 * DPI and passes it to UpdateEventSystemPixelDrag, which can also be called later with any value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Alsanex.UnityLib.Input
{
    public class DynamicEventSystemThreshold : MonoBehaviour
    {
        public EventSystem eventSystem;
        
        void Start()
        {
            int pDragThresholdValue = Mathf.RoundToInt(TouchDragThresholdUtil.GetPixelThreshold());                        
            Debug.Log("Screen DPI: " + Screen.dpi);
            Debug.Log("Setting threshold to: " + pDragThresholdValue);
            
            UpdateEventSystemPixelDrag(pDragThresholdValue); 
        }
        
        public void UpdateEventSystemPixelDrag(int aThreshold)
        {
            if (eventSystem == null)
            {
                Debug.LogWarning("Trying to set pixel drag for adapting to screen dpi, but there is no event system assigned to the script", this);
                return;
            }
            eventSystem.pixelDragThreshold = aThreshold;
        }
    }
}
