using Lorneren.Bikes.Model;

namespace Lorneren.Bikes.Configuration
{
	/// <summary>
	/// Extends the core config object
	/// </summary>
	public class Config : Lorneren.Core.Configuration.Config
	{
		/// <summary>
		/// Gets the share hashtag for a model, or the localised share text
		/// eg. "#fireblade"
		/// </summary>
		/// <param name="modelName">string|null</param>
		/// <returns>string</returns>
		public static string GetShareHashTag(string modelName)
		{
			// Known model names get a fixed hashtag. Any other name, null included, gets the
			// localised share text.
			switch(modelName)
			{
				case "XAdventure":
					return "#xadventure";
				
				case "FireBlade":
					return "#fireblade";
				
				case "AfricaTwin":
					return "#africatwin";
				
				default:
					// "N/A" is used if the localisation key can't be found.
					return LanguageUtilities.GetText("APP_SHARE_FACEBOOK_SHARE", "N/A");
			}
		}
	}
}
