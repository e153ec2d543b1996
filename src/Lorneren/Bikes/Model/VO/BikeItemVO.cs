/*
 * Base for bike items: id, name, text, price and a BikeItemType defaulting to DEFAULT. It also
 * holds links to child accessories and to dependent items, alternate and colour ids, and the
 * per-variant lists used by the availability checks.
 */
using System;
using System.Collections.Generic;

namespace Lorneren.Bikes.Model.VO
{
	public class BikeItemVO
	{
		public Lorneren.Assets.Source.LornerenBikes.Model.Enums.BikeItemType Type = Assets.Source.LornerenBikes.Model.Enums.BikeItemType.DEFAULT;

		public string ID { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Remark { get; set; }
		public float Price { get; set; }

		public List<BikeItemVO> Accessories { get; set; }

		public List<BikeItemVO> Dependants = new List<BikeItemVO>();
		public List<string> Alternates = new List<string>();
		public List<string> ColorIDs = new List<string>();

		public List<string> VariantDefaults = new List<string>();
		public List<string> VariantRestriction = new List<string>();

		/// <summary>
		/// Creates Accessories on first use and ignores a child already present. Otherwise it adds
		/// the child and records this item, cast to AccessoryVO, in the child's Dependants, so the
		/// link runs both ways.
		/// </summary>
		public virtual void AddChild(AccessoryVO child) { if (Accessories == null) Accessories = new List<BikeItemVO>(); if (!Accessories.Contains(child)) { Accessories.Add(child as BikeItemVO); child.Dependants.Add(this as AccessoryVO); } }

		public float GetPrice()
		{
			return Price;
		}

		/// <summary>
		/// Accepts every market and colour; GetSKU likewise returns ID whatever colourId is.
		/// </summary>
		public bool IsPriceGood(string market, string colourId = "")
		{
			return true;
		}

		public string GetSKU(string colourId = "")
		{
			return ID;
		}

		public bool IsColourGood(string colourID)
		{
			// An empty colour list, or one whose first entry is empty, means the item fits any
			// colour. Otherwise colourID must be listed exactly.
			if (ColorIDs.Count == 0 || string.IsNullOrEmpty(ColorIDs[0]))
				return true;
			else
				return ColorIDs.Contains(colourID);
		}

		public bool IsVariantGood(string aVariantName)
		{
			// A variant named in either VariantRestriction or VariantDefaults fails. With
			// VariantDefaults ["A"], "A" gives false and "B" gives true.
			if (VariantRestriction != null && VariantRestriction.Count > 0 && VariantRestriction.Contains(aVariantName))
			{
				return false;
			}
			else
			{
				return !VariantDefaults.Contains(aVariantName);
			}
		}

	}
}
