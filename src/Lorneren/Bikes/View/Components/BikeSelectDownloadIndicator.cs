/*
 * Shows a model's download state by switching icons, a percentage text and a shader fill on the
 * indicator image. Setting State marks it as out of date, and the next Update applies the
 * visibility changes through UpdateState. While the state is Downloading, each frame eases the
 * shown percentage toward LoadPercentage and writes it to the text and to the _FillAmount shader
 * value. Start gives the indicator image its own material built from a shader resource.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{
	public class BikeSelectDownloadIndicator : MonoBehaviour
	{
		//=====================================//
		//  PRIVATE VARIABLES
		//=====================================//

		private Material _DownloadIconMaterial;

		private Image _DownloadIconImage;

        //=====================================//
        //  PUBLIC VARIABLES & ACCESSORS
		//=====================================//

		public float LoadPercentage = 0.0f;

		/// <summary>
		/// The smoothed progress that is actually displayed.
		/// </summary>
		private float _LoadPercentage = 0.0f;

		public Text DownloadText;
         
		public GameObject DownloadIndicator;
        
		private GameObject _LoadingIcon;

		private GameObject _ConfigureIcon;

		protected Model.Enums.ModelState _State;

		private bool _StateInvalidated;

		public Model.Enums.ModelState State
		{
			get
			{
				return _State;
			}
			set
			{
				// Only a real change marks the state for the next Update.
				if (_State != value)
				{
					_State = value;
					_StateInvalidated = true;
				}
			}
		}

		public Text GetText()
		{
			return this.DownloadText;
		}

		private void Start()
		{
			this.SetupDownloadIcon();
			// Forces the starting state to be applied on the first Update.
			this._StateInvalidated = true;
		}
		
        private void SetupDownloadIcon()
        {
			this._DownloadIconImage = this.DownloadIndicator.GetComponent<Image>();
			Shader theShader = Resources.Load<Shader>("Materials/DownloadIconShader");

			// A new material per indicator keeps one indicator's fill from changing other images.
			this._DownloadIconMaterial = new Material(theShader);
				
			this._DownloadIconImage.material = this._DownloadIconMaterial;
			this._DownloadIconMaterial.EnableKeyword("_FillAmount");
		}
		
		private void Update()
		{
			if (this._StateInvalidated)
			{
				this.UpdateState();
			}

			switch (this._State)
			{
				case Model.Enums.ModelState.Loaded:
				case Model.Enums.ModelState.NotLoaded:
				case Model.Enums.ModelState.CanUpdate:				
					break;
			
			case Model.Enums.ModelState.Downloading:

				// Closes 10% of the remaining gap each frame and never goes backward. For example,
				// target 0.5 and shown 0.2 give 0.23. A target below the shown value leaves it
				// unchanged.
				this._LoadPercentage += Mathf.Max(0, this.LoadPercentage - this._LoadPercentage) * 0.1f;

				// For example, 0.23 becomes 23 and is written as "23 %".
				int theInt = Mathf.RoundToInt(this._LoadPercentage * 100);
				this.DownloadText.text = theInt.ToString() + " %";
				this._DownloadIconImage.materialForRendering.SetFloat("_FillAmount", this._LoadPercentage);

				break;
			}
		}
		
		public void UpdateState()
		{
			// Returns early when both icons are null, leaving the invalid flag set so Update tries
			// again each frame.
			if ((this._LoadingIcon == null) && (this._ConfigureIcon == null))
			{
				return;
			}

			switch (this._State)
			{
				case Model.Enums.ModelState.Loaded:
					this._LoadingIcon.SetActive(false);
					this._ConfigureIcon.SetActive(true);
					
					this.DownloadText.gameObject.SetActive(false);
					this._DownloadIconImage.materialForRendering.SetFloat("_FillAmount", 1);
					break;
				
			case Model.Enums.ModelState.NotLoaded:
					this._LoadingIcon.SetActive(true);
					this._ConfigureIcon.SetActive(false);
					
					this.DownloadText.gameObject.SetActive(true);
					this._DownloadIconImage.materialForRendering.SetFloat("_FillAmount", 1);
					break;
				
			case Model.Enums.ModelState.CanUpdate:
					this._LoadingIcon.SetActive(true);
					this._ConfigureIcon.SetActive(false);
					
					this.DownloadText.gameObject.SetActive(true);
					this._DownloadIconImage.materialForRendering.SetFloat("_FillAmount", 1);
					break;

			case Model.Enums.ModelState.Downloading:
				// Entering Downloading resets both the target and the shown progress, so the fill
				// restarts from empty.
				this.LoadPercentage = this._LoadPercentage = 0;
				this._DownloadIconImage.materialForRendering.SetFloat("_FillAmount", 0);
					
				this._LoadingIcon.SetActive(false);
				this._ConfigureIcon.SetActive(false);
					
				this.DownloadText.gameObject.SetActive(true);
				break;
			}

			this._StateInvalidated = false;
		}
	}
}
