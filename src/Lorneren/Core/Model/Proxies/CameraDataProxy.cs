/*
 * Loads camera presets from a JSON data file through the facade's JSONProxy, turns each entry into
 * a CameraDataVO in the CameraData list, and sends "CameraDataLoaded" once parsing succeeds.
 * LoadData replaces the list before each request, so a reload starts from empty. GetCamera does
 * not read the loaded list; it builds a transform from the preset string alone.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Lorneren.Core.Configuration;
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.Bikes.View.Components.Cameras;
using UnityEngine;
using RSG;



namespace Lorneren.Core.Model.Proxies
{
	public class CameraDataProxy: PureMVC.Patterns.Proxy
	{
		/// <summary>
		/// Hides the base NAME; the constructor passes this value, and the facade lookup name
		/// depends on it.
		/// </summary>
		public new const string NAME = "CameraDataProxy";			// required!!
		
		public bool Loaded											{ get; internal set; }
		protected List<CameraDataVO> CameraData						= new List<CameraDataVO>();
		
		public CameraDataProxy() : base (CameraDataProxy.NAME)
		{
		}
		
		public void LoadData()
		{
			CameraData = new List<CameraDataVO>();
			string theFullFileName = Config.GetDataPath() + Path.Combine("cameradata", Config.DATA_FILE_EXTENTION);

			JSONProxy p = Facade.RetrieveProxy("JSONProxy") as JSONProxy;
			p.GetJSON(theFullFileName, true).Then

			         (data =>
				{
					// Set before parsing, so an exception thrown in ParseData goes to the Catch
					// below and still leaves Loaded true, with the entries parsed so far kept in
					// the list.
					Loaded = true;
					ArrayList xList = (ArrayList)data["cameradata"];
					ParseData(xList);
					SendNotification("CameraDataLoaded");
				}
			)
			// Catch all warnings, multiple catches will not fire (use Done() to chain multiple catches)
			.Catch(e =>{
				Debug.LogError(e);
			});
		}
		
		public CameraTransform GetCamera(string aPresetID)
		{
			CameraTransform aCamera = new CameraTransform();
						
			// The preset is a yaw in degrees; one that is not a number gives null.
			if (!float.TryParse(aPresetID, out float aRotY)) {
				return null;
			}
			// float.TryParse accepts "NaN", which reaches this point and leaves Rotation as the
			// new transform had it. For example, "90" gives a 90 degree yaw about Y.
			if (!float.IsNaN(aRotY)) {
				aCamera.Rotation = Quaternion.Euler(0, aRotY, 0);
			}
			return aCamera;
		}

		private void ParseData(ArrayList theData)
		{
			if(theData != null){
				// A null list adds nothing. Each element must be a Hashtable, and the (float)
				// casts below are unboxing casts: a value boxed as double or int throws
				// InvalidCastException, which ends the loop and leaves the earlier entries in
				// CameraData.
				foreach (Hashtable track in theData) {
					CameraDataVO aItemVO = new CameraDataVO();
					aItemVO.Position = Vector3.zero;
					aItemVO.Rotation = Vector3.zero;
					aItemVO.PresetID = (string)track["preset"];
			
					float tXPos, tYPos, tZPos;
					tXPos = (float)track["xpos"];
					tYPos = (float)track["ypos"];
					tZPos = (float)track["zpos"];
					aItemVO.Position = new Vector3(tXPos, tYPos, tZPos);
					
					float tXRot, tYRot, tZRot;
					tXRot = (float)track["xrot"];
					tYRot = (float)track["yrot"];
					tZRot = (float)track["zrot"];
					aItemVO.Rotation = new Vector3(tXRot, tYRot, tZRot);

					aItemVO.Fov = (float)track["fov"];
								
					CameraData.Add(aItemVO);
				}
			}
		}

		public class CameraDataVO
		{
			public string PresetID										{ get; set; }
			public float Fov											{ get; set; }
			public Vector3 Position										{ get; set; }
			public Vector3 Rotation										{ get; set; }
		}
	}

}
