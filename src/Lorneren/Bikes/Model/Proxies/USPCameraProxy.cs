/*
 * Loads camera placements from a local JSON data file and finds one by camera id and variant id.
 * LoadData replaces the list and requests the file through TheJSONProxy. Each entry becomes a
 * USPCameraVO with position, rotation, field of view and a deduplicated list of variant ids, after
 * which "USPSLoaded" is sent. On failure it logs and requests a network-error panel whose handler
 * quits the app. GetCamera scans the list in load order and returns the first match or null.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Lorneren.Bikes.Model.VO;
using Lorneren.Core.Configuration;
using Lorneren.Core.Model.Enums;
using RSG;
using UnityEngine;

namespace Lorneren.Bikes.Model.Proxies
{
    public class USPCameraProxy : BaseProxy
    {
        public const string NAME = "USPCameraProxy";

        /// <summary>
        /// LoadData never sets this back to false, so after one successful callback it stays true
        /// across later reloads.
        /// </summary>
        public bool Loaded { get; internal set; }

        /// <summary>
        /// Replaced with a new list at each load; entries keep the order of the file.
        /// </summary>
        protected List<USPCameraVO> USPCameraVOs = new List<USPCameraVO>();

        public USPCameraProxy() : base(NAME)
        {
        }

        public void LoadData()
        {
            USPCameraVOs = new List<USPCameraVO>();
            string filePath = Config.GetDataPath() + Path.Combine("usps", Config.DATA_FILE_EXTENTION);
            TheJSONProxy.GetJSON(filePath, true, "usps").Then(data =>
            {
                // Loaded is set before parsing, so it is already true if ParseData throws partway
                // through; the exception then goes to Catch.
                Loaded = true;
                var dataArray = (ArrayList) data["usps"];
                ParseData(dataArray);
                this.SendNotification("USPSLoaded");
            }).Catch(e =>
            {
                Debug.LogError(e);
                this.SendNotification("RequestNotificationPanel", new Core.Model.VO.NotificationRequestVO()
                {
                    NotificationType = NotificationType.NetworkError,
                    ResponseHandler = yesNo =>
                    {
                        //EXIT APP!!!!
                        Application.Quit();
                    }
                });
            });
        }

        public USPCameraVO GetCamera(string aCameraId, string aVariantId)
        {
            foreach (var usp in USPCameraVOs)
            {
                // Both ids must match; when several entries qualify, the earliest in the file is
                // returned.
                if (usp.CameraID == aCameraId && usp.VariantIDs.Contains(aVariantId))
                {
                    return usp;
                }
            }

            return null;
        }

        private void ParseData(ArrayList theData)
        {
            if ( theData != null)
            {
                foreach (Hashtable item in theData)
                {
                    var obj = new USPCameraVO();
                    obj.Position = Vector3.zero;
                    obj.Rotation = Vector3.zero;
                    // A missing "camera" key yields a null id; a missing "variantids" key leaves
                    // the variant list empty, so such an entry never matches GetCamera.
                    obj.CameraID = (string) item["camera"];
                    obj.VariantIDs = new List<string>();
                    var variants = (ArrayList) item["variantids"];
                    if (variants != null)
                    {
                        foreach (string vid in variants)
                        {
                            // A variant id repeated within one entry is kept once.
                            if (!obj.VariantIDs.Contains(vid))
                            {
                                obj.VariantIDs.Add(vid);
                            }
                        }
                    }
                    // These casts unbox, so each value must be stored as a float; a double or int
                    // throws InvalidCastException, which stops parsing and reaches Catch.
                    var x = (float) item["xpos"];
                    var y = (float) item["ypos"];
                    var z = (float) item["zpos"];
                    obj.Position = new Vector3(x, y, z);

                    var rotX = (float) item["xrot"];
                    var rotY = (float) item["yrot"];
                    var rotZ = (float) item["zrot"];
                    obj.Rotation = new Vector3(rotX, rotY, rotZ);
                    obj.Fov = (float) item["fov"];
                    USPCameraVOs.Add(obj);
                }
            }
        }
    }
}
