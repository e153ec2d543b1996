/*
 * Holds the bike currently shown and the bike configuration passed in as this proxy's data. It
 * also keeps one saved "my bike" per model in PlayerPrefs, stored as JSON under "MyBike_" plus the
 * model name, and records the last model saved under "LastBike". PrepareDefaultBike first tries
 * the saved bike for a model and otherwise builds one from the product data's default variant and
 * colour. Changes go out as BikeChanged, IsMyBikeChanged and BikeFeatureChanged notifications.
 * Restoring a saved bike resolves its stored IDs back through the product data proxy.
 */
using Lorneren.Bikes.Configuration;
using Alsanex.UnityLib.Utilities;
using Alsanex.UnityLib.Utilities.Logging;
using PureMVC.Patterns;

using System;
using UnityEngine;
using Lorneren.Bikes.View;
using Lorneren.Bikes.Model.VO;
using System.Collections.Generic;
using Lorneren.Core.Model.Proxies;
using Lorneren.Core.Configuration;
using Lorneren.Core.Model.VO;
using Lorneren.Bikes.Model.Proxies.ProductData;


namespace Lorneren.Bikes.Model.Proxies
{
    public class BikeProxy : BaseProxy
    {
        public new const string NAME = "BikeProxy";

        const string MY_BIKE_PLAYER_PREFS_KEY = "MyBike";
        const string DEFAULT_MODEL = "AfricaTwin-2019";
        const string LAST_STORED_BIKE_PLAYER_PREFS_KEY = "LastBike";

        BikeVO _Bike;
        BikeVO _PreviousBike;
        bool _IsMyBike = false;
        string _BikeFeature;
        /// <summary>
        /// Set when the proxy is created and reset only when a fresh default bike is built, not
        /// when a saved bike is restored.
        /// </summary>
        System.DateTime BikeLoadStartTime = System.DateTime.Now;

        public BikeVO Bike
        {
            get { return _Bike; }
            private set {
                // Compares against a clone taken at the last assignment rather than against _Bike,
                // so reassigning the same edited instance is not short-circuited by reference
                // identity. Null to null sends nothing.
                if (!object.Equals(_PreviousBike, value)) {
                    _Bike = value;
                    _PreviousBike = (_Bike != null) ? _Bike.Clone() : null;
                    SendNotification ("BikeChanged");
                }
            }
        }

        public bool IsMyBike
        {
            get { return _IsMyBike; }
        }

        public System.DateTime BikeLoadTime
        {
            get { return BikeLoadStartTime; }
        }

        public void ResetBikeLoadStartTime()
        {
            BikeLoadStartTime = System.DateTime.Now;
        }

		/// <summary>
		/// With an empty model it checks every model of the bike data.
		/// </summary>
		public bool HasMyBike(string model = "")
        {
            if (model != "")
                return PlayerPrefs.HasKey(MY_BIKE_PLAYER_PREFS_KEY + "_" + model);

            // For example, a model "AfricaTwin-2019" is checked under the key
            // "MyBike_AfricaTwin-2019".
            List<string> allModelKeys = Models.ConvertAll(m => m.Name);
            for (var i = 0; i < allModelKeys.Count; i++)
            {
                if (PlayerPrefs.HasKey(MY_BIKE_PLAYER_PREFS_KEY + "_" + allModelKeys[i])) return true;
            }
            return false;             
        }

        public string GetLastStoredBike()
        {
            string model = null;
            if (PlayerPrefs.HasKey(LAST_STORED_BIKE_PLAYER_PREFS_KEY))
                model = PlayerPrefs.GetString(LAST_STORED_BIKE_PLAYER_PREFS_KEY);

            return model;
        }

        public void ClearBikeModel()
        {
            Bike = null;
        }

		#region "BikeConfiguration Access"
		public Lorneren.Bikes.Configuration.BikeConfiguration BikeConfiguration
        {
			get { return Data as Lorneren.Bikes.Configuration.BikeConfiguration; }
        }

		public List<Configuration.BikeConfiguration.Model> Models
        {
            get { return BikeConfiguration.Models; }
            set { BikeConfiguration.Models = value; }
        }

		public List<Configuration.BikeConfiguration.Variant> Variants
        {
            get { return BikeConfiguration.Variants; }
            set { BikeConfiguration.Variants = value; }
        }
        #endregion
		
		public BikeProxy( Lorneren.Bikes.Configuration.BikeConfiguration aBikeConfiguration ) : base(NAME, aBikeConfiguration)
        {
        }
        public override void OnRegister()
        {
            // Fails registration without configuration data, so Models and Variants can assume
            // BikeConfiguration is set once the proxy is registered.
            if (BikeConfiguration == null) {
                throw new System.Exception("No BikeConfiguration specified.");
            }
        }
		public void SetBike( BikeVO aBike, bool storeBike)
        {
            bool oldValue = _IsMyBike;
            // IsMyBike becomes true only when the bike is both stored and non-null. Saving runs
            // before assignment, so listeners of BikeChanged can already read the saved entry.
            _IsMyBike = (storeBike && aBike != null);
            if (storeBike)
            {
                SaveMyBike(aBike);
            }
            Bike = aBike;
            if (_IsMyBike != oldValue) {
                SendNotification ("IsMyBikeChanged");
            }
        }

		public void PrepareDefaultBike(Configuration.BikeConfiguration.Model aModel)
        {			
			// A null model falls back to DEFAULT_MODEL. A saved bike for the model wins over the
			// default.
			string modelName = (aModel == null) ? DEFAULT_MODEL : aModel.Name;
			if (!PrepareMyBike(modelName))
            {
                ResetBikeLoadStartTime();
				VariantVO theVariant = 	TheProductDataProxy.GetDefaultVariant(modelName);

				ColorMapVO theColour = null;
				if(theVariant != null) 
				{
					theColour = TheProductDataProxy.GetDefaultColor(theVariant);
					if(theColour == null)
					{
						// When no default colour exists, the first colour listed for the variant
						// whose VariantID matches is used.
						theColour = TheProductDataProxy.GetColoursByVariant(theVariant.ID).Find(aColor => aColor.VariantID == theVariant.ID);
					}
				}
				// Without both a variant and a colour, the current Bike is left unchanged and no
				// notification is sent.
				if(theVariant == null || theColour == null)
				{
					Debug.LogWarning( "No valid default bike available for id: " + modelName );					
					return;
				}
                BikeVO freshBike = new BikeVO(theVariant, theColour);
                SetBike(freshBike, false);
            }
        }

        public bool PrepareMyBike(string model = "")
        {                 
            BikeVO myBike = RetrieveMyBike(model);

            if (myBike == null) return false;

            // IsMyBikeChanged is sent only on a switch from false to true. Restoring a second
            // saved bike while already in that mode sends only BikeChanged.
            bool isMyBikeChanged = !_IsMyBike;
            _IsMyBike = true;
            Bike = myBike;

            if (isMyBikeChanged)
            {
                SendNotification("IsMyBikeChanged");
            }
            return true;
        }

        /// <summary>
        /// Deletes the saved entry of every configured model, but leaves "LastBike" and the current
        /// Bike as they are.
        /// </summary>
        public void ClearAllMyBikes()
        {
            bool wasMyBike = IsMyBike;

            List<string> allModelKeys = Models.ConvertAll(m => m.Name);
            allModelKeys.ForEach((model) => {
                PlayerPrefs.DeleteKey( CreateMyBikeKey(model) );
            });

            _IsMyBike = false;

            if (wasMyBike)
            {
                SendNotification("IsMyBikeChanged");
            }
        }

        /// <summary>
        /// Resets IsMyBike in every case, but notifies only when a saved entry was actually
        /// deleted. An empty model means the current bike's model, or DEFAULT_MODEL when there is
        /// no bike.
        /// </summary>
        public void ClearMyBike(string model = "")
        {
            _IsMyBike = false;
            string key = CreateMyBikeKey(model);
            if (PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.DeleteKey(key);
                SendNotification("IsMyBikeChanged");
            }
        }

		public string BikeFeature
        {
            get { return _BikeFeature; }
            set {
                if (_BikeFeature != value) {
                    _BikeFeature = value;
                    SendNotification ("BikeFeatureChanged", _BikeFeature);
                }
            }
        }

		/// <summary>
		/// Returns a new FeatureVO, so callers cannot change the product data's feature. Null comes
		/// back with no bike, no feature id, an unknown variant, or no match.
		/// </summary>
		public FeatureVO GetFeature()
        {
            if (Bike == null || string.IsNullOrEmpty(_BikeFeature)) return null;
            
			VariantVO currentVariant = TheProductDataProxy.GetVariant(Bike.Variant.ID);
            if (currentVariant != null)
            {
				FeatureVO lFeature = (currentVariant.Features != null) ? currentVariant.Features.Find( aFeature => aFeature.Id == _BikeFeature) : null;
				if (lFeature == null) {
					if (currentVariant.Features != null) Debug.Log ("Feature not found: " + _BikeFeature);
				} else {
					return new FeatureVO (lFeature.Id, lFeature.TitleText, lFeature.DescriptionText, lFeature.UIComponent, lFeature.Camera);
				}
			}
			return null;
        }
		/// <summary>
		/// With an empty variantID, the current bike's variant is used. Without a bike, the list is
		/// always empty.
		/// </summary>
		public List<FeatureVO> GetFeatures(string variantID = "")
        {
			List<FeatureVO> lFeatures = new List<FeatureVO> ();
            if (Bike != null) {
				if (variantID == "") variantID = Bike.Variant.ID;
				VariantVO theVariant = TheProductDataProxy.GetVariant( variantID );
				if (theVariant != null && theVariant.Features != null ) {
					foreach (FeatureVO theFeature in theVariant.Features ) {
						lFeatures.Add (new FeatureVO (theFeature.Id, theFeature.TitleText, theFeature.DescriptionText, theFeature.UIComponent, theFeature.Camera));
					}
				}
            }
			return lFeatures;
        }

        private string CreateMyBikeKey(string model = "")
        {
            if (model == "")
            {
                if (_Bike != null)
                    model = _Bike.Model;
                else
                    model = DEFAULT_MODEL;
            }
            return MY_BIKE_PLAYER_PREFS_KEY + "_" + model;
        }

        private BikeVO RetrieveMyBike(string model = "")
        {
            string key = CreateMyBikeKey(model);

            // Only the key decides here, and an absent key returns null without logging.
            if (!PlayerPrefs.HasKey( key )) return null;

            string json = PlayerPrefs.GetString(key);
            ConfigSerializableVO vo = new ConfigSerializableVO(json);

            // An empty stored string deletes the key, and ClearMyBike also sets IsMyBike false and
            // may notify.
            if (string.IsNullOrEmpty(json)) {
                ClearMyBike(model);
           }

			VariantVO theVariant = null;
			if( !string.IsNullOrEmpty(vo.VariantID) )
				theVariant = TheProductDataProxy.GetVariant(vo.VariantID, vo.ModelID);

			ColorMapVO theColor = null;
			if( !string.IsNullOrEmpty(vo.ColorID) )
				theColor = TheProductDataProxy.GetColor(vo.ColorID, vo.VariantID);

			// A saved bike is rebuilt only when both its variant and its colour still exist in the
			// product data. A missing pack leaves Pack null, and accessories that no longer exist
			// are silently dropped.
			if(theVariant == null || theColor == null)
			{
				Debug.LogWarning( "Stored bike is not valid.");			
				return null;
			}
            BikeVO theBike = new BikeVO(theVariant, theColor );

            if (!string.IsNullOrEmpty(vo.PackID)) {
                theBike.Pack = TheProductDataProxy.GetPack(vo.PackID, vo.ModelID);
            }

            if (vo.AccessoryIDs != null) {
                foreach (string accessoryID in vo.AccessoryIDs) {
					AccessoryVO accessory = TheProductDataProxy.GetAccessory(accessoryID, vo.ModelID);
                    if (accessory != null) {
						theBike.Accessories.Add (accessory);
                    }
                }
            }
			return theBike;
		}

		/// <summary>
		/// A null bike saves nothing. The key uses aBike.Model, so saving a second bike of the same
		/// model overwrites the first.
		/// </summary>
		private void SaveMyBike( BikeVO aBike )
        {
            if (aBike != null) {
                string key = MY_BIKE_PLAYER_PREFS_KEY + "_" + aBike.Model;
                ConfigSerializableVO lSaveObject = new ConfigSerializableVO(aBike);
    			PlayerPrefs.SetString( key, JsonUtility.ToJson(lSaveObject));
                PlayerPrefs.SetString(LAST_STORED_BIKE_PLAYER_PREFS_KEY, aBike.Model);
            }
        }

		/// <summary>
		/// Looks up the configured Variant whose Id equals aBikeType. It returns null, with a log
		/// line, when Variants is null or nothing matches.
		/// </summary>
		private Configuration.BikeConfiguration.Variant FindModelByVariantId( string aBikeType )
		{
			Configuration.BikeConfiguration.Variant variant = (BikeConfiguration.Variants != null) ? BikeConfiguration.Variants.Find( aBike => aBike.Id == aBikeType) : null;
			if(variant == null)
			{
				Debug.Log( "Bike not found: " + aBikeType );
			}
			return variant;
		}
    }
}
