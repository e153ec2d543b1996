using UnityEngine;

namespace Lorneren.Bikes.View.Components
{
	/// <summary>
	/// Copies the rendered frame into a texture when IsGrabbing is set and passes it to
	/// OnScreenGrab.
	/// </summary>
	public class ScreenGrabber : MonoBehaviour
	{
		public ScreenGrabHandler OnScreenGrab;
		
	    public bool IsGrabbing;
	    public bool IsDebug;

	    public Texture2D RenderTexture;

		private void Start()
		{
			var theWidth = Screen.width;
			var theHeight = Screen.height;
			// Sized at Start; recreated below when the screen size no longer matches.
			RenderTexture = new Texture2D(theWidth, theHeight, TextureFormat.RGB24, false);
		}

	    // To be called after scene has been rendered (for the Trigger action). 
	    // Attach it to the same game object as the Main Camera.
	    private void OnPostRender()
	    {
	        if (IsGrabbing)
	        {
	            var theWidth = Screen.width;
	            var theHeight = Screen.height;

	            if (RenderTexture.width != theWidth || RenderTexture.height != theHeight)
	            {
	                Destroy(RenderTexture);
	                RenderTexture = new Texture2D(theWidth, theHeight, TextureFormat.RGB24, false);
	            }

	            // The 0,0 pixel was chosen randomly. Other parameters are taken from the screen size
	            RenderTexture.ReadPixels(new Rect(0.0f, 0.0f, theWidth, theHeight), 0, 0);
	            RenderTexture.Apply();

	            // Cleared before the callback so one request gives exactly one grab, even if the
	            // handler asks again.
	            IsGrabbing = false;

				if (OnScreenGrab != null)
				{
					// The same texture is reused on every grab, so handlers must copy it to keep a
					// frame.
					OnScreenGrab(RenderTexture);
				}
			}
	    }

		// To be called on any following GUI calls in a render loop. Attach it to the same game object.
		private void OnGUI()
		{
			if (IsDebug && RenderTexture != null)
			{
				var theScale = 0.2f;
				GUI.DrawTexture(new Rect(0f, 0f, RenderTexture.width * theScale, RenderTexture.height * theScale), RenderTexture);
			}
		}
	}
}
