using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components.ModelsPanel
{
    /// <summary>
    /// Background picture of a model tile that can be greyed out and darkened.
    /// </summary>
    public class ModelsPanelBgImage : Image
    {
        private Material _Material;

        /// <summary>
        /// 0 shows the picture in colour, 1 in grey; handed to the tile material's _GreyScale.
        /// </summary>
        public float GreyScale
        {
            set { TheMaterial.SetFloat("_GreyScale", value); }
        }

        /// <summary>
        /// Multiplies the colour: 1 leaves the picture as it is, 0 makes it black.
        /// </summary>
        public float Darkness
        {
            set { color = new Color(value, value, value, color.a); }
        }

        private Material TheMaterial
        {
            get
            {
                // Each tile gets its own copy, so greying one leaves the others as they are.
                if (_Material == null)
                {
                    _Material = new Material(material);
                    material = _Material;
                }
                return _Material;
            }
        }
    }
}
