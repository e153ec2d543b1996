/*
 * Scales a 5-pixel drag threshold at 96 dpi to the screen's dpi, with NaN, zero and lower dpi
 * treated as 96. For example, 326 dpi gives 326 / 19.2 ≈ 16.98, which rounds to 17.
 */
using UnityEngine;

namespace Alsanex.UnityLib.Input {
	public static class TouchDragThresholdUtil {
		public static int referenceDPI = 96;
		public static float referencePixelDrag = 5;

		public static float GetPixelThreshold() {
			float dpi = Screen.dpi;
			if (float.IsNaN(dpi) || dpi < referenceDPI) {
				dpi = referenceDPI;
			}

			return Mathf.Round(dpi / (referenceDPI / referencePixelDrag));
		}
	}
}
