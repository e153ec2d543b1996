/*
 * Wraps a camera preset id in a settable property.
 */
namespace Lorneren.ReviewTool.Model.Params
{
	public class CameraAngleSelectorParams
	{
		public string presetId { get; set; }

		public CameraAngleSelectorParams(string aPresetId)
		{
			presetId = aPresetId;
		}
	}
}
