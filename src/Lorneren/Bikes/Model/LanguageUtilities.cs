/*
 * Formats prices and looks up texts through the static TheLocalizationProxy, which picks
 * per-market values by its Market key. It also shortens strings for display and maps Unity's
 * system language to a culture tag. Every method that reads the proxy needs TheLocalizationProxy
 * assigned first, or the access throws a NullReferenceException.
 */
using Lorneren.Bikes.Model.Proxies;
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.Bikes.Model
{
	public class LanguageUtilities
	{
		public static LocalizationProxy TheLocalizationProxy { get; set; }

		public static string GetFormattedPrice(float aPrice, bool aHideWhenZero = true)
		{
			// A zero price with aHideWhenZero returns "" before the proxy is read. Otherwise a
			// proxy NumberFormat gives currency ("C") formatting, and without one the price
			// becomes a plain two-decimal number with no currency symbol. The CHF replacement then
			// runs on either result.
			return 
				(	
					(aPrice == 0f && aHideWhenZero) ? "" :
							(TheLocalizationProxy.NumberFormat != null ? aPrice.ToString("C", TheLocalizationProxy.NumberFormat) : aPrice.ToString("0.00"))
				)
				
				.Replace(".00 CHF", ".- CHF"); // whole Swiss franc amounts are written ".- CHF"
		}

		public static string GetFormattedPrice(Dictionary<string, float> aLocalizedPrices)
		{
			if(aLocalizedPrices != null)
			{
				float thePrice;
				// A null dictionary or no entry for the proxy's current Market gives "". A found
				// price of 0 also gives "", because the one-argument call hides zero.
				if (!aLocalizedPrices.TryGetValue(TheLocalizationProxy.Market, out thePrice)) return "";
					return GetFormattedPrice(thePrice);
			}
			else
			{
				return "";
			}
		}

		public static string GetText(string aName, string aDefault = "N/A") // HACK :: DefaultVal IS REQUIRED FOR ACCESSORY NAMES
		{
			if (string.IsNullOrEmpty(aName)) return "";
			// A null or empty name has already returned "" rather than aDefault. A null result
			// from the proxy is logged, and both null and empty results then fall back to
			// aDefault, so a missing key shows "N/A" with the default argument.
			string entry = TheLocalizationProxy.GetText(aName, aDefault);
			if (entry == null) Debug.LogWarning("LanguageUtilities :: no entry for : " + aName);
			entry = string.IsNullOrEmpty(entry) ? aDefault : entry;
			return entry;
		}

		public static string GetText(Dictionary<string, string> aLocalizedTexts)
		{
			// Picks the text for the proxy's current Market, or "" when that market has no entry.
			return aLocalizedTexts.TryGetValue(TheLocalizationProxy.Market, out string theText) ? theText : "";
		}

		public static string GetTextLimit(string aVal, int aLength = 40, string aChar = "...")
		{
			// Cuts the string to aLength characters and then appends aChar, so the result can be
			// longer than aLength. With the defaults, a 45-character string becomes 40 characters
			// plus "...", 43 in all.
			if (aVal != null)
				return (aVal.Length > aLength) ? aVal.Substring(0, aLength) + aChar : aVal;
			return "";
		}

		public static string GetSystemLocale()
		{
			return MapLanguageToLocale(Application.systemLanguage);
		}

		protected static string MapLanguageToLocale(SystemLanguage language)
		{
			// Each listed SystemLanguage gets a language-region tag. Any other value, Unknown
			// included, falls through to the bare code "en".
			switch (language)
			{
				case SystemLanguage.Afrikaans: return "af-ZA";
				case SystemLanguage.Arabic: return "ar-SA";
				case SystemLanguage.Basque: return "eu-ES";
				case SystemLanguage.Belarusian: return "be-BY";
				case SystemLanguage.Catalan: return "ca-ES";
				case SystemLanguage.Chinese: return "zh-CN";
				case SystemLanguage.Czech: return "cs-CZ";
				case SystemLanguage.Danish: return "da-DK";
				case SystemLanguage.Dutch: return "nl-NL";
				case SystemLanguage.English: return "en-GB";
				case SystemLanguage.Estonian: return "et-EE";
				case SystemLanguage.Faroese: return "fo-FO";
				case SystemLanguage.Finnish: return "fi-FI";
				case SystemLanguage.French: return "fr-FR";
				case SystemLanguage.German: return "de-DE";
				case SystemLanguage.Greek: return "el-GR";
				case SystemLanguage.Hebrew: return "iw-IL";
				case SystemLanguage.Hungarian: return "hu-HU";
				case SystemLanguage.Icelandic: return "is-IS";
				case SystemLanguage.Indonesian: return "in-ID";
				case SystemLanguage.Italian: return "it-IT";
				case SystemLanguage.Japanese: return "ja-JP";
				case SystemLanguage.Korean: return "ko-KR";
				case SystemLanguage.Latvian: return "lv-LV";
				case SystemLanguage.Lithuanian: return "lt-LT";
				case SystemLanguage.Norwegian: return "no-NO";
				case SystemLanguage.Polish: return "pl-PL";
				case SystemLanguage.Portuguese: return "pt-PT";
				case SystemLanguage.Romanian: return "ro-RO";
				case SystemLanguage.Russian: return "ru-RU";
				case SystemLanguage.SerboCroatian: return "sr-RS";
				case SystemLanguage.Slovak: return "sk-SK";
				case SystemLanguage.Slovenian: return "sl-SI";
				case SystemLanguage.Spanish: return "es-ES";
				case SystemLanguage.Swedish: return "sv-SE";
				case SystemLanguage.Thai: return "th-TH";
				case SystemLanguage.Turkish: return "tr-TR";
				case SystemLanguage.Ukrainian: return "uk-UA";
				case SystemLanguage.Vietnamese: return "vi-VN";
				default: return "en";
			}
		}
	}
}
