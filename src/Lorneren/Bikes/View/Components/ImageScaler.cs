/*
 * Scales an Image's transform to cover a reference area, either a parent rect or the screen, from
 * the ratio of that area to a target width and height. Scaling runs once in Start and again
 * whenever the screen size changes, after the first three LateUpdate frames.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Lorneren.Bikes.View.Components
{
	public class ImageScaler : MonoBehaviour
	{
		public float targetWidth = 0;
		public float targetHeight = 0;
		public float textureSize = 0;
		public float uiScale = 1f;
		public float uiScaleX = 1f;
		public float uiScaleY = 1f;
		public Image BackgroundViewImage;
		public Transform ParentElem;
		public bool autoResize = true;
		public bool allowScaleAllRatios = true;
		
		protected int _currentScreenWidth = 0;
		protected int _currentScreenHeight = 0;
		/// <summary>
		/// The first three LateUpdate calls are skipped. The first check after that always runs,
		/// because the stored sizes start at 0.
		/// </summary>
		protected int _lateUpdateFrameWait = 3;

		public void Start() 
		{
			if (this.autoResize)
			{
				this.UpdateScale();
			}
		}
		
		public void LateUpdate()
		{
			if (!this.autoResize)
				return;

			if (_lateUpdateFrameWait > 0)
			{
				_lateUpdateFrameWait -= 1;
				return;
			}
			
			if (_currentScreenWidth != Screen.width || _currentScreenHeight != Screen.height)
			{	
				_currentScreenHeight = Screen.height;
				_currentScreenWidth = Screen.width;
				
				UpdateScale();
			}
		}
		
		/// <summary>
		/// Zero arguments mean "measure the reference area". Nothing happens without an Image or a
		/// non-zero target size.
		/// </summary>
		public void UpdateScale(float aScreenWidth = 0, float aScreenHeight = 0)
		{
			if (BackgroundViewImage == null)
			{
				BackgroundViewImage = GetComponent<Image>();
			}
			
			if (BackgroundViewImage == null)
			{
				return;
			}
			
			if (targetWidth == 0 || targetHeight == 0)
			{
				return;
			}
			
			Vector2 screenResolution = new Vector2 (Screen.width, Screen.height);
				
			if (ParentElem != null) {
				RectTransform prt = ParentElem.transform as RectTransform;
				screenResolution = new Vector2 (prt.rect.width, prt.rect.height);
			}
			
			if (aScreenWidth == 0 )
			{
				// The measured size is cut to a whole number, so a fractional parent rect loses
				// its fraction.
				aScreenWidth = (int)screenResolution.x;
			}
			
			if (aScreenHeight == 0)
			{
				aScreenHeight = (int)screenResolution.y;
			}
			
			if (aScreenWidth == 0 || aScreenHeight == 0)
			{
				return;
			}

			float theRatio = targetWidth/targetHeight;
			float theScreenRatio = aScreenWidth/aScreenHeight;
			
			float theTextureSizeRatioTarget = textureSize > 0 ? textureSize/targetWidth : 1f;
			float theTextureSizeRatioTargetHeight = textureSize > 0 ? textureSize/targetHeight : 1f;
			
			uiScale = Alsanex.UnityLib.UI.UICanvasScaler.GetUIScale();
			// Takes the larger ratio between screen and target aspects, so the result is at least
			// 1. For example, a 16:9 target on a 4:3 screen gives max(1.778 / 1.333, 1.333 /
			// 1.778) ≈ 1.333. When ratios are not all allowed, this applies only to wider screens;
			// otherwise the canvas UI scale stands.
			if (allowScaleAllRatios || theScreenRatio > theRatio)
			{
				uiScale = Math.Max(theRatio/theScreenRatio, theScreenRatio/theRatio);
			}
			
			// Horizontal scale uses the texture-to-target-height ratio and vertical uses
			// texture-to-target-width; both are 1 when textureSize is 0.
			float theTempScaleX = uiScale * uiScaleX * theTextureSizeRatioTargetHeight;
			float theTempScaleY = uiScale * uiScaleY * theTextureSizeRatioTarget;
			
			if (float.IsNaN(theTempScaleX))
			{
				theTempScaleX = 1f;
			}
			if (float.IsNaN(theTempScaleY))
			{
				theTempScaleY = 1f;
			}
			
			BackgroundViewImage.transform.localScale = new Vector3(theTempScaleX, theTempScaleY, 1f);		
		}
	}
}
