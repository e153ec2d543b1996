/*
 * Loads localized copy per language and the list of regions from JSON endpoints, and keeps the
 * chosen market in PlayerPrefs. It pushes looked-up text into registered TextVO children. Market
 * checks the stored locale, or the system locale, against the loaded regions and falls back to
 * "en", so it yields "en" until regions have loaded. The constructor registers this instance with
 * LanguageUtilities. A failed copy or regions request raises a network error panel whose response
 * quits the application.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Lorneren.Bikes;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.VO.API;
using Lorneren.Core.Configuration;
using Lorneren.Core.Model.Enums;
using Lorneren.Core.Model.VO;
using Alsanex.UnityLib.Utilities.Logging;
using UnityEngine;

namespace Lorneren.Bikes.Model.Proxies
{

	public class LocalizationProxy : BaseProxy
	{

		public new const string NAME					= "LocalizationProxy";

		public const string DEFAULT_NULL_VALUE			= "N/A";
		public const string DEFAULT_LOCALE				= "en";

		public const string PLAYER_PREFS_LOCALE_KEY		= "Locale";

		public bool HasMarketStored()
		{
			if (String.IsNullOrEmpty(PlayerPrefs.GetString(PLAYER_PREFS_LOCALE_KEY)))
			{
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Example: if "de" is stored but no region has locale "de", the getter returns "en".
		/// </summary>
		public string Market
		{            
			get
			{
				string storedMarket = PlayerPrefs.GetString(PLAYER_PREFS_LOCALE_KEY);

				if ( !string.IsNullOrEmpty( storedMarket ) )
				{
					return GetValidMarket( storedMarket );
				}

				return GetValidMarket();
			}

			set
			{

				// The comparison uses the resolved market, not the raw stored string. Nothing is
				// written when the resolved value already equals the new one and some value is
				// stored.
				if (Market != value || !HasMarketStored())
				{
					// An empty value is logged but still stored.
					if (string.IsNullOrEmpty(value))
					{
						Debug.LogError("no locale string set for Market!");
					}

					PlayerPrefs.SetString(PLAYER_PREFS_LOCALE_KEY, value );
					PlayerPrefs.Save();

                    // The number format is refreshed before "LocaleUpdate" is sent, so listeners
                    // see formatting for the new market.
                    LanguageUtilities.TheLocalizationProxy.UpdateNumberFormat();
					SendNotification("LocaleUpdate", value);
				}
			}
		}

        public bool KioskMode { get; set; }

		public bool Loaded
		{
			get
			{
				// Both the active copy and the region list must be non-empty.
				return _ActiveLocaleData.Count > 0 && _Regions.Count > 0;
			}
		}

		public NumberFormatInfo NumberFormat { get; private set; }

		public List<RegionVO> Regions
		{
			get
			{
				return _Regions;
			}
		}


		private HashSet<string> _LoadedResources	= new HashSet<string>();

		/// <summary>
		/// Copy dictionaries are cached per language. _ActiveLocaleData points at the cached
		/// dictionary last activated by Load.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> _LocaleDatas = new Dictionary<string, Dictionary<string, string>>();
		private Dictionary<string, string> _ActiveLocaleData = new Dictionary<string, string>();

		/// <summary>
		/// Text elements are grouped by copy key so every element sharing a key can be refreshed
		/// together.
		/// </summary>
		private Dictionary<string, List<TextVO>> _TextChildren = new Dictionary<string, List<TextVO>>();

		private List<RegionVO> _Regions = new List<RegionVO>();

		#region Public Methods

		/// <summary>
		/// Creates a new instance of the LocalizationProxy class.
		/// </summary>
		public LocalizationProxy() : base( NAME )
		{
			LanguageUtilities.TheLocalizationProxy = this;

			LoadSettings();
		}

		/// <summary>
		/// Set up default settings
		/// </summary>
		protected void LoadSettings()
		{
			
		}

		/// <summary>
		/// Load stores keys in upper case and the dictionary compares case-sensitively, so
		/// lowercase keys never match here.
		/// </summary>
		public string GetText( string aKey, string aDefault = null )
		{
			if ( !_ActiveLocaleData.TryGetValue( aKey, out string value ) )
			{
				value = aDefault;
			}
			return value;
		}

		/// <summary>
		/// Asking for a language that was never loaded creates and caches an empty dictionary for
		/// it, so the default is returned.
		/// </summary>
		public string GetText( string aKey, string aLanguage, string aDefault = null )
		{
			var localeData = GetLocaleData( aLanguage );
			if ( !localeData.TryGetValue( aKey, out string value ) )
			{
				value = aDefault;
			}
			return value;
		}

		public void Load( string aLanguage )
		{
			// A null or empty language falls back to "en".
			aLanguage = string.IsNullOrEmpty( aLanguage ) ? DEFAULT_LOCALE : aLanguage;
			
			string path = Config.GetEndPoint(ApiEndpoint.Copy, aLanguage);

			// Default content.
			TheJSONProxy.GetJSON( path, true, $"locale-{aLanguage}" )
				.Then(
					( data ) =>
					{
						// New entries are merged into the cached dictionary for this language.
						// Reloading overwrites matching keys but keeps keys that are absent from
						// the new data.
						Dictionary<string, string> localeData = GetLocaleData( aLanguage );

						if ( data != null && data.ContainsKey( "copy" ) )
						{
							Hashtable hash = data[ "copy" ] as Hashtable;

							foreach ( DictionaryEntry entry in hash )
							{
								string key = ( string ) entry.Key;

								key = key.ToUpper();
								localeData[ key ] = ( string ) entry.Value;
							}
						}
					
						// The language is activated even when the response has no "copy" section.
						_ActiveLocaleData = localeData;
                        UpdateNumberFormat();

						SendNotification( "LanguageLoaded" );
					}
				)
				.Catch( e =>
				{
					Debug.LogError( e );
					SendNotification( "RequestNotificationPanel", new NotificationRequestVO()
					{
						NotificationType = NotificationType.NetworkError,
						ResponseHandler = ( yesNo ) =>
						{
							Application.Quit();
						}
					} );
				});
		}

		/// <summary>
		/// Replaces the region list. If the stored locale matches no region, the stored value is
		/// reset to "en". "RegionsLoaded" is then sent with the resolved Market.
		/// </summary>
		public void LoadRegions()
		{
			string path = Config.GetEndPoint(ApiEndpoint.Regions);
			
			TheJSONProxy.GetJSON( path, true, $"regions" )
					.Then(
						( data ) =>
						{
							if ( data != null && data.ContainsKey( "regions" ) )
							{
                                _Regions = new List<RegionVO>();
								ArrayList list = data[ "regions" ] as ArrayList;
								string storedMarket = PlayerPrefs.GetString(PLAYER_PREFS_LOCALE_KEY);
								string validMarket = null;
								foreach ( Hashtable item in list )
								{
									RegionVO region = new RegionVO();
									region.Locale	= item.ContainsKey("locale") ? ( string ) item[ "locale" ] : "";
									region.Name		= item.ContainsKey("name") ? ( string ) item[ "name" ] : "";
									region.AppName  = item.ContainsKey("appName") ? ( string ) item[ "appName" ] : "";

									if ( storedMarket == region.Locale )
									{
										validMarket = storedMarket;
									}

									_Regions.Add( region );
								}

								// The HasMarketStored check means nothing is written when no
								// locale was ever stored.
								if ( validMarket == null && HasMarketStored() )
								{
									Debug.LogWarning( "Stored locale not in Regions: " + storedMarket );
									PlayerPrefs.SetString( PLAYER_PREFS_LOCALE_KEY, DEFAULT_LOCALE );
									PlayerPrefs.Save();
								}
								
								SendNotification( "RegionsLoaded", Market);
							}
						}
					)
					.Catch( e =>
					{
						Debug.LogError( e );
						SendNotification( "RequestNotificationPanel", new NotificationRequestVO()
						{
							NotificationType = NotificationType.NetworkError,
							ResponseHandler = ( yesNo ) =>
							{
								Application.Quit();
							}
						} );
					});
		}

		/// <summary>
		/// Registering the same child twice adds it twice. If copy is already active the child is
		/// filled in at once. Otherwise it waits for UpdateChildren.
		/// </summary>
		public void RegisterChild( TextVO aChild )
		{
			string key = aChild.Key;

			if ( _TextChildren == null )
			{
				_TextChildren = new Dictionary<string, List<TextVO>>();
			}

			if ( !_TextChildren.TryGetValue( key, out List<TextVO> value ) )
			{
				value = new List<TextVO>();
				_TextChildren.Add( key, value );
			}

			value.Add( aChild );

			if ( _ActiveLocaleData.Count > 0 )
			{
				UpdateChild( aChild );
			}
		}

		public void UpdateChildren()
		{
			foreach ( KeyValuePair<string, List<TextVO>> item in _TextChildren )
			{
				item.Value.ForEach( ( tVO ) =>
				{
					UpdateChild( tVO );
				});
			}
		}

		public void UpdateNumberFormat()
		{
			try
			{
				// An unknown culture name throws. The exception is caught and logged, and the
				// previous NumberFormat is kept, which is null before any success.
				CultureInfo culture = new CultureInfo( Market );

				
				if ( culture != null )
				{
					// Override culture info settings for CHG
					if ( Market == "ch" )
					{
						// For "ch", CurrencyPositivePattern 3 places the symbol after the number
						// with a space ("n $" form), using "CHF" and a comma group separator.
						culture.NumberFormat.CurrencyGroupSeparator = ",";
						culture.NumberFormat.CurrencyPositivePattern = 3;
						culture.NumberFormat.CurrencySymbol = "CHF";

                    }

                    NumberFormat = culture.NumberFormat;
				}

			}
			catch ( Exception e )
			{
				DebugLogger.Log( "Error setting CultureInfo: {0}", e.Message );
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Gets the particular localization data structure for a specific language.
		/// </summary>
		/// <param name="aLanguage"></param>
		/// <returns></returns>
		private Dictionary<string, string> GetLocaleData( string aLanguage )
		{
			Debug.LogWarning("GetLocaleData: "+aLanguage);

			// The first request for a language creates and caches an empty dictionary.
			if ( !_LocaleDatas.TryGetValue( aLanguage, out Dictionary<string, string> localeData ) )
			{
				localeData = _LocaleDatas[ aLanguage ] = new Dictionary<string, string>();
			}

			return localeData;
		}

		private void UpdateChild( TextVO aChild )
		{
			// Missing keys show "N/A". Upper-casing is applied after the lookup, and a child
			// without a text element is skipped.
			string theText = LanguageUtilities.GetText( aChild.Key, DEFAULT_NULL_VALUE );

			if ( aChild.IsUpperCase )
			{
				theText = theText.ToUpper();
			}

			if ( aChild.TextElement != null )
			{
				aChild.TextElement.text = theText;
			}
		}

		private string GetValidMarket( string aLocale = null )
		{
			// A null argument means the system locale is used. The locale is returned only on an
			// exact match with a region's locale, otherwise "en".
			string locale = aLocale == null ? LanguageUtilities.GetSystemLocale() : aLocale;

			foreach ( RegionVO region in _Regions )
			{
				if ( region.Locale == locale )
				{
					return locale;
				}
			}

			return DEFAULT_LOCALE;
		}
		#endregion

	}
}
