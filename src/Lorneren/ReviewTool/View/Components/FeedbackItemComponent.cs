using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.ReviewTool.View.Components
{
	/// <summary>
	/// One entry of the feedback list: status, number, reviewer, date, comment and the annotated
	/// and reference images, which load later from their URLs.
	/// </summary>
	public class FeedbackItemComponent : MonoBehaviour
	{
		public Image statusIcon;
		public Image image;
		public Image refImage;

		public Text itemNumber;
		public Text reviewer;
		public Text data;
		public Text comment;

		public string ImageUrl { get; set; }
		public string RefImageUrl { get; set; }
	}
}
