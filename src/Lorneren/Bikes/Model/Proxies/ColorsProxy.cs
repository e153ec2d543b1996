/*
 * Looks up the swatch URL for one colour ID within a variant's colour list, fetches that texture
 * through the registered textures proxy, and wraps it in a sprite. A missing colour, an empty URL
 * or a failed texture load all resolve the promise with null rather than rejecting it.
 */
using System.Collections.Generic;
using Lorneren.Bikes.Configuration;
using Lorneren.Bikes.Model.VO;
using Lorneren.Core.Model.Proxies;
using Lorneren.Core.Model.Proxies.Loading;
using RSG;
using UnityEngine;
using Lorneren.Bikes.Model.Enums;

namespace Lorneren.Bikes.Model.Proxies
{

	public class ColorsProxy : BaseProxy
	{
		public const string NAME = "ColorsProxy";

		public ColorsProxy( ColorConfiguration config ) : base( NAME )
		{
		}

		public IPromise<Sprite> GetSpriteByID( string ID, string variant )
		{
			return new Promise<Sprite>( ( resolve, reject ) =>
			{
				string url = "";
				List<ColorMapVO> coloursData;
				coloursData = TheProductDataProxy.GetColoursByVariant(variant);

				if (coloursData != null)
                {
						foreach(ColorMapVO theColour in coloursData){
							// There is no break, so if several entries share the ID, the last
							// one's swatch URL wins.
							if(theColour.ID == ID){
								url = theColour.SwatchUrl;
							}
						}
				}

				if ( !string.IsNullOrEmpty( url ) )
				{
				

					((TexturesProxy)Facade.RetrieveProxy( TexturesProxy.NAME )).GetTexture(url, TextureType.Swatch, false)
					.Then( texture =>
					{
						// The rect spans the whole texture and the pivot (0.5, 0.5) centres the
						// sprite.
						Sprite sprite = Sprite.Create( texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
						resolve( sprite );
					})
					.Catch( e =>
					{
						resolve( null );
					});

				}
				else
				{
					resolve( null );
				}
			});
		}

	}
}
