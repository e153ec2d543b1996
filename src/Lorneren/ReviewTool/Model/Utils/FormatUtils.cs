/*
 * Converts between DateTime and strings. Display text uses DATE_FORMAT and parsing expects
 * DATE_FORMAT_PARSE, and a call can override either one by passing a non-empty format.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Lorneren.ReviewTool.Model.Utils
{
    public class FormatUtils
    {
        /// <summary>
        /// The trailing K accepts a time-zone offset or Z in the parsed text.
        /// </summary>
        public static string DATE_FORMAT_PARSE = "yyyy-MM-dd'T'HH:mm:ss.fffK"; 
        public static string DATE_FORMAT = "MM/dd/yyyy HH:mm:ss";
        public static string INVALID_VALUE_FORMAT = "N/A";

        public static string DateToString(DateTime aDate, string aFormat = null)
        {
            aFormat = string.IsNullOrEmpty(aFormat) ? DATE_FORMAT : aFormat;
            return aDate.ToString(aFormat);
        }

        public static DateTime DateStringToDate (string aDate, string aFormat = null)
        {
            aFormat = string.IsNullOrEmpty(aFormat) ? DATE_FORMAT_PARSE : aFormat;
            // Parses with en-US rules and throws FormatException when the text does not match
            // exactly. A null string instead yields default(DateTime) passed through
            // ToUniversalTime.
            return aDate != null ? DateTime.ParseExact(aDate, aFormat, new CultureInfo("en-US")) : default(DateTime).ToUniversalTime() ;
        }
    }
}
