/*
 * One variant row: a label shown in normal and selected styles plus an optional price. Selecting
 * the row swaps which label object is active and tints the price to match.
 */
using System;
using Lorneren.Bikes.Model;
using Alsanex.UnityLib.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{
	public class BikeSelectorViewItem : MonoBehaviour
    {
		public Text LabelSelected;
		public Text Label;
		public Text Price;
		public Button Button;
		public GameObject BottomLine;

		/// <summary>
		/// Writes the upper-cased label to both Text fields, or NA when it is null; the price is
		/// hidden when it is null or empty.
		/// </summary>
		public void Populate(string aLabel, string aPrice)
		{
			if (Label && LabelSelected)
            {
                LabelSelected.text = Label.text = (aLabel != null) ? aLabel.ToUpper() : "NA";
			}

			if (Price)
            {
                Price.gameObject.SetActive(!string.IsNullOrEmpty(aPrice));
				Price.text = aPrice;
			}
		}

        public void SetSelectState(bool aSelected)
        {
            Label.gameObject.SetActive(!aSelected);
            LabelSelected.gameObject.SetActive(aSelected);

            if (Price.isActiveAndEnabled)
            {
                Price.color = aSelected ? LabelSelected.color : Label.color;
            }
        }

        /// <summary>
        /// BikeSelector calls this before destroying the row; here it does nothing, and subclasses
        /// can override it.
        /// </summary>
        public virtual void Dispose()
        {
            
        }
    }
}
