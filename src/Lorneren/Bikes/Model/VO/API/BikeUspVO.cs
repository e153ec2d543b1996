/*
 * Holds one selling point: title, description, text position, camera name, an index starting at 0
 * and the variant strings it applies to.
 */
using System.Collections.Generic;
using UnityEngine;
using Lorneren.Bikes.Model;

namespace Lorneren.Bikes.Model.VO.API
{
	#region Selling Points Class
	public class BikeUspVO
	{
		public string Id { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string TextPosition { get; set; }
		public string Camera { get; set; }
		public int Index { get; set; }
		public List<string> Variants { get; set; }

		public BikeUspVO()
		{
			Index = 0;
			Variants = new List<string>();
		}
	}
	#endregion
}
