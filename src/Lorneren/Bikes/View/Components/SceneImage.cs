/*
 * Shows a texture on the RawImage of the same object and sets vignette and noise values on that
 * image's material. Setting Texture updates the RawImage at once and disables it while no texture
 * is set. Before Start has fetched the RawImage the texture is only stored, and Start applies it.
 * FadeVignetteEffect eases vignette changes over time and writes the running values to the
 * material on each frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{
	[RequireComponent(typeof(RawImage))]
	public class SceneImage : MonoBehaviour
	{
		public Texture Texture
		{
			get { return _Texture; }
			set
			{
				_Texture = value;
				UpdateTexture();
			}
		}

		private RawImage _RawImage;

		private Texture _Texture;

		private float _VignetteAmount = 0.5f;
		private float _VignetteAdaptation = 1f;

		/// <summary>
		/// This is null until Start has run, so SetNoiseAmount and vignette updates before then
		/// change nothing on the material.
		/// </summary>
		private Material TheMaterial { get { return _RawImage == null ? null : _RawImage.material; } }
		
	    public void SetVignetteEffect(float aVignetteAmount, float aVignetteAdaptation, float aDuration = 0.5f)
		{
			StopCoroutine("FadeVignetteEffect");
			// The three values travel in one Vector3 because a coroutine started by name takes a
			// single argument. Stopping the running fade first makes the new fade start from the
			// current values reached in the middle of the old one.
			StartCoroutine("FadeVignetteEffect", new Vector3(aVignetteAmount, aVignetteAdaptation, aDuration));
		}
		
		public void SetNoiseAmount(float amount)
		{
			if (TheMaterial != null)
			{
				TheMaterial.SetFloat("_Noise", amount);
			}
		}

		private void Start()
		{
			_RawImage = GetComponent<RawImage>();

			UpdateTexture();
			UpdateVignetteEffect();
		}

		private void UpdateTexture()
		{
			if (_RawImage != null)
			{
				if (_Texture == null)
				{
					_RawImage.texture = null;
					_RawImage.enabled = false;
				}
				else
				{
					_RawImage.texture = _Texture;
					_RawImage.enabled = true;
				}
			}
		}

		private void UpdateVignetteEffect()
		{
			if (TheMaterial != null)
			{
				TheMaterial.SetFloat("_VignetteAmount", _VignetteAmount);
				TheMaterial.SetFloat("_VignetteAdaptation", _VignetteAdaptation);
			}
		}

	    private IEnumerator FadeVignetteEffect(Vector3 aParameters)
	    {
	        var theFromAmount = _VignetteAmount;
	        var theFromAdaptation = _VignetteAdaptation;

	        var theToAmount = aParameters.x;
	        var theToAdaptation = aParameters.y;
	        var theDuration = aParameters.z;

	        var theTime = 0f;
	        // With a duration of 0 or less the loop is skipped and the target values are applied
	        // at once.
	        while (theTime < theDuration)
	        {
	            // Clamp01 keeps t in range, and SmoothStep eases both the start and the end of the
	            // fade.
	            var t = Mathf.SmoothStep(0f, 1f, Mathf.Clamp01(theTime / theDuration));
	            _VignetteAmount = Mathf.Lerp(theFromAmount, theToAmount, t);
	            _VignetteAdaptation = Mathf.Lerp(theFromAdaptation, theToAdaptation, t);
	            UpdateVignetteEffect();
	            
	            yield return 0;
	            theTime += Time.deltaTime;
	        }
	        
	        _VignetteAmount = theToAmount;
	        _VignetteAdaptation = theToAdaptation;
	        UpdateVignetteEffect();
	    }
	}
}
