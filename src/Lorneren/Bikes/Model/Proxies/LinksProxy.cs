using System.Text.RegularExpressions;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.VO;
using UnityEngine;

namespace Lorneren.Bikes.Model.Proxies
{
    public class LinksProxy : BaseProxy
    {
        public new const string NAME = "LinksProxy";

        public const string BOOK = "Book A Test Ride";
        public const string FIND = "Contact a dealer";
        public const string VIDEO = "Gallery";

        public const string NATIVE = "NativeChannel";
        public const string WEB = "WebChannel";

        public LinksProxy() : base( NAME )
        {

        }
        
        public string GetVideoGalleryLink()
        {
            return GetLink( VIDEO, GetModelParameter() );
        }

        public string GetFindDealerLink( bool aIncludeModel = true )
        {
            return GetLink( FIND, aIncludeModel ? GetModelParameter() : "" );
        }

        public string GetBookLink()
        {
            return GetLink( BOOK, GetModelParameter() );
        }
        
        protected string GetModelParameter()
        {
            // Without a bike this returns "", so the link carries only the tracking query.
            if (TheBikeProxy.Bike == null) return "";
            return "?model="+TheBikeProxy.Bike.Model;
        }

        public string GetLink( string aType, string args = "" )
        {
            // The campaign suffix is "ItemList" in the shop list state, "Configurator" in any
            // configuration state, and "Menu" otherwise.
            string theTrackingQuery = "utm_source=Bike_Configurator&utm_medium=MC_App&utm_campaign=";
            
            ApplicationState appState = TheApplicationProxy.State;
            if ( appState == ApplicationState.ShopList )
            {
                theTrackingQuery += "ItemList";
            }
            else if ( ApplicationProxy.IsConfigState( appState ) )
            {
                theTrackingQuery += "Configurator";
            }
            else
            {
                theTrackingQuery += "Menu";
            }
            
            string key = null;
            switch ( aType )
            {
                case BOOK:
                    key = "LINK_TEST_RIDE";
                    break;
                case FIND:
                    key = "LINK_DEALER_FORM";
                    break;
                case VIDEO:
                    key = "LINK_VIDEO_GALLERY";
                    break;
            }
            // An unrecognised link type yields an empty string without consulting localization.
            if ( key == null )
            {
                return "";
            }
            
            string theLink = TheLocalizationProxy.GetText( key );

            if (!string.IsNullOrEmpty(theLink))
            {
                if (new Regex(@"^[0-9]+$").Match(theLink).Length > 0)
                {
                    return "tel://" + theLink;
                }
                
                // The query is joined according to whether one is already present. "?model=X"
                // becomes "?model=X&utm_source=…", while "" becomes "?utm_source=…".
                args = args.IndexOf("?") != -1 ? args + "&" + theTrackingQuery : "?" + theTrackingQuery;

                args = theLink + args;
                
                Debug.Log("LINK : "+args);
                
                return args;
            }
            
            return "";
        }
	}
}
