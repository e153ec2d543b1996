using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{
	/// <summary>
	/// Holds the scene image over a background picked by index (the bike range, or the review
	/// item's universe).
	/// </summary>
	public class SceneImageContainer : MonoBehaviour
	{
		public SceneImage sceneImage;
		public Image backgroundImage;
		public Sprite[] backgroundSprites;

		/// <summary>
		/// Shifts the scene image from its anchored place; zero puts it back.
		/// </summary>
		public Vector2 Offset
		{
			set { ((RectTransform)sceneImage.transform).anchoredPosition = value; }
		}

		public Sprite SetBackgroundImage(int aIndex)
		{
			backgroundImage.sprite = backgroundSprites[aIndex];
			return backgroundImage.sprite;
		}
	}
}
