namespace Lorneren.RenderServer.Model.Enums
{
	/// <summary>
	/// The error types for Render Stage.
	/// </summary>
	public enum RenderError
	{
		/// <summary>
		/// MODEL_LOAD_ERROR is 0, so a default RenderError reads as this member.
		/// </summary>
		MODEL_LOAD_ERROR,
		SCENE_LOAD_ERROR,
		CAMERA_ERROR,
		SCREENSHOT_GENERATION_ERROR,
		SCREENSHOT_TRANSFER_ERROR,
		SCREENSHOT_WRITE_ERROR,
		MODEL_CONFIGURATION_ERROR,
		RENDER_REQUEST_VALIDATION_ERROR,
		INTERNAL_ERROR
	}

}
