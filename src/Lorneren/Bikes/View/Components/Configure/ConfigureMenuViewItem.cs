/*
 * Menu button that shows one of two Text objects, normal or selected, both carrying the same
 * upper-cased label. It keeps its CategoryID in the GameObject's name.
 */
using Lorneren.Bikes.Model;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components.Configure
{
    public class ConfigureMenuViewItem : UIBehaviour
    {
        public Text Label;
        public Text LabelSelected;

        public string CategoryID
        {
            get { return this.gameObject.name; }
            set { this.gameObject.name = value; }
        }

        public void SetLabel(string aLabel)
        {
            if(Label && LabelSelected)
            {
                // Nothing changes unless both Texts are assigned. A null label shows "NA", and
                // setting any label resets the button to unselected.
                Label.text = LabelSelected.text = aLabel != null ? aLabel.ToUpper() : "NA";

                SetSelected(false);
            }
        }

        public void SetSelected(bool aSelected)
        {
            if(Label && LabelSelected)
            {
                Label.gameObject.SetActive(!aSelected);
                LabelSelected.gameObject.SetActive(aSelected);
            }
        }
    }
}
