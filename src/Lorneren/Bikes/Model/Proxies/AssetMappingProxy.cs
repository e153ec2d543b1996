/*
 * Loads a JSON mapping from bike variants to asset bundles and prefab parts, and answers which
 * prefabs make up a given bike. LoadData fetches the file through the JSON proxy, ParseData turns
 * each in-lineup entry into an AssetMapVO with its configurable parts, and then AssetMappingLoaded
 * is sent. Lookups are linear scans of the parsed maps, where the first map listing a variant
 * wins. GetBikePartList builds the prefab list for a bike from default parts filtered by colour,
 * then applies each accessory's replacements and required parts.
 */
using System;
using System.IO;
using UnityEngine;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Configuration;
using Lorneren.Core;
using System.Collections.Generic;
using Alsanex.UnityLib.Utilities;
using System.Collections;
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.Core.Model.Proxies;
using Lorneren.Core.Model.VO;
using Lorneren.Core.Model.Enums;
using Alsanex.UnityLib.Utilities.Logging;

namespace Lorneren.Bikes.Model.Proxies
{
	public class AssetMappingProxy : BaseProxy
    {
        public new const string NAME = "AssetMappingProxy";
		/// <summary>
		/// Reset by LoadData and filled by ParseData, so calling LoadData again does not duplicate
		/// entries.
		/// </summary>
		List<AssetMapVO> _AssetMaps = new List<AssetMapVO>();
        public bool Loaded { get; internal set; }

        public AssetMappingProxy() : base(NAME) {}

        /// <summary>
        /// First pass: picks one bundle. While no year has been found, it keeps the bundle of the
        /// latest known variant. After that, it takes the bundle whose map has the greatest last
        /// year, and a tie keeps the earlier one. Second pass: returns, in input order, the
        /// variants mapped to that bundle. Example: A in bundle X with years ["2018"], B in bundle
        /// Y with years ["2018","2020"] gives bundle Y and returns [B]. Unknown variants are
        /// dropped. int.Parse throws if a last year is not numeric.
        /// </summary>
        public List<string> GetValidVariants( List<string> aVariants )
        {
            List<string> lRet = new List<string>();
            string lCurrentBundle = null;
            int lYear = 0;
            foreach (string lVariantID in aVariants ) {
                AssetMapVO lAsset = GetAssetMapOfVariant( lVariantID );
                if (lAsset != null) {
                    if (lYear == 0) lCurrentBundle = lAsset.AssetBundle;
                    if (lAsset.Years.Count > 0) {
                        int lCurrentYear = int.Parse( lAsset.Years[lAsset.Years.Count - 1] );
                        if (lCurrentYear > lYear) {
                            lYear = lCurrentYear;
                            lCurrentBundle = lAsset.AssetBundle;
                        }
                    }
                }
            }
			
			if (!string.IsNullOrEmpty (lCurrentBundle)) {
				foreach (string lVariantID in aVariants) {
					AssetMapVO lAsset = GetAssetMapOfVariant (lVariantID);
					if (lAsset != null && lAsset.AssetBundle == lCurrentBundle) {
						lRet.Add (lVariantID);
					}
				}
			}
            return lRet;
        }

        public bool HasAssetMapOfVariant(string aVariantId, string aVariantYear = null)
        {
            if (string.IsNullOrEmpty( aVariantId)) return false;
            return ( GetAssetMapOfVariant( aVariantId) != null);
        }

        /// <summary>
        /// Returns the first map whose Variants contains the id, so a variant listed in two maps
        /// always resolves to the earlier one in the file.
        /// </summary>
        public AssetMapVO GetAssetMapOfVariant( string aVariantId, string aVariantYear = null)
        {
            if (string.IsNullOrEmpty(aVariantId)) return null;
            foreach (AssetMapVO assetData in _AssetMaps)
            {
                if (assetData.Variants.Contains(aVariantId))
                {
                    return assetData;
                }
            }
            return null;
        }



        public void LoadData()
        {
            _AssetMaps = new List<AssetMapVO>();
			// The file is read from the "prefabs" path under Config.GetDataPath() with the
			// configured data extension. The "mapping" argument is passed through to the JSON
			// proxy.
			string uri = Config.GetDataPath() + Path.Combine("prefabs", Config.DATA_FILE_EXTENTION);

			TheJSONProxy.GetJSON(uri, true, "mapping").Then((data) => 
			{	
				// Loaded is set before parsing, so it is already true if ParseData throws.
				Loaded = true;
				ArrayList prefabData = (ArrayList)data["prefabs"]; 
				ParseData(prefabData);
				SendNotification ("AssetMappingLoaded");

			}).Catch((e) => 
			{
                Debug.LogError(e);
                SendNotification("RequestNotificationPanel", new Core.Model.VO.NotificationRequestVO
                {
                    NotificationType = NotificationType.NetworkError,
                    ResponseHandler = delegate (bool yesNo)
                    {
                        Application.Quit();
                    }
                });
            });


        }


		/// <summary>
		/// True only for a non-default part with this ID that accepts the bike's colour asset ID.
		/// Default parts never count, and a missing colour or variant gives false.
		/// </summary>
		public bool HasAssetInMapping( BikeVO aBike, string aID )
        {
            if (aBike != null && aBike.Color != null && aBike.Variant != null) {
                AssetMapVO assetMap = GetAssetMapOfVariant( aBike.Variant.ID);
                if (assetMap != null) {
                    foreach (AssetPartVO asset in assetMap.ConfigParts) {
                        if (!asset.IsDefault && asset.ID == aID && asset.TestColorId(aBike.Color.AssetID)) return true;
                    }
                }
            }
            return false;
        }

		/// <summary>
		/// Builds the prefab list in two phases. First come default parts whose ModelColor is empty
		/// (any colour) or equals the bike's colour asset ID. Then, for each accessory, every
		/// matching non-default part removes its Replaces, adds its Musts, and then adds its own
		/// prefab. Example: defaults ["frame","seat_std"] and an accessory part with prefab
		/// "seat_comfort" replacing "seat_std" give ["frame","seat_comfort"]. A bike without
		/// colour, variant or map gives an empty list.
		/// </summary>
		public List<string> GetBikePartList( BikeVO aBike )
        {
            List<string> lRet = new List<string>();
            int lDefaultCount = 0;
            if (aBike != null && aBike.Color != null && aBike.Variant != null) {
                AssetMapVO lAssetMap = GetAssetMapOfVariant( aBike.Variant.ID);
                if (lAssetMap != null) {
                    DebugLogger.Log( "config parts of bike variant: " + aBike.Variant.ID + " : Colour AssetID: " + aBike.Color.AssetID +" : " + lAssetMap.ConfigParts.Count);
                    foreach (AssetPartVO configPart in lAssetMap.ConfigParts ) {
                        // The count of default parts is kept only for the error log below, so an
                        // empty result can be told apart from a map that has no defaults at all.
                        lDefaultCount = (configPart.IsDefault) ? lDefaultCount + 1 : lDefaultCount;
						// add the default parts
                        if (configPart.IsDefault) {
							if (string.IsNullOrEmpty(configPart.ModelColor) || configPart.ModelColor == aBike.Color.AssetID) {
								lRet.Add (configPart.PrefabName);
							}
                        }
                    }
                    if (lRet.Count == 0)
                    {
                        Debug.LogError("No parts found for variant : " + aBike.Variant.ID + " / num defaults : " + lDefaultCount);
                    }
                    else
                    {
                        DebugLogger.Log("STND part count: " + lRet.Count);
                    }

					// add the configurables
                    foreach (BikeItemVO lItem in aBike.Accessories) {
                        string id = lItem.ID;
                        foreach (AssetPartVO configPart in lAssetMap.ConfigParts) {
                            if (!configPart.IsDefault && configPart.ID == id && configPart.TestColorId(aBike.Color.AssetID)) {
								foreach( string replace in configPart.Replaces) {
									// List.Remove drops only the first matching prefab name, and a
									// name that is absent is ignored.
									lRet.Remove (replace);
								}
								foreach (string theMust in configPart.Musts) {
									// Musts name prefabs, not part IDs, so they are looked up by
									// PrefabName. A must that is missing or rejects the colour is
									// skipped, and names already in the list are added again.
									AssetPartVO must = lAssetMap.ConfigParts.Find( part => part.PrefabName == theMust);
									if (must != null && must.TestColorId(aBike.Color.AssetID)) {
										lRet.Add (theMust);
									}
								}
								lRet.Add (configPart.PrefabName);
                            }
                        }
                    }
                }
            }
            return lRet;
        }


		void ParseData( ArrayList theData )
        {
            if(theData != null) {
				foreach( Hashtable o in theData) {
                    // An entry with no "lineup" key counts as in the lineup, and only an explicit
                    // false skips it. The direct casts throw if the JSON holds other types.
                    if (!o.ContainsKey("lineup") || (o.ContainsKey("lineup") && (bool)o["lineup"]))
                    {
                        AssetMapVO theAssetMap = new AssetMapVO();
                        theAssetMap.AssetBundle = (string)o["assetbundle"];
                        theAssetMap.Model = (string)o["model"];
                        if (o.ContainsKey("variants"))
                        {
                            foreach (string str in (ArrayList)o["variants"])
                                theAssetMap.Variants.Add(str);
                        }


                        if (o.ContainsKey("years"))
                        {
                            foreach (string str in (ArrayList)o["years"])
                                theAssetMap.Years.Add(str);
                        }
                        theAssetMap.ConfigParts = new List<AssetPartVO>();
                        if (o.ContainsKey("configurableParts"))
                        {
                            foreach (Hashtable configuarablePart in (ArrayList)o["configurableParts"])
                            {
                                AssetPartVO part = new AssetPartVO();
                                part.Replaces = new List<string>();
                                part.Musts = new List<string>();
                                if (configuarablePart.ContainsKey("partid"))
                                {
                                    part.ID = (string)configuarablePart["partid"];
                                }
                                if (configuarablePart.ContainsKey("replaceids"))
                                {
                                    // Split keeps empty pieces, so "a;;b" gives three entries, one
                                    // of them empty.
                                    string[] strArray = ((string)configuarablePart["replaceids"]).Split(new char[1] { ';' });
                                    foreach (string str in strArray)
                                    {
                                        part.Replaces.Add(str);
                                    }
                                }
                                if (configuarablePart.ContainsKey("colourid"))
                                {
                                    part.ModelColor = (string)configuarablePart["colourid"];
                                }
                                if (configuarablePart.ContainsKey("prefab"))
                                {
                                    part.PrefabName = (string)configuarablePart["prefab"];
                                }
                                if (configuarablePart.ContainsKey("default"))
                                {
                                    part.IsDefault = (bool)configuarablePart["default"];
                                }
                                if (configuarablePart.ContainsKey("mustids"))
                                {
                                    string str = (string)configuarablePart["mustids"];
                                    // An empty mustids string adds no entries, so a part can have
                                    // zero Musts.
                                    if (str != "")
                                    {
                                        string[] strArray = str.Split(new char[1] { ';' });
                                        foreach (string str1 in strArray)
                                        {
                                            part.Musts.Add(str1);
                                        }

                                    }

                                }
                                theAssetMap.ConfigParts.Add(part);

                            }
                        }
                        this._AssetMaps.Add(theAssetMap);
                    }
                    else
                    {
                        Debug.LogWarning("Model not in Lineup: " + (string)o["model"]);
                    }
                }
            }
        }
    }
}
