/*
 * Grid cell that fades in and out and carries the preferred size and column counts GridView reads
 * for layout.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanex.UnityLib.UI;

namespace Lorneren.Bikes.View.Components
{	
	public class GridViewItem : BaseFadeTransitionBehavior 
	{
		public Vector2 preferredSize = new Vector2(320,320);
		public Vector2 preferredColSize = new Vector2(2,2);
		public Vector2 maxColSize = new Vector2(2,2);
			
		protected override void Start()
		{
			// Set before base.Start so the base class keeps the item active after it hides.
			_DeactivateAtHide = false;
		
			base.Start();
		}
		
		void Update()
		{
		}
	}
}
