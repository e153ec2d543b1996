/*
 * Pairs a feature id and its title and description text with an optional UI GameObject and Camera,
 * both null unless passed to the constructor.
 */
using UnityEngine;

namespace Lorneren.Bikes.Model.VO
{
	public class FeatureVO
	{
		public string Id { get; set; }
		public GameObject UIComponent { get; set; }
		public Camera Camera { get; set; }

		public string TitleText;
		public string DescriptionText;

		public FeatureVO(string aId, string titleText, string descriptionText, GameObject aUIComponent = null, Camera aCamera = null)
		{
			Id = aId;
			UIComponent = aUIComponent;
			Camera = aCamera;

			TitleText = titleText;
			DescriptionText = descriptionText;
		}
	}
}
