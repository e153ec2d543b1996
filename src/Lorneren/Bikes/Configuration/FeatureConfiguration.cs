using UnityEngine;
using System.Collections.Generic;

namespace Lorneren.Bikes.Configuration
{
	/// <summary>
	/// Manages a reference to a color on the colour picker
	/// </summary>
	[System.Serializable]
	public class ColorItem
	{
		/// <summary>
		/// The primary key, used to select a color, eg "matt_red"
		/// </summary>
		public string ID;

		/// <summary>
		/// A path to add to the asset bundle path for mapping a bike, eg "Red/Matt_Red"
		/// </summary>
		public string ImagePath;

		/// <summary>
		/// Which variant is this color associated with
		/// </summary>
		public string Variant;
	}

	/// <summary>
	/// Manages a complete list of all the available colours for the colour picker
	/// </summary>
	public class ColorConfiguration : MonoBehaviour
	{
		/// <summary>
		/// A collection of colours we can add to the picker
		/// </summary>
		public List<ColorItem> Colors;
	}
}
