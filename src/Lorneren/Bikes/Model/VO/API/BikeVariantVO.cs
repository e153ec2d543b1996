/*
 * Holds one bike variant from the API: names, year, copy, three prices and three variant prices,
 * and handling cost and finance code as text. It also carries terms and conditions, emissions,
 * default parts and accessories for the app, colour options and grouped specification tables.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.Bikes.Model.VO.API
{
	public class BikeVariantVO
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Year { get; set; }
		public string Description { get; set; }
		public string Copy { get; set; }
		public string HandlingCost { get; set; }
		public string FinanceCode { get; set; }
		public float Price { get; set; }
		public float Price2 { get; set; }
		public float Price3 { get; set; }

		public float VariantPrice1 { get; set; }
		public float VariantPrice2 { get; set; }
		public float VariantPrice3 { get; set; }

		public string TermsAndConditionsTitle { get; set; }
		public string TermsAndConditionsBody { get; set; }

		public BikeVariantEmissionsVO Emissions { get; set; }

		// NEW TO THE APP
		public List<string> AppDefaultParts { get; set; }
		public List<string> AppDefaultAccessories { get; set; }

		//API refactore - new naming convention
		public List<BikeVariantColourVO> Colours { get; set; }
		public List<BikeVariantSpecsGroupVO> Spec { get; set; }

		/// <summary>
		/// Only the four lists start empty. Emissions and all strings stay null until they are
		/// assigned.
		/// </summary>
		public BikeVariantVO()
		{
			AppDefaultParts = new List<string>();
			AppDefaultAccessories = new List<string>();
			Colours = new List<BikeVariantColourVO>();
			Spec = new List<BikeVariantSpecsGroupVO>();
		}
	}
}
