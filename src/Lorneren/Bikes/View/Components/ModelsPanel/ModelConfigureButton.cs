/*
 * Shows a model's download or configure state on a button, with a shader-driven fill for download
 * progress. Setting State only flags it, and the next Update calls UpdateState to toggle the icons
 * and texts. While Downloading, Update eases a displayed percentage toward the public
 * LoadPercentage and writes it to the label and to the material's _FillAmount. Start must run
 * first, because it finds the icons and creates the material that UpdateState and Update use.
 */
using UnityEngine;
using UnityEngine.UI;
using PureMVC.Interfaces;


using Alsanex.UnityLib.Utilities;

using Lorneren.Bikes.Model.Enums;

namespace Lorneren.Bikes.View.Components.ModelsPanel
{
    public class ModelConfigureButton : MonoBehaviour
    {



        private Material _DownloadIconMaterial;
        private Image _DownloadIconImage;

        /// <summary>
        /// Target progress from 0 to 1, set from outside; _LoadPercentage is the displayed value
        /// that follows it.
        /// </summary>
        public float LoadPercentage; // dirty and used for approximation/tweening
        private float _LoadPercentage;

        public Text DownloadText; // e.g 56
        public Text ConfigureText; // show CONFIGURE

        private GameObject _LoadingIcon, _ConfigureIcon;
        protected Lorneren.Bikes.Model.Enums.ModelState _State;
        private bool _StateInvalidated = false;

        public Lorneren.Bikes.Model.Enums.ModelState State
        {
            get
            {
                return _State;
            }
            set
            {
                if (_State != value)
                {
                    _State = value;
                    _StateInvalidated = true;
                }
            }
        }

        /// <summary>
        /// Returns the label that is visible for the current state: the configure text only when
        /// Loaded, and the download text otherwise.
        /// </summary>
        public Text GetText()
        {
            if (_State == Lorneren.Bikes.Model.Enums.ModelState.Loaded)
                return ConfigureText;

            return DownloadText;
        }

        /// <summary>
        /// Forces the first UpdateState so the icons match the initial state.
        /// </summary>
        void Start()
        {
            SetupDownloadIcon();
            _StateInvalidated = true;
        }

        /// <summary>
        /// Each button creates its own Material from the loaded shader and assigns it to its Image.
        /// </summary>
        void SetupDownloadIcon()
        {
            _LoadingIcon = transform.Find("DownloadIcon").gameObject;
            _ConfigureIcon = transform.Find("ConfigureIcon").gameObject;

            _DownloadIconImage = GetComponent<Image>();

            var shader = Resources.Load<Shader>("Materials/DownloadIconShader");
            _DownloadIconMaterial = new Material(shader);
            _DownloadIconImage.material = _DownloadIconMaterial;
            _DownloadIconMaterial.EnableKeyword("_FillAmount");
        }


        void Update()
        {

            if (_StateInvalidated)
                UpdateState();

            switch (_State)
            {
                case Lorneren.Bikes.Model.Enums.ModelState.Loaded:
                case Lorneren.Bikes.Model.Enums.ModelState.NotLoaded:
                case Lorneren.Bikes.Model.Enums.ModelState.CanUpdate:
                    // Do nothig
                    break;
                case Lorneren.Bikes.Model.Enums.ModelState.Downloading:
                    // Closes 10% of the remaining gap per frame and never moves backwards. With a
                    // target of 0.5 from 0 it shows 0.05 and then 0.095, rendered as 5 % and 10 %.
                    _LoadPercentage += Mathf.Max(0, LoadPercentage - _LoadPercentage) * .1f;
                    int percentage = Mathf.RoundToInt(_LoadPercentage*100+0f);
                    DownloadText.text = percentage.ToString ( ) + " %";

                    _DownloadIconImage.materialForRendering.SetFloat("_FillAmount", _LoadPercentage);
                    break;
            }
        }

        public void UpdateState()
        {
            // Both icons are null only before Start has run; the invalidation flag then stays set
            // for a later frame.
            if (_LoadingIcon == null && _ConfigureIcon == null)
                return;

            switch (_State)
            {
                case Lorneren.Bikes.Model.Enums.ModelState.Loaded:
                    _LoadingIcon.SetActive(false);
                    _ConfigureIcon.SetActive(true);

                    ConfigureText.gameObject.SetActive(true);
                    DownloadText.gameObject.SetActive(false);
                    _DownloadIconImage.materialForRendering.SetFloat("_FillAmount", 1f);

                    break;
                case Lorneren.Bikes.Model.Enums.ModelState.NotLoaded:
                    _LoadingIcon.SetActive(true);
                    _ConfigureIcon.SetActive(false);

                    ConfigureText.gameObject.SetActive(false);
                    DownloadText.gameObject.SetActive(true);
                    _DownloadIconImage.materialForRendering.SetFloat("_FillAmount", 1f);
                    break;
                case Lorneren.Bikes.Model.Enums.ModelState.CanUpdate:
                    _LoadingIcon.SetActive(true);
                    _ConfigureIcon.SetActive(false);

                    ConfigureText.gameObject.SetActive(false);
                    DownloadText.gameObject.SetActive(true);
                    _DownloadIconImage.materialForRendering.SetFloat("_FillAmount", 1f);
                    break;
                case Lorneren.Bikes.Model.Enums.ModelState.Downloading:
                    // A new download restarts from an empty fill and 0 %.
                    LoadPercentage = _LoadPercentage = 0f;
                    _DownloadIconImage.materialForRendering.SetFloat("_FillAmount", 0f);
                    _LoadingIcon.SetActive(false);
                    _ConfigureIcon.SetActive(false);
                    ConfigureText.gameObject.SetActive(false);
                    DownloadText.gameObject.SetActive(true);
                    break;
            }

            _StateInvalidated = false;
        }
    }
}
