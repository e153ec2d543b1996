/*
 * Carries one render request from bike description to delivered image. StartRenderRequest maps the
 * request's bike, colour and parts to asset bundle names and asks for the bike to be updated.
 * UpdatedBikeConfig then positions the main camera from the request's preset, renders it into an
 * off-screen texture, encodes a JPEG and writes it to persistent storage. The saved path, or an
 * error, is acknowledged on the request's Socket.IO packet, and the error and success paths send
 * RenderRequestComplete so the queue can move on. Camera, textures and proxies sit in static
 * fields because each notification gets a new command instance.
 */
using BestHTTP.SocketIO;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.VO;
using Lorneren.Core.Model.Proxies;
using Lorneren.RenderServer.Model.Enums;
using Lorneren.RenderServer.Model.Proxies;
using Lorneren.RenderServer.Model.VO;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System;
using System.IO;
using UnityEngine;

namespace Lorneren.RenderServer.Controller.Commands.Rendering
{
    public class RenderRequestFlowCommand : SimpleCommand
    {

        public const int DEFAULT_WIDTH = 1280;
        public const int DEFAULT_HEIGHT = 720;
        /// <summary>
        /// Instance fields, so each new command instance starts from these values.
        /// </summary>
        public int Width = DEFAULT_WIDTH;
        public int Height = DEFAULT_HEIGHT;
        public int AntiAliasing = 2;
        /// <summary>
        /// Multiplies both sides: with Upscale 2 the capture is 2560 by 1440 pixels.
        /// </summary>
        public int Upscale = 1;
        /// <summary>
        /// Unity's JPEG quality on its 1 to 100 scale.
        /// </summary>
        public int JpgQuality = 80;

        /// <summary>
        /// Static, so they outlive the per-notification command instances that use them.
        /// </summary>
        static Camera MainCam;
        static RenderTexture AARenderTexture;
        static Texture2D Screenshot;
        static RenderRequestProxy RequestProxy;
        static CameraDataProxy CameraProxy;
        static AssetMappingProxy AssetProxy;

        /// <summary>
        /// Looks the proxy up once and keeps it in the static field for every later command
        /// instance.
        /// </summary>
        public RenderRequestVO GetRenderRequest()
        {
            if (RequestProxy == null)
            {
                RequestProxy = (Facade.RetrieveProxy("RenderRequestProxy") as RenderRequestProxy);
            }

            return RequestProxy.GetCurrentRequest();
        }

        public CameraDataProxy GetCameraDataProxy()
        {
            if (CameraProxy == null)
            {
                CameraProxy = (Facade.RetrieveProxy("CameraDataProxy") as CameraDataProxy);
            }

            return CameraProxy;
        }

        public AssetMappingProxy GetAssetMappingProxy()
        {
            if (AssetProxy == null)
            {
                AssetProxy = (Facade.RetrieveProxy("AssetMappingProxy") as AssetMappingProxy);
            }

            return AssetProxy;
        }

        public override void Execute(INotification aNotification)
        {
            base.Execute(aNotification);

            switch (aNotification.Name)
            {
                case "RenderServer.StartRenderRequest":
                    HandleStartRenderRequest((RenderRequestVO)aNotification.Body);
                    break;
                case "RenderServer.UpdatedBikeConfig":
                    HandleUpdatedBikeConfiguration((bool)aNotification.Body);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A null request is dropped without an error or completion notification.
        /// </summary>
        protected void HandleStartRenderRequest(RenderRequestVO aRequest) {
            if (aRequest == null)
            {
                return;
            }

            //Update Bike Configuration which will trigger the start of the rendering process
            //Construct BikeVO
            VariantVO basicBikeVO = new VariantVO();
            basicBikeVO.ID = aRequest.BikeId;

            // No mapping for the variant ends the request with MODEL_LOAD_ERROR through
            // SendRenderError, which also acks and completes it.
            AssetMapVO bikeMap = GetAssetMappingProxy().GetAssetMapOfVariant(basicBikeVO.ID);
            if (bikeMap == null)
            {
                //NOT FOUND!
                SendRenderError(RenderError.MODEL_LOAD_ERROR);
                return;
            }
            basicBikeVO.Model = bikeMap.Model;

            ColorMapVO bikeColorMapVO = new ColorMapVO();
            // The requested colour serves as both the colour map ID and its asset ID.
            bikeColorMapVO.ID = bikeColorMapVO.AssetID = aRequest.BikeColor;
            bikeColorMapVO.VariantID = basicBikeVO.ID;

            BikeVO bikeVO = new BikeVO(basicBikeVO, bikeColorMapVO);

            //Add the parts of the Bike Configuration that are active
            if (aRequest.PartIds != null) {
                foreach(string partId in aRequest.PartIds)
                {
                    BikeItemVO item = new BikeItemVO();
                    item.ID = partId;

                    bikeVO.Accessories.Add(item);
                }
            }

            //Generate list of bundle names
            System.Collections.Generic.List<string> assetList = GetAssetMappingProxy().GetBikePartList(bikeVO);
            // The variant's own bundle and the part bundle list go out together; rendering
            // continues when RenderServer.UpdatedBikeConfig arrives.
            SendNotification("RenderServer.RequestUpdateBike", 
                new RequestModelUpdateVO(
                    bikeMap.AssetBundle,
                    assetList
                ));
        }

        /// <summary>
        /// A false body ends the request with MODEL_LOAD_ERROR before anything is rendered.
        /// </summary>
        protected void HandleUpdatedBikeConfiguration(bool aIsReady)
        {
            if (!aIsReady)
            {
                SendRenderError(RenderError.MODEL_LOAD_ERROR);
                return;
            }

            // The capture steps of ScreenShotScript: render the camera into an off-screen target,
            // read it back into a texture and encode it. Camera and textures are made once and kept.
            int theWidth = Upscale * Width;
            int theHeight = Upscale * Height;
            if (MainCam == null)
            {
                MainCam = Camera.main;
            }
            if (AARenderTexture == null)
            {
                // A 24-bit depth buffer lets the scene render with depth testing; the
                // anti-aliasing sample count is set before the texture is first used.
                AARenderTexture = new RenderTexture(theWidth, theHeight, 24, RenderTextureFormat.ARGB32);
                AARenderTexture.antiAliasing = AntiAliasing;
                // Same size as the render texture, so ReadPixels below copies the whole frame; no
                // mipmaps.
                Screenshot = new Texture2D(theWidth, theHeight, TextureFormat.RGB24, false);
            }

            // A request names its camera preset; without one the camera stays where it is, and one
            // that can't be read is answered with the camera error.
            RenderRequestVO theRequest = GetRenderRequest();
            if (!string.IsNullOrEmpty(theRequest.Camera))
            {
                var theCamera = GetCameraDataProxy().GetCamera(theRequest.Camera);
                if (theCamera == null)
                {
                    SendRenderError(RenderError.CAMERA_ERROR);
                    return;
                }
                theCamera.ApplyTo(MainCam);
            }

            MainCam.targetTexture = AARenderTexture;
            MainCam.ResetAspect();
            // Render draws the camera once, immediately, into its target texture.
            MainCam.Render();

            // ReadPixels copies from whichever render texture is active, so the target must be
            // made active first.
            RenderTexture.active = AARenderTexture;
            Screenshot.ReadPixels(new Rect(0, 0, theWidth, theHeight), 0, 0);
            Screenshot.Apply();

            // Both are cleared so the camera draws to the screen again and later reads don't use
            // this texture.
            MainCam.targetTexture = null;
            RenderTexture.active = null;

            HandleScreenshotComplete(Screenshot.EncodeToJPG(JpgQuality), ".jpg");
        }

        //Called when the server has created a screenshot for the bike
        protected void HandleScreenshotComplete(byte[] byteArray, string aExtention = ".jpg")
        {
            // Needs the current request's socket and packet to answer. Without them the request
            // ends as INTERNAL_ERROR and returns early, since SendRenderError already completes
            // it.
            RenderRequestVO currentRequest = GetRenderRequest();

            if (currentRequest == null || 
                (currentRequest != null && 
                    (currentRequest.Socket == null || currentRequest.Packet == null)))
            {
                Debug.LogWarning("Socket or Packet is NULL!");

                SendRenderError(RenderError.INTERNAL_ERROR);
                return;
            }
            else
            {
                var persistentDataPath = Application.persistentDataPath;
                // Timestamp down to milliseconds plus the socket ID, so two captures for one
                // socket in the same second still get different names.
                var fileName = string.Format("{0:yyyy-MM-dd_HH-mm-ss-fff}", DateTime.Now) + "-" + currentRequest.Socket.Id;
                var filePath = persistentDataPath + Path.DirectorySeparatorChar + fileName + aExtention;

                Debug.LogWarning("HandleScreenshotComplete: " + filePath + " - size: " + byteArray.Length + " - socket: " + currentRequest.Socket);

                try
                {
                    File.WriteAllBytes(filePath, byteArray);
                    // The client gets the file path in the acknowledgement, not the image bytes.
                    currentRequest.Socket.EmitAck(currentRequest.Packet, filePath);
                }
                catch(Exception e)
                {
                    Debug.LogError("Error occured while writing image byte array : " + e.Message);
                    // On a write failure the acknowledgement carries the exception message in
                    // place of a path.
                    currentRequest.Socket.EmitAck(currentRequest.Packet, e.Message);

                    // The error alone, as the ack is answered; the request completes below.
                    SendNotification("RenderServer.RenderError", RenderError.SCREENSHOT_WRITE_ERROR);
                }
            }

            //Complete this render request
            SendNotification("RenderServer.RenderRequestComplete", currentRequest);
        }

        /// <summary>
        /// Sends the error for RenderRequestErrorCommand to report, and acknowledges the packet
        /// with null when one can be answered. It then completes the current request so the queue
        /// isn't left waiting.
        /// </summary>
        protected void SendRenderError(RenderError aError)
        {
            SendNotification("RenderServer.RenderError", aError);

            RenderRequestVO currentRequest = GetRenderRequest();

            if (currentRequest != null &&
                    (currentRequest.Socket != null && currentRequest.Packet != null))
            {
                currentRequest.Socket.EmitAck(currentRequest.Packet, null);
            }

            SendNotification("RenderServer.RenderRequestComplete", GetRenderRequest());
        }
    }
}
