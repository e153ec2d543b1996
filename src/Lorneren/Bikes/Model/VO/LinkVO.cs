/*
 * Holds a dictionary of keyed link strings plus a type and a location.
 */
using System.Collections.Generic;

namespace Lorneren.Bikes.Model.VO
{
	public class LinkVO
	{
		public Dictionary<string, string> Links { get; set; }
		public string Type { get; set; }
		public string Location { get; set; }
	}
}
