/*
 * Holds inspector-edited configuration for the bike configurator: models, variants with their
 * feature lists, per-feature UI, camera and text, plus title templates and a camera. Model keeps
 * download flags alongside a State whose setter calls OnStateChange only when the value changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.View.Enums;

namespace Lorneren.Bikes.Configuration
{
	public class BikeConfiguration : MonoBehaviour
	{
		public List<BikeConfiguration.Model> Models;
		public List<BikeConfiguration.Variant> Variants;
		public GameObject BikeTitleTemplate;
		public Camera ConfigurationCamera;
		public GameObject ConfigurationTitleTemplate;
		public GameObject ConfigurationColourTitleTemplate;
		public List<BikeConfiguration.Feature> FeatureConfigurations;
		
		[System.Serializable]
		public class Feature
		{
			public String Id;
			public GameObject UIComponent;
			public Camera Camera;
			public string Description;
			public String Title;
		}
		
		[System.Serializable]
		public class Variant
		{
			public String Id;
			public List<BikeConfiguration.Feature> Features;
		}
		
		[System.Serializable]
		public class Model
		{
			public string Name;
			public String NameStr = "";
			public String SizeStr = "";
			public String VariantsStr = "";
			public string AssetBundleName;
			public bool AssetBundleLoaded = false;
			public bool PrefabLoaded = false;
			/// <summary>
			/// Initialised so that models created in code start with an empty list rather than
			/// null.
			/// </summary>
			public List<String> ValidVariantIds = new List<String>();
			private ModelState _State;
			public BikeConfiguration.ModelStateChangeHandler OnStateChange;

			public Texture2D Image;
			public Texture2D Thumb;

			public GameObject Logo;

			public ModelState State
			{
				get
				{
					return this._State;
				}

				set
				{
					// An equal value is ignored, so setting the same state twice notifies only
					// once; a null handler is allowed.
					if(value != this._State)
					{
						this._State = value;
						if(this.OnStateChange != null)
						{
							this.OnStateChange(this);
						}
					}
				}
			}

			public String videoUrl;
			public string logoUrl;
			public string thumbUrl;
			public string backgroundUrl;
			public Lorneren.Bikes.View.Enums.BikeCategory category;
			public bool isNew;
		}

		/// <summary>
		/// Receives the model whose State just changed.
		/// </summary>
		public delegate void ModelStateChangeHandler(BikeConfiguration.Model model);
	}
}
