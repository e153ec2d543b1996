/*
 * Maps one asset bundle to a model, its variants and years, and its configurable parts. Each
 * AssetPartVO names a prefab, the ids it replaces, its Musts list, a default flag and the colours
 * it suits.
 */
using System;
using System.Collections.Generic;

namespace Lorneren.Bikes.Model.VO
{
	public class AssetMapVO
	{
		public string AssetBundle { get; set; }
		public string Model { get; set; }
		public List<string> Variants { get; set; }
		public List<string> Years { get; set; }
		public List<AssetPartVO> ConfigParts { get; set; }

		public AssetMapVO()
		{
			Variants = new List<string>();
			Years = new List<string>();
			ConfigParts = new List<AssetPartVO>();
		}
	}

	public class AssetPartVO
	{
		public string ID { get; set; }
		public string PrefabName { get; set; }
		public List<string> Replaces { get; set; }
		public string ModelColor { get; set; }
		public List<string> Musts;

		public bool IsDefault { get; set; }

		/// <summary>
		/// An empty or null ModelColor matches every colour. Otherwise the ids are split on ';' and
		/// compared exactly, so "red;blue" accepts "blue" but not "Blue" or "bl".
		/// </summary>
		public bool TestColorId(string id)
		{
			if (string.IsNullOrEmpty(ModelColor))
				return true;

			foreach (var color in ModelColor.Split(new[] { ';' }))
			{
				if (color == id)
				{
					return true;
				}
			}

			return false;
		}
	}
}
