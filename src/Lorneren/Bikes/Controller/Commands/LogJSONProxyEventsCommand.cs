using System;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Core.Configuration;
using PureMVC.Interfaces;
using PureMVC.Patterns;

using Lorneren.Core.Model.Proxies.Loading;

using UnityEngine;

namespace Lorneren.Bikes.Controller.Commands
{
    /// <summary>
    /// Log JSON calls made, and whether they had an error
    /// </summary>
    public class LogJSONProxyEventsCommand : SimpleCommand
    {

        public override void Execute(INotification aNotification)
        {
            JSONProxyEvent theEvent = aNotification.Body as JSONProxyEvent;
            // A notification whose body is not a JSONProxyEvent is ignored.
            if (theEvent == null)
                return;

            string theEventCategory = AnalyticsConstants.Category.APP_LOGS + "_" + theEvent.Type.ToUpper();

            string theEventAction        = theEvent.FileId.Replace("-", "_");
            string theEventLabel         = string.IsNullOrEmpty(theEvent.Message) ? "" : theEvent.Message;
            theEventLabel = theEventLabel.Replace(Config.GetDefaultAPIPath(), "api://");
            theEventLabel = theEventLabel.Replace(Config.GetDefaultDataPath(), "data://");
            // Math.Min keeps Substring in range for short labels; a 40-character label stays
            // whole, while a 250-character one keeps its first 100.
            theEventLabel = theEventLabel.Substring(0, Math.Min(theEventLabel.Length, 100));

            AnalyticsProxy.TrackEvent(theEventCategory, theEventAction, theEventLabel);
        }
    }
}
