/*
 * Fetches the bike catalogue as JSON through TheJSONProxy and turns it into lookup tables that
 * views query. LoadData chains two requests for a locale, ranges first and then categories, and
 * sends LocaleLoaded once both are parsed. LoadBikeData chains a bike request and that bike's
 * accessories request; from them it builds variants, colours, USP feature cameras, accessories,
 * kits and packs, then sends BikeModelDataLoaded. Per-bike tables are keyed by model id and
 * colours by variant id, and many getters fall back to the model of TheBikeProxy.Bike when no id
 * is given. Failed requests and failed bike parses end in SendCatchError, which raises a network
 * error panel.
 */
using Lorneren.Bikes.Configuration;
using Firebase.Analytics;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.VO.API;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Core.Model.VO;
using Lorneren.Core.Model.Enums;
using PureMVC.Patterns;
using RSG;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Lorneren.Assets.Source.LornerenBikes.Model.Enums;
using Lorneren.Bikes.View.Enums;

namespace Lorneren.Bikes.Model.Proxies.ProductData
{
    /// <summary>
    /// Range and category tables fill only after LoadData succeeds; variant, colour, accessory and
    /// pack tables for a model fill only after LoadBikeData has run for that model.
    /// </summary>
    public class ProductDataProxy : BaseProxy
    {
        private Boolean _Loaded = false;
        /// <summary>
        /// Declared with new, so it hides the base member of the same name: code that reads Loaded
        /// through a BaseProxy reference gets the base value, not this field. It becomes true only
        /// after categories are parsed, and no shown code sets it back to false on a later reload.
        /// </summary>
        public new Boolean Loaded
        {
            get { return _Loaded; }
        }
        public const string NAME = "ProductDataProxy";

        /// <summary>
        /// Marks that LoadData has run at least once. It decides whether the activity indicator is
        /// shown at the start of a load.
        /// </summary>
        private Boolean _Initialized;
        public Dictionary<string, List<ColorMapVO>> ColorList
        {
            get
            {
                return _ColorList;
            }
        }

        /// <summary>
        /// Holds the model ids that AddVariant has registered. ClearData does not reset this set,
        /// so it keeps ids from earlier locale loads.
        /// </summary>
        public HashSet<string> Models = new HashSet<string>();

        /// <summary>
        /// Colours per variant id, filled by AddColour for every variant in the bike data,
        /// including variants that AddVariant later rejects. A variant id that never went through
        /// AddColour has no key here, and the indexers in the colour getters throw
        /// KeyNotFoundException for it.
        /// </summary>
        private Dictionary<string, List<ColorMapVO>> _ColorList = new Dictionary<string, List<ColorMapVO>>();

        /// <summary>
        /// Maps model id to variant id to VariantVO. It holds only variants that passed both
        /// GetValidVariants and the asset-mapping check in AddVariant.
        /// </summary>
        private Dictionary<string, Dictionary<string, VariantVO>> _VariantMap = new Dictionary<string, Dictionary<string, VariantVO>>();

        /// <summary>
        /// Maps model id to accessory id (AssetId, else PartNumber) to AccessoryVO.
        /// ParseAccessories creates the entry for a model, even an empty one; GetModels and
        /// IsModelConfigurable read only whether that entry exists.
        /// </summary>
        private Dictionary<string, Dictionary<string, AccessoryVO>> _AccessoryMap = new Dictionary<string, Dictionary<string, AccessoryVO>>();

        /// <summary>
        /// Maps model id to one item per accessory category that has a non-null accessory list, in
        /// data order. It is cleared and rebuilt each time that model's accessories are parsed.
        /// </summary>
        private Dictionary<string, List<AccessoryCategoryItemVO>> _AccessoryCategoryMap = new Dictionary<string, List<AccessoryCategoryItemVO>>();

        /// <summary>
        /// Maps model id to pack id to PackVO. BuildPacks derives the packs from accessories typed
        /// PACK and always creates the entry for the model.
        /// </summary>
        private Dictionary<string, Dictionary<string, PackVO>> _PackMap = new Dictionary<string, Dictionary<string, PackVO>>();

        /// <summary>
        /// Filled by ParseRanges in data order, with range ids upper-cased. Lookups by range id
        /// must therefore pass upper-case ids.
        /// </summary>
        public List<BikeRangeVO> BikeRanges = new List<BikeRangeVO>();

        /// <summary>
        /// Keyed by the enum that ParseCategories derives from the category id. Every unrecognised
        /// id maps to BikeCategory.None, so only the first such category is kept.
        /// </summary>
        public Dictionary<BikeCategory, BikeCategoryVO> BikeCategories = new Dictionary<BikeCategory, BikeCategoryVO>();

        /// <summary>
        /// Keeps the first parsed BikeModelVO per model id. Later loads of the same bike return a
        /// fresh object to the caller but do not replace this entry.
        /// </summary>
        public Dictionary<string, BikeModelVO> BikeModels = new Dictionary<string, BikeModelVO>();

        public ProductDataProxy() : base(NAME)
        { }

        /// <summary>
        /// Loads ranges and categories for a locale. Because the category request is nested in the
        /// range callback, the two requests run one after the other and never in parallel. Either
        /// request failing goes to SendCatchError, and in that case LocaleLoaded is never sent.
        /// </summary>
        public void LoadData(string aLocale)
        {
            // On the first call no indicator is shown; on later calls it is. HideActivityIndicator
            // with the same "DATA" tag is sent after a successful category parse in both cases.
            if(_Initialized)
            {
                SendNotification("ShowActivityIndicator", "DATA");
            }

            _Initialized = true;
            // Ranges must be parsed before categories. ParseRanges calls ClearData, which wipes the
            // category dictionary and all per-model maps. Fetching categories first would lose
            // them.
            TheJSONProxy.GetJSON(Config.GetEndPoint(ApiEndpoint.Ranges, aLocale), true, "ranges")
                .Then(data => 
                {
                    ParseRanges(data);
                    
                    TheJSONProxy.GetJSON(Config.GetEndPoint(ApiEndpoint.Categories, aLocale), true, "bikes")
                                .Then(catData => 
                                {
                                    ParseCategories(catData);

                                    // Loaded is set before the notifications go out, so handlers
                                    // of LocaleLoaded already see it as true.
                                    _Loaded = true;
                                    SendNotification("HideActivityIndicator", "DATA");
                                    SendNotification("LocaleLoaded");
                                })
                                .Catch(e => SendCatchError(e));
                })
                .Catch(e => SendCatchError(e));
        }

        /// <summary>
        /// Resolves the endpoint for the current market from LocalizationProxy and replaces the
        /// "{id}" placeholder with the bike id; the accessory endpoint is resolved the same way.
        /// For the id "X1", the third GetJSON argument becomes "bike-X1" and then "accessories-X1".
        /// The accessory request starts only after the model has parsed into a non-null result.
        /// </summary>
        public void LoadBikeData(string aBikeId)
        {
            LocalizationProxy theLocalizationProxy = (LocalizationProxy)Facade.RetrieveProxy(LocalizationProxy.NAME);
            String thePath = Config.GetEndPoint(ApiEndpoint.Bike, theLocalizationProxy.Market);
            thePath = thePath.Replace("{id}", aBikeId);

            // Taken before the first request, so the tracked ContentLoadTime covers both requests
            // and both parses. For example, 1.8 s for the bike plus 0.7 s for the accessories
            // gives about 2.5.
            DateTime theStartTime = DateTime.Now;

            TheJSONProxy.GetJSON(thePath, true, "bike-" + aBikeId)
                .Then(data =>
                {
                    // ParseModelData returns null when the data is null or when any step of the
                    // parse throws, including a bike with an empty variants array.
                    BikeModelVO theBikeModel = ParseModelData(data);
                    if(theBikeModel != null)
                    {
                        // thePath is reused for the second endpoint. Both lambdas capture the same
                        // local variable.
                        thePath = Config.GetEndPoint(ApiEndpoint.Accessories, theLocalizationProxy.Market);
                        thePath = thePath.Replace("{id}", aBikeId);
                        TheJSONProxy.GetJSON(thePath, true, "accessories-" + aBikeId)
                            .Then(accdata =>
                            {
                                theBikeModel = ParseModelAccessoryData(accdata, theBikeModel);
                                // A failed accessory parse returns null, and is reported like a
                                // failed model parse.
                                if (theBikeModel != null)
                                {
                                    Debug.LogWarning("Model data parsed!");
                                    // Listeners receive the same BikeModelVO that now also carries
                                    // its accessory categories. The per-model tables are filled by
                                    // this point.
                                    SendNotification("BikeModelDataLoaded", theBikeModel);
                                    
                                    TimeSpan theSpan = DateTime.Now - theStartTime;
                                    AnalyticsProxy.TrackEvent("AppStats", "ContentLoadTime", theSpan.TotalSeconds);
                                }
                                else
                                {
                                    SendCatchError(new Exception("Error in data"));
                                }
                                
                            })
                            .Catch(e => SendCatchError(e));
                    }
                    else
                    {
                        SendCatchError(new Exception("Error in data"));
                    }
                    
                })
                .Catch(e => SendCatchError(e));
        }

        /// <summary>
        /// Lists the models whose accessories were parsed, not the Models set. A model with
        /// variants but a null AccessoryCategories list is absent from this list.
        /// </summary>
        public List<string> GetModels()
        {
            return _AccessoryMap.Keys.ToList();
        }

        /// <summary>
        /// Builds, for one range, a copy of each category that holds only that range's bikes. Each
        /// copy is a new BikeCategoryVO with its own Bikes list, but the bike entries are the same
        /// objects as in BikeCategories. For example, range bikes [A, B] with Adventure [A] and
        /// Street [B, C] give Adventure [A] and Street [B]. Categories with no match are left out.
        /// </summary>
        public Dictionary<BikeCategory, BikeCategoryVO> GetBikeCategoriesByRange(string aRangeID)
        {
            Dictionary<BikeCategory, BikeCategoryVO> theCategories = new Dictionary<BikeCategory, BikeCategoryVO>();

            foreach(BikeRangeVO theRange in BikeRanges)
            {
                // The range id is matched exactly, while ParseRanges upper-cases stored ids. If
                // several ranges share an id, all of them contribute.
                if(theRange.Id == aRangeID)
                {
                    foreach(string theBikeId in theRange.Bikes)
                    {
                        foreach(KeyValuePair<BikeCategory, BikeCategoryVO> theCategory in BikeCategories)
                        {
                            foreach(BikeCategoryModelVO theModelData in theCategory.Value.Bikes)
                            {
                                if(theModelData.Id == theBikeId)
                                {
                                    // The copy is made on the first matching bike, so a category
                                    // appears at most once in the result, with the fields of the
                                    // category that holds the bike.
                                    if(!theCategories.ContainsKey(theCategory.Key))
                                    {
                                        BikeCategoryVO theCategoryData = new BikeCategoryVO();
                                        theCategoryData.Id = theCategory.Value.Id;
                                        theCategoryData.Name = theCategory.Value.Name;
                                        theCategoryData.AppName = theCategory.Value.AppName;
                                        theCategoryData.Description = theCategory.Value.Description;
                                        theCategoryData.AppCarouselImageUrl = theCategory.Value.AppCarouselImageUrl;
                                        theCategoryData.AppIconImageUrl = theCategory.Value.AppIconImageUrl;
                                        theCategoryData.Bikes = new List<BikeCategoryModelVO>();

                                        theCategories.Add(theCategory.Key, theCategoryData);
                                    }

                                    // Bikes are appended in the range's bike order. A bike listed
                                    // in two categories lands in both copies.
                                    theCategories[theCategory.Key].Bikes.Add(theModelData);
                                }
                            }
                        }
                    }
                }
            }

            return theCategories;
        }

        /// <summary>
        /// Collects the category bike entries whose id is in the given range, in the range's bike
        /// order. With aCategoryID null, every category is searched. Otherwise only the category
        /// whose upper-cased id equals aCategoryID is searched, so a lower-case argument matches
        /// nothing.
        /// </summary>
        public List<BikeCategoryModelVO> GetBikesByRangeAndCategory(string aRangeID, string aCategoryID = null)
        {
            List<BikeCategoryModelVO> theModels = new List<BikeCategoryModelVO>();

            foreach(BikeRangeVO theRange in BikeRanges)
            {
                if(theRange.Id == aRangeID)
                {
                    foreach(string theBikeId in theRange.Bikes)
                    {
                        foreach(KeyValuePair<BikeCategory, BikeCategoryVO> theCategory in BikeCategories)
                        {
                            if(aCategoryID == null || theCategory.Value.Id == aCategoryID)
                            {
                                foreach(BikeCategoryModelVO theModel in theCategory.Value.Bikes)
                                {
                                    // The Contains check keeps a bike entry from being added twice
                                    // when several searched categories hold the same entry object.
                                    if(theModel.Id == theBikeId && !theModels.Contains(theModel))
                                    {
                                        theModels.Add(theModel);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return theModels;
        }

        /// <summary>
        /// Despite the parameter name, the argument is compared with range ids. The method returns
        /// the first range in BikeRanges order with that id, or null.
        /// </summary>
        public BikeRangeVO GetRangeByID(string aCategoryID)
        {
            foreach(BikeRangeVO theRange in BikeRanges)
            {
                if(theRange.Id == aCategoryID)
                {
                    return theRange;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first range in list order whose bike list holds the id, or null. Bike ids
        /// are compared as stored, without case changes.
        /// </summary>
        public BikeRangeVO GetRangeByBikeID(string aBikeID)
        {
            return BikeRanges.FirstOrDefault(range => range.Bikes.Contains(aBikeID));
        }

        /// <summary>
        /// A linear search over the category values that returns the first whose upper-cased Id
        /// equals the argument, or null.
        /// </summary>
        public BikeCategoryVO GetCategoryByID(string aCategoryID)
        {
            foreach(KeyValuePair<BikeCategory, BikeCategoryVO> theCategory in BikeCategories)
            {
                if(theCategory.Value.Id == aCategoryID)
                {
                    return theCategory.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// An empty modelId resolves to the current bike's model only when a bike is set. It
        /// returns null for a model whose accessories were never parsed.
        /// </summary>
        public List<AccessoryCategoryItemVO> GetAccessoryCategoryIDs(string modelId = "")
        {
            if (modelId == "" && TheBikeProxy.Bike != null)
            {
                modelId = TheBikeProxy.Bike.Model;
            }
            if (_AccessoryCategoryMap.ContainsKey(modelId))
                return _AccessoryCategoryMap[modelId];

            return null;
        }

        /// <summary>
        /// An empty modelId reads TheBikeProxy.Bike.Model without a null check, so callers that
        /// leave the model out need a current bike. A missing model or a missing id logs a warning
        /// and returns null.
        /// </summary>
        public AccessoryVO GetAccessory(string aID, string modelId = "")
        {
            if (modelId == "")
            {
                modelId = TheBikeProxy.Bike.Model;
            }

            AccessoryVO theVO;
            if (!_AccessoryMap.ContainsKey(modelId) || !_AccessoryMap[modelId].TryGetValue(aID, out theVO))
            {
                Debug.LogWarning("Accessory not found: " + aID);
                theVO = null;
            }

            return theVO;
        }

        public Dictionary<string, AccessoryVO> GetAccessories(string modelId = "")
        {
            if(modelId == "" && TheBikeProxy.Bike != null)
            {
                modelId = TheBikeProxy.Bike.Model;
            }
            
            if(_AccessoryMap.ContainsKey(modelId))
                return _AccessoryMap[modelId];
            
            return null;
        }

        /// <summary>
        /// Indexes _PackMap directly, so BuildPacks must already have run for the model; otherwise
        /// the indexer throws KeyNotFoundException. An unknown pack id within a known model logs a
        /// warning and returns null.
        /// </summary>
        public PackVO GetPack(string aID, string modelId = "")
        {
            if (modelId == "")
            {
                modelId = TheBikeProxy.Bike.Model;
            }

            PackVO theVO;
            if (!_PackMap[modelId].TryGetValue(aID, out theVO))
            {
                Debug.LogWarning("Pack not found: " + aID);
                theVO = null;
            }
            
            return theVO;
        }

        /// <summary>
        /// Returns the live per-model dictionary, not a copy, and throws KeyNotFoundException for a
        /// model without packs built.
        /// </summary>
        public Dictionary<string, PackVO> GetPacks(string modelId = "")
        {
            if (modelId == "")
            {
                modelId = TheBikeProxy.Bike.Model;
            }
            
            return _PackMap[modelId];
        }

        /// <summary>
        /// A model with no variant table logs a warning and returns null. An unknown id within a
        /// known model returns null without a log, because TryGetValue leaves the out value at its
        /// default.
        /// </summary>
        public VariantVO GetVariant(String aID, string modelId = "")
        {
            if (modelId == "")
            {
                modelId = TheBikeProxy.Bike.Model;
            }
            
            if (!_VariantMap.ContainsKey(modelId))
            {
                Debug.LogWarning("Variant not found: " + aID);
                return null;
            }

            VariantVO theVO;
            _VariantMap[modelId].TryGetValue(aID, out theVO);
            
            return theVO;
        }

        /// <summary>
        /// Returns the live per-model dictionary. A model with no accepted variants logs an error
        /// and gives null.
        /// </summary>
        public Dictionary<string, VariantVO> GetVariants(string modelId = "")
        {
            if (modelId == "")
            {
                modelId = TheBikeProxy.Bike.Model;
            }
            
            if(!_VariantMap.ContainsKey(modelId))
            {
                Debug.LogError("No variants found for model : " + modelId);
                return null;
            }
            
            return _VariantMap[modelId];
        }

        /// <summary>
        /// IsVariantValid accepts every variant, so both branches yield the first value in the
        /// dictionary's enumeration order. The only difference is that First throws on an empty
        /// table while FirstOrDefault returns null. The result is null when the model has no
        /// variant table.
        /// </summary>
        public VariantVO GetDefaultVariant(string modelId = "")
        {
            if (modelId == "")
            {
                modelId = TheBikeProxy.Bike.Model;
            }
            
            if (_VariantMap.ContainsKey(modelId))
            {
                if (TheLocalizationProxy.Market != null)
                {
                    return _VariantMap[modelId].Values.FirstOrDefault(IsVariantValid);
                }
                else
                {
                    return _VariantMap[modelId].Values.First();
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the colour with the given id for the variant, and falls back to the variant's
        /// first colour. For example, asking for "RED" on a variant with [BLUE, BLACK] yields BLUE.
        /// The variant needs at least one colour, because the indexer throws for an unknown variant
        /// and First throws on an empty list.
        /// </summary>
        public ColorMapVO GetColor(string aColorID, string aVariantID)
        {
            ColorMapVO theVO = _ColorList[aVariantID].Find(
                delegate (ColorMapVO aColor)
                {
                    return aColor.ID == aColorID;
                });

            if(theVO == null)
            {
                theVO = _ColorList[aVariantID].First();
            }

            return theVO;
        }

        /// <summary>
        /// Accepts every variant. GetDefaultVariant uses it as its filter.
        /// </summary>
        public bool IsVariantValid(VariantVO aVariant)
        {
            return true;
        }

        /// <summary>
        /// True as soon as ParseAccessories has created the model's accessory entry, even an empty
        /// one. An empty model id means the current bike, as in GetAccessories.
        /// </summary>
        public bool IsModelConfigurable(string aModel = "")
        {
            return GetAccessories(aModel) != null;
        }

        /// <summary>
        /// IsColorValid accepts every colour, so this is true when the current variant has two or
        /// more colours. It needs a current bike with a variant.
        /// </summary>
        public bool IsVariantColorConfigurable()
        {
            return GetValidColorsByVariant(TheBikeProxy.Bike.Variant).Count > 1;
        }

        /// <summary>
        /// With every colour accepted, this yields the variant's first colour. It throws when the
        /// variant has no colour list or an empty one.
        /// </summary>
        public ColorMapVO GetDefaultColor(VariantVO aVariant)
        {
            return _ColorList[aVariant.ID].First(color => IsColorValid(color));
        }

        /// <summary>
        /// A null argument means the current bike's variant. The result is a new list, so callers
        /// can change it without touching _ColorList.
        /// </summary>
        public List<ColorMapVO> GetValidColorsByVariant(VariantVO aVariant = null)
        {
            if(aVariant == null)
            {
                aVariant = TheBikeProxy.Bike.Variant;
            }
            return _ColorList[aVariant.ID].Where(
                delegate (ColorMapVO aColor)
                {
                    return IsColorValid(aColor);
                }).ToList();
        }

        /// <summary>
        /// Accepts every colour. It is the filter used by GetDefaultColor and
        /// GetValidColorsByVariant.
        /// </summary>
        public bool IsColorValid(ColorMapVO aColor)
        {
            return true;
        }

        /// <summary>
        /// Gathers the colours of all accepted variants of a model in _ColorList key order.
        /// Variants whose colours were stored but that AddVariant rejected are skipped. For
        /// example, colour keys [V1, V2, V3] with accepted variants {V1, V3} yield the colours of
        /// V1 followed by those of V3.
        /// </summary>
        public List<ColorMapVO> GetColoursByModel(string modelId = "")
        {
            if (modelId == "")
            {
                modelId = TheBikeProxy.Bike.Model;
            }
            Dictionary<string, VariantVO> variants = GetVariants(modelId);
            List<string> validVariants = new List<string>(_ColorList.Keys).FindAll(variantId => variants.ContainsKey(variantId));
            List<ColorMapVO> colours = new List<ColorMapVO>();
            validVariants.ForEach(key =>
            {
                _ColorList[key].ForEach(color => colours.Add(color));
            });
            return colours;
        }

        /// <summary>
        /// An empty id means the current bike's variant. The live list from _ColorList is returned,
        /// and an unknown id throws KeyNotFoundException.
        /// </summary>
        public List<ColorMapVO> GetColoursByVariant(string variantId = "")
        {
            if(variantId == "")
            {
                variantId = TheBikeProxy.Bike.Variant.ID;
            }

            return _ColorList[variantId];
        }

        /// <summary>
        /// Logs the exception, hides the activity indicator with the "MC" tag, and asks for a
        /// network error panel. The panel's handler quits the application whatever answer it
        /// receives.
        /// </summary>
        protected void SendCatchError(Exception e)
        {
            Debug.LogError(e);

            SendNotification("HideActivityIndicator", "MC");

            SendNotification("RequestNotificationPanel", new NotificationRequestVO()
            {
                NotificationType = NotificationType.NetworkError,
                ResponseHandler = new NotificationResponseHandler(delegate (bool yesNo)
                {
                    Application.Quit();
                })
            });
        }

        /// <summary>
        /// Replaces every catalogue table with a new empty one rather than clearing it in place, so
        /// lists that callers fetched earlier keep their old contents. It also resets the model and
        /// variant lists of TheBikeProxy's configuration, clears its bike model, and sends
        /// ClearBikeInstance.
        /// </summary>
        private void ClearData()
        {
            BikeRanges = new List<BikeRangeVO>();
            BikeCategories = new Dictionary<BikeCategory, BikeCategoryVO>();
            BikeModels = new Dictionary<string, BikeModelVO>();
            _VariantMap = new Dictionary<string, Dictionary<string, VariantVO>>();
            _PackMap = new Dictionary<string, Dictionary<string, PackVO>>();
            _AccessoryMap = new Dictionary<string, Dictionary<string, AccessoryVO>>();
            _AccessoryCategoryMap = new Dictionary<string, List<AccessoryCategoryItemVO>>();
            _ColorList = new Dictionary<string, List<ColorMapVO>>();

            TheBikeProxy.BikeConfiguration.Models = new List<BikeConfiguration.Model>();
            TheBikeProxy.BikeConfiguration.Variants = new List<BikeConfiguration.Variant>();
            TheBikeProxy.ClearBikeModel();
            SendNotification("ClearBikeInstance");
        }

        /// <summary>
        /// Parses only when the payload has a "ranges" key. Without it, nothing is cleared and the
        /// old tables stay, so the category parse that follows adds to the existing BikeCategories
        /// and logs duplicates.
        /// </summary>
        private void ParseRanges(Hashtable aData)
        {
            if(aData != null && aData.ContainsKey("ranges"))
            {
                ClearData();
                ArrayList theRanges = (ArrayList)aData["ranges"];

                foreach(Hashtable theData in theRanges)
                {
                    BikeRangeVO theRange = new BikeRangeVO();
                    // Range ids are upper-cased here, but the bike ids inside a range are kept as
                    // given.
                    theRange.Id = theData.ContainsKey("id") ? ((string)theData["id"]).ToUpper() : "";
                    theRange.Name = GetRangeName(theData);
                    theRange.Description = theData.ContainsKey("description") ? (string)theData["description"] : "";
                    theRange.AppName = theData.ContainsKey("appName") ? (string)theData["appName"] : "";
                    theRange.AppCarouselImageUrl = theData.ContainsKey("appCarouselImageUrl") ? (string)theData["appCarouselImageUrl"] : "";

                    // Duplicate bike ids within one range are dropped, which keeps range-based
                    // lookups free of repeats. A range without "bikes" keeps whatever Bikes the
                    // new BikeRangeVO starts with.
                    if (theData.ContainsKey("bikes")) {
                        theRange.Bikes = new List<string>();
                        ArrayList theBikes = (ArrayList)theData["bikes"];
                        foreach (string theBikeId in theBikes)
                        {
                            if (!theRange.Bikes.Contains(theBikeId))
                            {
                                theRange.Bikes.Add(theBikeId);
                            }
                        }
                    }
                    BikeRanges.Add(theRange);
                }
            }
        }

        /// <summary>
        /// Builds the text key from the raw id, not the upper-cased one. For example, id "sport"
        /// with name "Sport Line" yields the key "APP_RANGE_sport" with "Sport Line" passed as the
        /// second argument. A missing name passes "N/A".
        /// </summary>
        private string GetRangeName(Hashtable aObj)
        {
            string rangeId = "";
            if (aObj.ContainsKey("id"))
            {
                rangeId = ((string)aObj["id"]);
            }
            
            string theName = "N/A";
            if (aObj.ContainsKey("name"))
            {
                theName = ((string)aObj["name"]);
            }

            return LanguageUtilities.GetText("APP_RANGE_" + rangeId, theName);
        }

        /// <summary>
        /// Fills BikeCategories from the "categories" array and does nothing when that key is
        /// missing. Each category keeps only the bikes that have at least one variant, and it is
        /// filed under an enum chosen from its upper-cased id.
        /// </summary>
        private void ParseCategories(Hashtable aData)
        {
            if(aData != null && aData.ContainsKey("categories"))
            {
                ArrayList theCategories = (ArrayList)aData["categories"];

                foreach(Hashtable theData in theCategories)
                {
                    BikeCategoryVO theCategory = new BikeCategoryVO();
                    theCategory.Id = theData.ContainsKey("id") ? ((string)theData["id"]).ToUpper() : "";
                    // Name prefers appName and falls back to name, while AppName below holds the
                    // raw appName or "".
                    theCategory.Name = getAppName(theData);
                    theCategory.Description = theData.ContainsKey("description") ? (string)theData["description"] : "";
                    theCategory.AppName = theData.ContainsKey("appName") ? (string)theData["appName"] : "";
                    theCategory.AppCarouselImageUrl = theData.ContainsKey("appCarouselImageUrl") ? (string)theData["appCarouselImageUrl"] : "";
                    theCategory.AppIconImageUrl = theData.ContainsKey("appIconImageUrl") ? (string)theData["appIconImageUrl"] : "";

                    if (theData.ContainsKey("bikes"))
                    {
                        ArrayList theBikeCategories = (ArrayList)theData["bikes"];
                        
                        foreach (Hashtable theBikeCategoriesData in theBikeCategories)
                        {
                            BikeCategoryModelVO theModel = new BikeCategoryModelVO();
                            theModel.Id = theBikeCategoriesData.ContainsKey("id") ? (string)theBikeCategoriesData["id"] : "";
                            theModel.Name = getAppName(theBikeCategoriesData);
                            
                            // A non-empty large carousel URL wins over the older key, which is
                            // read exactly as spelled here. If both are missing, the result is "".
                            string theLargeCarouselUrl = theBikeCategoriesData.ContainsKey("appLargeCarouselImageUrl") ? (string)theBikeCategoriesData["appLargeCarouselImageUrl"] : "";
                            string theOldCarouselUrl = theBikeCategoriesData.ContainsKey("appCarouseImageUrl") ? (string)theBikeCategoriesData["appCarouseImageUrl"] : "";
                            theModel.AppCarouselImageUrl = !string.IsNullOrEmpty(theLargeCarouselUrl) ? theLargeCarouselUrl : theOldCarouselUrl;
                            theModel.AppLogoImageUrl = theBikeCategoriesData.ContainsKey("appLogoImageUrl") ? (string)theBikeCategoriesData["appLogoImageUrl"] : "";
                            theModel.AppVideoUrl = theBikeCategoriesData.ContainsKey("appVideoUrl") ? (string)theBikeCategoriesData["appVideoUrl"] : "";
                            
                            string theLargeThumbUrl = theBikeCategoriesData.ContainsKey("appLargeThumbnailImageUrl") ? (string)theBikeCategoriesData["appLargeThumbnailImageUrl"] : "";
                            string thumbUrl = theBikeCategoriesData.ContainsKey("appThumbnailImageUrl") ? (string)theBikeCategoriesData["appThumbnailImageUrl"] : "";
                            // Same choice as for the carousel image: the large thumbnail wins when
                            // it is non-empty.
                            theModel.AppThumbnailImageUrl = !string.IsNullOrEmpty(theLargeThumbUrl) ? theLargeThumbUrl : thumbUrl;
                            
                            // This is a direct cast, so the JSON value must be a boolean. The
                            // accessory parser uses Convert.ToBoolean instead.
                            theModel.AppIsNew = theBikeCategoriesData.ContainsKey("appIsNew") ? (bool)theBikeCategoriesData["appIsNew"] : false;

                            if (theBikeCategoriesData.ContainsKey("variants"))
                            {
                                ArrayList theBikeVariants = (ArrayList)theBikeCategoriesData["variants"];

                                if (theBikeVariants != null)
                                {
                                    foreach (Hashtable theVariantData in theBikeVariants)
                                    {
                                        BikeCategoryVariantVO theVariant = new BikeCategoryVariantVO();
                                        theVariant.Id = theVariantData.ContainsKey("id") ? (string)theVariantData["id"] : "";
                                        theVariant.Name = getAppName(theVariantData);
                                        theVariant.Year = theVariantData.ContainsKey("year") ? (string)theVariantData["year"] : "";

                                        theModel.Variants.Add(theVariant);
                                    }
                                }
                            }

                            // Bikes listing no variants, or an empty variant array, are left out
                            // of the category altogether.
                            if (theModel.Variants != null && theModel.Variants.Count > 0)
                            {
                                theCategory.Bikes.Add(theModel);
                            }
                            
                        }
                    }

                    // Only the five listed ids map to their own enum; any other id keeps None. For
                    // example, "ENDURO" and "MOTOCROSS" both map to None, so the second one is
                    // rejected below.
                    BikeCategory theCategoryType = BikeCategory.None;
                    switch(theCategory.Id)
                    {
                        case "ADVENTURE":
                            theCategoryType = BikeCategory.Adventure;
                            break;

                        case "SCOOTER":
                            theCategoryType = BikeCategory.Scooters;
                            break;

                        case "STREET":
                            theCategoryType = BikeCategory.Street;
                            break;

                        case "SUPERSPORTS":
                            theCategoryType = BikeCategory.SuperSport;
                            break;

                        case "TOURING":
                            theCategoryType = BikeCategory.Touring;
                            break;
                    }

                    // The first category for an enum value wins. Later ones are logged and
                    // dropped, along with their bikes.
                    if(!BikeCategories.ContainsKey(theCategoryType))
                    {
                        BikeCategories.Add(theCategoryType, theCategory);
                    }
                    else
                    {
                        Debug.LogWarning("Category: " + theCategory.Id + " already added!");
                    }
                }
            }
        }

        /// <summary>
        /// Returns appName when it is present and non-empty, otherwise name, otherwise "". Entries
        /// with an empty appName therefore fall back to name.
        /// </summary>
        private string getAppName(Hashtable aObj)
        {
            string theName = "";
            if(aObj.ContainsKey("appName"))
            {
                theName = ((string)aObj["appName"]);
            }

            if(string.IsNullOrEmpty(theName) && aObj.ContainsKey("name"))
            {
                theName = ((string)aObj["name"]);
            }

            return theName;
        }

        /// <summary>
        /// Turns bike JSON into a BikeModelVO and registers its colours, accepted variants and USP
        /// features in the proxy tables. Any exception inside the try, including a bad cast or an
        /// empty variant array, is logged and turned into null, which LoadBikeData reports as an
        /// error. Tables changed before the exception keep their changes.
        /// </summary>
        private BikeModelVO ParseModelData(Hashtable aData)
        {
            if (aData != null)
            {
                try
                {
                    Debug.Log("Parse Model Data: " + aData);

                    BikeModelVO theModel = new BikeModelVO();
                    theModel.Id = aData.ContainsKey("id") ? (string)aData["id"] : "";
                    theModel.Name = getAppName(aData);

                    // Parse variants
                    if (aData.ContainsKey("variants"))
                    {
                        ArrayList theBikeVariants = (ArrayList)aData["variants"];

                        if (theBikeVariants != null)
                        {
                            // A present but empty variant array is treated as broken data. A
                            // missing "variants" key just leaves the model without variants.
                            if(theBikeVariants.Count == 0)
                            {
                                throw new Exception("No Variants in data available..");
                            }

                            List<string> theVariantIds = new List<string>();
                            foreach (Hashtable theVariantData in theBikeVariants)
                            {
                                BikeVariantVO theVariant = new BikeVariantVO();
                                theVariant.Id = theVariantData.ContainsKey("id") ? (string)theVariantData["id"] : "";
                                theVariant.Name = getAppName(theVariantData);
                                theVariant.Year = theVariantData.ContainsKey("year") ? (string)theVariantData["year"] : "";
                                theVariant.Description = theVariantData.ContainsKey("description") ? (string)theVariantData["description"] : "";
                                // Convert.ToSingle accepts the integer or floating values a JSON
                                // parser may produce. A missing price is 0.
                                theVariant.Price = theVariantData.ContainsKey("price") ? Convert.ToSingle(theVariantData["price"]) : 0;

                                if (theVariantData.ContainsKey("colours"))
                                {
                                    ArrayList theBikeVariantColours = (ArrayList)theVariantData["colours"];

                                    foreach (Hashtable theVariantColourData in theBikeVariantColours)
                                    {
                                        BikeVariantColourVO theVariantColour = new BikeVariantColourVO();
                                        theVariantColour.Id = theVariantColourData.ContainsKey("id") ? (string)theVariantColourData["id"] : "";
                                        theVariantColour.AppColourCode = theVariantColour.Id;
                                        theVariantColour.Name = getAppName(theVariantColourData);
                                        theVariantColour.Swatch = theVariantColourData.ContainsKey("swatch") ? (string)theVariantColourData["swatch"] : "";
                                        theVariantColour.Price = theVariantColourData.ContainsKey("price") ? Convert.ToSingle(theVariantColourData["price"]) : 0;
                                        // A colour without its own price takes the variant price.
                                        // For example, a variant at 12000 with colours priced 0
                                        // and 12500 gives 12000 and 12500.
                                        if(theVariantColour.Price == 0)
                                        {
                                            theVariantColour.Price = theVariant.Price;
                                        }
                                        // Colours are added for every variant, including those
                                        // later dropped as invalid or unmapped. They are never
                                        // removed; reloading the same bike keeps the first ones.
                                        AddColour(theVariantColour, theVariant.Id);
                                    }
                                }

                                theModel.Variants.Add(theVariant);
                                theVariantIds.Add(theVariant.Id);
                            }

                            // theModel.Variants keeps every parsed variant, while only those that
                            // GetValidVariants returns go on to AddVariant, which may still reject
                            // them for lacking an asset map.
                            List<string> theValidVariants = TheAssetMappingProxy.GetValidVariants(theVariantIds);

                            foreach (BikeVariantVO theVariant in theModel.Variants)
                            {
                                if (theValidVariants.Contains(theVariant.Id))
                                {
                                    AddVariant(theVariant, theModel.Id);
                                }
                            }
                        }
                    }

                    //Parse USPs
                    if (aData.ContainsKey("appUsps"))
                    {
                        ArrayList theUsps = (ArrayList)aData["appUsps"];

                        if (theUsps != null)
                        {
                            foreach (Hashtable theUspData in theUsps)
                            {
                                BikeUspVO theUsp = new BikeUspVO();
                                theUsp.Id = theUspData.ContainsKey("id") ? (string)theUspData["id"] : "";
                                theUsp.Title = theUspData.ContainsKey("title") ? (string)theUspData["title"] : "";
                                theUsp.Description = theUspData.ContainsKey("description") ? (string)theUspData["description"] : "";
                                theUsp.TextPosition = theUspData.ContainsKey("textPosition") ? (string)theUspData["textPosition"] : "";
                                theUsp.Camera = theUspData.ContainsKey("camera") ? (string)theUspData["camera"] : "";
                                theUsp.Index = theUspData.ContainsKey("index") ? Convert.ToInt16(theUspData["index"]) : 0;

                                if (theUspData.ContainsKey("variants"))
                                {
                                    ArrayList theUspVariants = (ArrayList)theUspData["variants"];

                                    if (theUspVariants != null)
                                    {
                                        foreach (String theVariant in theUspVariants)
                                        {
                                            theUsp.Variants.Add(theVariant);
                                        }
                                    }
                                }

                                theModel.Usps.Add(theUsp);
                            }
                        }
                        // This runs after AddVariant because ParseUsps looks variants up with
                        // GetVariant; USPs naming unregistered variants get no feature. It runs
                        // whenever the "appUsps" key exists, even when the array is null.
                        ParseUsps(theModel);
                    }

                    // Add to list
                    if (!BikeModels.ContainsKey(theModel.Id))
                    {
                        Debug.LogWarning("Adding BikeModel to BikeModels Dictionary: " + theModel.Id);
                        BikeModels.Add(theModel.Id, theModel);
                    }

                    return theModel;
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Error ParseModelData: " + e.Message);
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds an id unless it is empty, equals the parent's own id, or is already listed. For
        /// example, with parent "P1", the input [P2, P1, "", P2] leaves [P2].
        /// </summary>
        private void AddValueToList(List<string> aList, string aId, string aParentId)
        {
            if(!string.IsNullOrEmpty(aId) && aId != aParentId && !aList.Contains(aId))
            {
                aList.Add(aId);
            }
        }

        /// <summary>
        /// Appends one AccessoryCategoryVO per JSON category to the model, then runs
        /// ParseAccessories to fill the per-model tables. An exception gives null. Null data
        /// returns the model unchanged and skips ParseAccessories, so no accessory table is made,
        /// while a null model returns null.
        /// </summary>
        private BikeModelVO ParseModelAccessoryData(Hashtable aData, BikeModelVO aBikeModel)
        {
            if (aData != null && aBikeModel != null)
            {
                try
                {
                    Debug.Log("Parse Model Accessory Data: " + aBikeModel.Id + " - " + aData);

                    // Parse accessories
                    if (aData.ContainsKey("categories"))
                    {
                        ArrayList theAccessoryCategories = (ArrayList)aData["categories"];

                        foreach (Hashtable theBikeCategoryData in theAccessoryCategories)
                        {
                            AccessoryCategoryVO theCategory = new AccessoryCategoryVO();
                            // Convert.ToBoolean accepts booleans and also strings such as "true".
                            // A missing key means false.
                            theCategory.IsFeatured = theBikeCategoryData.ContainsKey("isFeatured") ? Convert.ToBoolean(theBikeCategoryData["isFeatured"]) : false;
                            theCategory.IconType = theBikeCategoryData.ContainsKey("iconType") ? (string)theBikeCategoryData["iconType"] : "";
                            theCategory.IconName = theBikeCategoryData.ContainsKey("iconName") ? (string)theBikeCategoryData["iconName"] : "";
                            theCategory.FeaturedName = theBikeCategoryData.ContainsKey("featuredName") ? (string)theBikeCategoryData["featuredName"] : "";
                            theCategory.FullName = theBikeCategoryData.ContainsKey("fullName") ? (string)theBikeCategoryData["fullName"] : "";

                            if (theBikeCategoryData.ContainsKey("accessories"))
                            {
                                ArrayList theAccessories = (ArrayList)theBikeCategoryData["accessories"];

                                foreach (Hashtable theAccessoryData in theAccessories)
                                {
                                    AccessoryDataVO theAccessory = new AccessoryDataVO();
                                    theAccessory.IsFeatured = theAccessoryData.ContainsKey("isFeatured") ? Convert.ToBoolean(theAccessoryData["isFeatured"]) : false;
                                    theAccessory.HideFromAccessoryList = theAccessoryData.ContainsKey("hideFromAccessoryList") ? Convert.ToBoolean(theAccessoryData["hideFromAccessoryList"]) : false;
                                    theAccessory.PartNumber = theAccessoryData.ContainsKey("partNumber") ? (string)theAccessoryData["partNumber"] : "";
                                    theAccessory.AssetId = theAccessoryData.ContainsKey("assetId") ? (string)theAccessoryData["assetId"] : "";

                                    theAccessory.Name = theAccessoryData.ContainsKey("name") ? (string)theAccessoryData["name"] : "";
                                    theAccessory.GlobalName = theAccessoryData.ContainsKey("globalName") ? (string)theAccessoryData["globalName"] : "";

                                    theAccessory.Description = theAccessoryData.ContainsKey("description") ? (string)theAccessoryData["description"] : "";
                                    theAccessory.ThumbnailUrl = theAccessoryData.ContainsKey("thumbnailUrl") ? (string)theAccessoryData["thumbnailUrl"] : "";
                                    theAccessory.Price = theAccessoryData.ContainsKey("price") ? Convert.ToSingle(theAccessoryData["price"]) : 0;
                                    theAccessory.InstallationPrice = theAccessoryData.ContainsKey("installationPrice") ? Convert.ToSingle(theAccessoryData["installationPrice"]) : 0;

                                    // Parts to hide keep duplicates and skip only empty values.
                                    // Unlike the lists below, they are not checked against the
                                    // accessory's own part number.
                                    if (theAccessoryData.ContainsKey("appDefaultPartsToHide"))
                                    {
                                        ArrayList theOthers = (ArrayList)theAccessoryData["appDefaultPartsToHide"];

                                        if (theOthers != null)
                                        {
                                            foreach (String theValue in theOthers)
                                            {
                                                if(!string.IsNullOrEmpty(theValue))
                                                {
                                                    theAccessory.AppDefaultPartsToHide.Add(theValue);
                                                }
                                            }
                                        }
                                    }

                                    // The relation lists are filtered by AddValueToList against
                                    // PartNumber, not AssetId, even though ParseAccessories may
                                    // key the accessory by AssetId.
                                    if(theAccessoryData.ContainsKey("incompatibleAccessories"))
                                    {
                                        ArrayList theOthers = (ArrayList)theAccessoryData["incompatibleAccessories"];

                                        if (theOthers != null)
                                        {
                                            foreach (String theValue in theOthers)
                                            {
                                                AddValueToList(theAccessory.IncompatibleAccessories, theValue, theAccessory.PartNumber);
                                            }
                                        }
                                    }

                                    if(theAccessoryData.ContainsKey("requiredAccessories"))
                                    {
                                        ArrayList theOthers = (ArrayList)theAccessoryData["requiredAccessories"];

                                        if (theOthers != null)
                                        {
                                            foreach (String theValue in theOthers)
                                            {
                                                AddValueToList(theAccessory.RequiredAccessories, theValue, theAccessory.PartNumber);
                                            }
                                        }
                                    }

                                    if(theAccessoryData.ContainsKey("bundledAccessories"))
                                    {
                                        ArrayList theOthers = (ArrayList)theAccessoryData["bundledAccessories"];

                                        if (theOthers != null)
                                        {
                                            foreach (String theValue in theOthers)
                                            {
                                                AddValueToList(theAccessory.BundledAccessories, theValue, theAccessory.PartNumber);
                                            }
                                        }
                                    }

                                    if(theAccessoryData.ContainsKey("incompatibleVariants"))
                                    {
                                        ArrayList theOthers = (ArrayList)theAccessoryData["incompatibleVariants"];

                                        if (theOthers != null)
                                        {
                                            foreach (String theValue in theOthers)
                                            {
                                                AddValueToList(theAccessory.IncompatibleVariants, theValue, theAccessory.PartNumber);
                                            }
                                        }
                                    }

                                    if (theAccessoryData.ContainsKey("compatibleColours"))
                                    {
                                        ArrayList theOthers = (ArrayList)theAccessoryData["compatibleColours"];

                                        if (theOthers != null)
                                        {
                                            foreach (String theValue in theOthers)
                                            {
                                                AddValueToList(theAccessory.CompatibleColours, theValue, theAccessory.PartNumber);
                                            }
                                        }
                                    }

                                    theCategory.Accessories.Add(theAccessory);
                                }
                            }

                            aBikeModel.AccessoryCategories.Add(theCategory);
                        }
                    }

                    // Called even when the payload has no "categories" key. The model then gets
                    // empty tables, which still makes IsModelConfigurable true.
                    ParseAccessories(aBikeModel);

                    return aBikeModel;
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Error ParseModelAccessoryData: " + e.Message);
                    return null;
                }
            }

            return aBikeModel;
        }

        private void AddModel(string model)
        {
            Models.Add(model);
        }

        /// <summary>
        /// Registers an accepted variant as a VariantVO under its model. Title, Variant and Name
        /// all take the variant's name. The model joins Models before the duplicate check, so a
        /// rejected duplicate still registers its model.
        /// </summary>
        private void AddVariant(BikeVariantVO aVariant, string aModel)
        {
            // Variants without an asset map are skipped and never reach _VariantMap, although
            // their colours are already stored.
            if (!TheAssetMappingProxy.HasAssetMapOfVariant(aVariant.Id, null))
            {
                Debug.LogWarning("Variant: " + aVariant.Id + " - has no asset mapping or is not in lineup");
                return;
            }

            VariantVO theVO = new VariantVO();
            string modelId = aModel;
            AddModel(modelId);
            theVO.Title = aVariant.Name;
            theVO.Model = modelId;
            theVO.ID = aVariant.Id;
            theVO.Variant = aVariant.Name;
            theVO.Name = aVariant.Name;
            theVO.Price = aVariant.Price;

            if (!_VariantMap.ContainsKey(modelId))
            {
                _VariantMap[modelId] = new Dictionary<string, VariantVO>();
            }

            // Dictionary.Add throws ArgumentException on a repeated variant id within one model.
            // It is logged, and the first VariantVO is kept.
            try
            {
                _VariantMap[modelId].Add(theVO.ID, theVO);
            }
            catch(ArgumentException e)
            {
                Debug.LogError(e);
            }
        }

        //==============================================================================
        private void ParseUsps(BikeModelVO aModel)
        {
            // For each USP, it builds one camera per listed variant and adds a FeatureVO to that
            // variant. USPs already present by id on a variant are skipped, so repeated parses do
            // not duplicate features.
            Debug.Log("Parse USPs");

            // Makes sure an object named FeatureCameras exists in the scene. Nothing else in this
            // method uses it.
            if (GameObject.Find("FeatureCameras") == null)
            {
                GameObject theCameraObject = new GameObject("FeatureCameras");
            }

            foreach (BikeUspVO theUsp in aModel.Usps)
            {
                // The loaded prefab camera is copied for each variant below.
                Camera theTransitionCamera = Resources.Load<Camera>("Prefabs/Cameras/" + theUsp.Camera);
                // Camera prefabs are looked up by the USP's camera name under Resources. If none
                // is found, a copy of the main camera is used instead.
                if (theTransitionCamera == null)
                {
                    Debug.LogWarning("No Camera found for: " + theUsp.Camera);
                    theTransitionCamera = UnityEngine.Object.Instantiate(Camera.main);
                }
                // Deactivated before cloning, so every clone below also starts inactive.
                theTransitionCamera.gameObject.SetActive(false);

                // The pose and field of view are captured once per USP, because the loop below
                // overwrites theTransitionCamera with each clone and resets each clone to these
                // values when no custom data exists.
                Vector3 theTransformPosition = new Vector3(theTransitionCamera.transform.position.x, theTransitionCamera.transform.position.y, theTransitionCamera.transform.position.z);
                Quaternion theTransformRotation = theTransitionCamera.transform.rotation;
                float theFov = theTransitionCamera.fieldOfView;

                GameObject theUsedTransitionUI = Resources.Load<GameObject>("Prefabs/TitleOverlay/Templates/FeatureDescriptionTemplate");
                if (theUsedTransitionUI == null)
                {
                    Debug.LogWarning("No UI component found for textposition: " + theUsp.TextPosition);
                }

                foreach (string theVariant in theUsp.Variants)
                {
                    // The variant is looked up in this model's table. Variants that AddVariant
                    // rejected return null and get no feature.
                    VariantVO theVariantVO = GetVariant(theVariant, aModel.Id);
                    // A reload of the same model keeps the features it already has.
                    if (theVariantVO != null && (theVariantVO.Features == null || !theVariantVO.Features.Exists(feature => feature.Id == theUsp.Id)))
                    {
                        // A camera of its own for each variant, so each keeps its own pose.
                        theTransitionCamera = UnityEngine.Object.Instantiate(theTransitionCamera);
                        if(theVariantVO.Features == null)
                        {
                            theVariantVO.Features = new List<FeatureVO>();
                        }

                        // Custom data for a camera and variant pair overrides the prefab pose. A
                        // NaN field of view keeps the prefab's value, for example custom Fov NaN
                        // with a prefab at 40 gives 40.
                        USPCameraVO theCustomCamera = TheUSPCameraProxy.GetCamera(theUsp.Camera, theVariant);
                        if (theCustomCamera != null)
                        {
                            Debug.LogWarning("Found custom camera data: " + theCustomCamera.CameraID + " - variant: " + theVariant + " pos: " + theCustomCamera.Position + " - rot: " + theCustomCamera.Rotation);
                            theTransitionCamera.transform.position = theCustomCamera.Position;
                            theTransitionCamera.transform.rotation = Quaternion.Euler(theCustomCamera.Rotation.x, theCustomCamera.Rotation.y, theCustomCamera.Rotation.z);
                            theTransitionCamera.fieldOfView = float.IsNaN(theCustomCamera.Fov) ? theFov : theCustomCamera.Fov;
                        }
                        else
                        {
                            theTransitionCamera.transform.position = theTransformPosition;
                            theTransitionCamera.transform.rotation = theTransformRotation;
                            theTransitionCamera.fieldOfView = theFov;
                        }

                        // The template may be null when the prefab is missing, and the FeatureVO
                        // still receives it as is.
                        theVariantVO.Features.Add(new FeatureVO(theUsp.Id, theUsp.Title, theUsp.Description, theUsedTransitionUI, theTransitionCamera));
                    }
                }
            }
        }

        /// <summary>
        /// Fills the accessory and category tables for a model from its parsed accessory
        /// categories, then links required children, links kit contents, and builds packs. The
        /// order matters: types must be set before LinkKitItems retypes kit children, and
        /// BuildPacks reads the final types. A null model or a null category list leaves the tables
        /// untouched.
        /// </summary>
        private void ParseAccessories(BikeModelVO aModel)
        {
            if (aModel == null || (aModel != null && aModel.AccessoryCategories == null))
            {
                Debug.LogWarning("No Accessories!");
                return;
            }

            string modelId = aModel.Id;
            Debug.Log("ParseAccessories for model: " + modelId);

            // Entries survive reloads, so a later load of the same model adds to the existing
            // accessories. The category list, by contrast, is cleared just below.
            if (!_AccessoryMap.ContainsKey(modelId))
            {
                _AccessoryMap.Add(modelId, new Dictionary<string, AccessoryVO>());
            }
            if (!_AccessoryCategoryMap.ContainsKey(modelId))
            {
                _AccessoryCategoryMap.Add(modelId, new List<AccessoryCategoryItemVO>());
            }
            // A reload of the same model lists its categories afresh.
            _AccessoryCategoryMap[modelId].Clear();

            foreach (AccessoryCategoryVO theCategory in aModel.AccessoryCategories)
            {
                // The configuration group comes from the category's IconType and decides below
                // whether accessories in this category are packs.
                ConfigurationGroup theConfigGroup = EnumUtilities.GroupToConfiguration(theCategory.IconType);

                if (theCategory.Accessories != null)
                {
                    string theType = theCategory.IconType;
                    string theTypeName = theCategory.IconName;

                    // One item is added per category with an accessory list, so two categories
                    // with the same type give two items.
                    _AccessoryCategoryMap[modelId].Add(new AccessoryCategoryItemVO(theType, theTypeName));

                    foreach (AccessoryDataVO theAccessoryData in theCategory.Accessories)
                    {
                        // AssetId is the preferred key and PartNumber the fallback. Accessories
                        // with neither are dropped.
                        string theID = !string.IsNullOrEmpty(theAccessoryData.AssetId) ? theAccessoryData.AssetId : theAccessoryData.PartNumber;
                        if (!string.IsNullOrEmpty(theID))
                        {
                            AccessoryVO theAccessory;
                            // An id already in the table, from an earlier category or an earlier
                            // load, keeps its first AccessoryVO unchanged.
                            if (_AccessoryMap[modelId].ContainsKey(theID))
                            {
                                theAccessory = _AccessoryMap[modelId][theID];
                            }
                            else
                            {
                                theAccessory = new AccessoryVO();
                                theAccessory.Model = modelId;
                                theAccessory.ID = theID;
                                // Name and Description both take the JSON name, while the JSON
                                // description goes to Remark.
                                theAccessory.Name = theAccessory.Description = theAccessoryData.Name;
                                theAccessory.Remark = theAccessoryData.Description;
                                theAccessory.Price = theAccessoryData.Price;

                                theAccessory.HideFromAccessoryList = theAccessoryData.HideFromAccessoryList;

                                theAccessory.ConfigurationGroup = theConfigGroup;
                                theAccessory.CatergoryID = theType;
                                theAccessory.CategoryName = theTypeName;


                                // The data lists are renamed here: incompatible variants become
                                // VariantRestriction, compatible colours become ColorIDs, and
                                // incompatible accessories become Alternates.
                                if(theAccessoryData.IncompatibleVariants != null)
                                {
                                    theAccessory.VariantRestriction = new List<string>();
                                    foreach(string theVariant in theAccessoryData.IncompatibleVariants)
                                    {
                                        theAccessory.VariantRestriction.Add(theVariant);
                                    }
                                }

                                if(theAccessoryData.CompatibleColours != null)
                                {
                                    theAccessory.ColorIDs = new List<string>();
                                    foreach(string theColour in theAccessoryData.CompatibleColours)
                                    {
                                        theAccessory.ColorIDs.Add(theColour);
                                    }
                                }
                                
                                if(theAccessoryData.RequiredAccessories != null)
                                {
                                    theAccessory.RequiredAccessories = new List<string>();
                                    foreach(string theReq in theAccessoryData.RequiredAccessories)
                                    {
                                        theAccessory.RequiredAccessories.Add(theReq);
                                    }
                                }

                                if(theAccessoryData.IncompatibleAccessories != null)
                                {
                                    theAccessory.Alternates = new List<string>();
                                    foreach(string theAlt in theAccessoryData.IncompatibleAccessories)
                                    {
                                        theAccessory.Alternates.Add(theAlt);
                                    }
                                }

                                if(theAccessoryData.BundledAccessories != null)
                                {
                                    theAccessory.BundledAccessories = new List<string>();
                                    foreach(string theBun in theAccessoryData.BundledAccessories)
                                    {
                                        theAccessory.BundledAccessories.Add(theBun);
                                    }
                                }

								var theItemType = BikeItemType.DEFAULT;

								// A Pack configuration group makes a PACK, whatever its bundle.
								// Otherwise a non-empty bundle makes a KIT, and anything else
								// stays DEFAULT. For example, an accessory with bundle [B1, B2] in
								// a non-pack category is a KIT, and the same accessory in a pack
								// category is a PACK.
								if (theAccessory.ConfigurationGroup == ConfigurationGroup.Pack || (theAccessoryData.BundledAccessories != null && theAccessoryData.BundledAccessories.Count > 0))
								{
									theItemType = theAccessory.ConfigurationGroup == ConfigurationGroup.Pack ? BikeItemType.PACK : BikeItemType.KIT;
								}

                                theAccessory.Type = theItemType;

                                if (!_AccessoryMap[modelId].ContainsKey(theID))
                                {
                                    _AccessoryMap[modelId].Add(theID, theAccessory);
                                }
                                else
                                {
                                    Debug.LogWarning("Accessory: " + theAccessory.ID + " Already added!");
                                }
                            }
                        }
                    }
                }
            }

            // All three steps run over the whole model table, including accessories kept from
            // earlier loads.
            LinkAccessoryDependencies(modelId, _AccessoryMap[modelId]);
            LinkKitItems(modelId, _AccessoryMap[modelId]);
            BuildPacks(modelId, _AccessoryMap[modelId]);
        }

        /// <summary>
        /// Adds each required accessory that exists in the same model table as a child. Missing ids
        /// are logged and skipped.
        /// </summary>
        private void LinkAccessoryDependencies(string modelId, Dictionary<string, AccessoryVO> aMap)
        {
            foreach (KeyValuePair<string, AccessoryVO> theEntry in aMap)
            {
                string theId = theEntry.Key;
                AccessoryVO theAccessory = theEntry.Value;

                if (theAccessory.RequiredAccessories != null)
                {
                    foreach (string theReq in theAccessory.RequiredAccessories)
                    {
                        if (_AccessoryMap[modelId].ContainsKey(theReq))
                        {
                            AccessoryVO theChild = _AccessoryMap[modelId][theReq];
                            theAccessory.AddChild(theChild);
                        }
                        else
                        {
                            Debug.LogWarning("No Accessory found for dependency : " + theReq);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each KIT, adds every bundled accessory found in the table as a child and retypes
        /// that child KITITEM. Empty ids and self-references are skipped.
        /// </summary>
        private void LinkKitItems(string modelId, Dictionary<string, AccessoryVO> aMap)
        {
            foreach (KeyValuePair<string, AccessoryVO> theEntry in aMap)
            {
                string theId = theEntry.Key;
                AccessoryVO theAccessory = theEntry.Value;

                if (theAccessory.Type == BikeItemType.KIT && theAccessory.BundledAccessories != null)
                {
                    var kit = _AccessoryMap[modelId][theId];
                    foreach (string theChildId in theAccessory.BundledAccessories)
                    {
                        if (!string.IsNullOrEmpty(theChildId) && theChildId != kit.ID)
                        {
                            if (_AccessoryMap[modelId].ContainsKey(theChildId))
							{
								kit.AddChild(_AccessoryMap[modelId][theChildId]);
								// A bundled PACK or KIT is retyped too. A retyped PACK gets no
								// PackVO in BuildPacks, and a KIT retyped before the loop reaches
								// it has its own bundle left unlinked.
								_AccessoryMap[modelId][theChildId].Type = BikeItemType.KITITEM;
							}
							else
							{
								Debug.Log("No Linking Accessory found : " + theChildId);
							}
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the model's pack table even when no pack exists, which is what lets GetPacks
        /// index it afterwards.
        /// </summary>
        private void BuildPacks(string modelId, Dictionary<string, AccessoryVO> aMap)
        {
            if (!_PackMap.ContainsKey(modelId))
            {
                _PackMap[modelId] = new Dictionary<string, PackVO>();
            }

            // Create Packs              
            foreach (KeyValuePair<string, AccessoryVO> theEntry in aMap)
            {
                AccessoryVO theAccessory = theEntry.Value;
                if (theAccessory.Type == BikeItemType.PACK)
                {
                    PackVO thePack = new PackVO();
                    thePack.Model = theAccessory.Model;
                    thePack.ID = theAccessory.ID;
                    thePack.Description = theAccessory.Description;
                    thePack.Name = theAccessory.Name;
                    thePack.Remark = theAccessory.Remark;
                    thePack.Price = theAccessory.Price;

                    // The PackVO shares the accessory's list objects for colours, variant
                    // restrictions and bundle contents instead of copying them.
                    thePack.ColorIDs = theAccessory.ColorIDs;

                    thePack.ConfigurationGroup = theAccessory.ConfigurationGroup;
                    thePack.CatergoryID = theAccessory.CatergoryID;
                    thePack.CategoryName = theAccessory.CategoryName;
                    thePack.HideFromAccessoryList = theAccessory.HideFromAccessoryList;

                    thePack.VariantDefaults = theAccessory.VariantDefaults;
                    thePack.VariantRestriction = theAccessory.VariantRestriction;

                    thePack.BundledAccessories = theAccessory.BundledAccessories;
                    // A repeated pack id keeps the first PackVO in the table. The rest of this
                    // pass still runs on the new object.
                    if (!_PackMap[modelId].ContainsKey(thePack.ID))
                    {
                        _PackMap[modelId].Add(thePack.ID, thePack);
                    }
                    else
                    {
                        Debug.LogWarning("Pack: " + thePack.ID + " Already added!");
                    }

                    // Pack contents are resolved through the bundle ids. Missing ids and repeats
                    // are skipped, and PACK children are logged and left out, so packs never nest.
                    if (theAccessory.BundledAccessories != null)
                    {
                        thePack.Accessories = new List<BikeItemVO>();
                        foreach (string theId in theAccessory.BundledAccessories)
                        {
                            AccessoryVO theChild = null;
                            _AccessoryMap[modelId].TryGetValue(theId, out theChild);

                            if (theChild != null && !thePack.Accessories.Contains(theChild))
                            {
                                if(theChild.Type != BikeItemType.PACK)
                                {
                                    thePack.Accessories.Add(theChild);
                                }
                                else
                                {
                                    Debug.LogWarning("## Cannot at Pack as accessory to pack: " + thePack.ID + " - " + theChild.Name + " - " + theChild.ConfigurationGroup + " - " + theChild.Type);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// AssetID is the colour id itself, taken from AppColourCode, which ParseModelData sets equal
        /// to Id.
        /// </summary>
        private void AddColour(BikeVariantColourVO aColourVO, string aVariantId)
        {
            string variantId = aVariantId;
            ColorMapVO colorVO = new ColorMapVO();
            colorVO.VariantID = variantId;
            colorVO.ID = aColourVO.Id;
            colorVO.AssetID = aColourVO.AppColourCode;
            colorVO.Name = aColourVO.Name;
            colorVO.SwatchUrl = aColourVO.Swatch;
            colorVO.Price = aColourVO.Price;

            // Colours are grouped per variant id, and the list is created on the first colour of a
            // variant.
            if (!_ColorList.ContainsKey(variantId))
            {
                _ColorList.Add(variantId, new List<ColorMapVO>());
            }

            // A colour id already present for the variant is ignored, so the first parsed values
            // stay even when a later load brings a different name or price.
            if (!_ColorList[variantId].Exists(color => color.ID == colorVO.ID))
            {
                _ColorList[variantId].Add(colorVO);
            }
        }
    }
}
