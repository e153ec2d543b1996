/*
 * Represents one configured bike: a required variant and colour, an optional pack and a set of
 * accessories. Clone copies the accessory set, GetKitItems flattens the children of kit entries,
 * and ConfigSerializableVO turns a bike into plain ids or reads them back from a JSON string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lorneren.Assets.Source.LornerenBikes.Model.Enums;
using Alsanex.UnityLib.Utilities.Parsers;
using UnityEngine;

namespace Lorneren.Bikes.Model.VO
{
	public class BikeVO : BikeItemVO
	{
		public VariantVO Variant { get; set; }
		public ColorMapVO Color { get; set; }

		/// <summary>
		/// This HashSet hides the inherited Accessories list. Code that sees the object as
		/// BikeItemVO, AddChild included, works on the base list instead.
		/// </summary>
		public HashSet<BikeItemVO> Accessories { get; set; }
		public PackVO Pack { get; set; }

		public string Model;

		public BikeVO(VariantVO aVariant, ColorMapVO aColor)
		{
			if (aVariant == null) throw new ArgumentNullException("aVariant");
			if (aColor == null) throw new ArgumentNullException("aColor");

			Variant = aVariant;
			Model = Variant.Model;
			Color = aColor;

			Accessories = new HashSet<BikeItemVO>();
		}

		public BikeVO Clone()
		{
			// Variant, Color, Pack and the accessory objects are shared with the original; only
			// the set is new, and Model is taken again from Variant.
			var theClone = new BikeVO(Variant, Color)
			{
				Pack = Pack,
				Accessories = new HashSet<BikeItemVO>(Accessories)
			};

			return theClone;
		}

		public List<BikeItemVO> GetKitItems()
		{
			var theRes = new List<BikeItemVO>();

			foreach (var item in Accessories)
			{
				// Only KIT entries contribute, through their inherited Accessories list. A kit
				// with a null list adds nothing, and an item found in two kits appears twice.
				if (item.Type == BikeItemType.KIT)
				{
					if (item.Accessories != null)
						theRes.AddRange(item.Accessories);
				}
			}

			return theRes;
		}
	}

	public class ColorMapVO
	{
		public string ID { get; set; }
		public string AssetID { get; set; }
		public string SwatchUrl { get; set; }

		public string Name { get; set; }
		public float Price { get; set; }

		public string VariantID { get; set; }
	}

	[Serializable]
	public class ConfigSerializableVO
	{
		public ConfigSerializableVO(string myBike)
		{
			// A string that does not decode to a Hashtable leaves every field null, and missing
			// keys also give null.
			var theParsed = (Hashtable)MiniJSON.jsonDecode(myBike, false);

			if (theParsed != null)
			{
				ModelID = (string)theParsed["ModelID"];
				VariantID = (string)theParsed["VariantID"];
				ColorID = (string)theParsed["ColorID"];
				PackID = (string)theParsed["PackID"];

				var theAccessories = (System.Collections.ArrayList)theParsed["AccessoryIDs"];

				if (theAccessories != null)
				{
					AccessoryIDs = new string[theAccessories.Count];
					theAccessories.CopyTo(AccessoryIDs);
				}
			}
		}

		public ConfigSerializableVO(BikeVO aBike)
		{
			ModelID = aBike.Model;
			VariantID = aBike.Variant.ID;

			ColorID = aBike.Color.ID;
			// The ids follow the set's enumeration order, and a bike without a pack stores a null
			// PackID.
			AccessoryIDs = aBike.Accessories.Select((BikeItemVO aItem) => aItem.ID).ToArray();
			PackID = aBike.Pack != null ? aBike.Pack.ID : null;
		}

		public string VariantID;
		public string ColorID;
		public string[] AccessoryIDs;
		public string PackID;
		public string ModelID;
	}
}
