/*
 * Keeps a login access token in a JSON settings file under the persistent data path and acts on
 * it. On a CheckLoginStatus notification it reads the file and hands any stored non-empty token to
 * the review management proxy for validation, or else announces the INIT login state. On
 * SaveLoginData it merges the user's id and token into the file, or blanks both when the
 * notification carries no user. Reading and writing share GetFileData and SaveFile, which decode
 * and encode with MiniJSON.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Alsanex.UnityLib.Utilities.Parsers;
using Lorneren.ReviewTool.View.Mediators;
using Lorneren.ReviewTool.Model.Proxies;
using Lorneren.ReviewTool.Model.VO;
using Lorneren.ReviewTool.Model.Enums;

namespace Lorneren.ReviewTool.Controller.Commands
{
	class CheckLoginStatus : SimpleCommand
	{
		private string SettingsPath
		{
			get {
				// The path ends with a separator so a file name can be appended directly, giving
				// <persistentDataPath>/configs/settings.json.
				return Application.persistentDataPath + Path.DirectorySeparatorChar + "configs" + Path.DirectorySeparatorChar;
			}
		}

		const string SETTINGS_FILE = "settings.json";

		public override void Execute( INotification aNotification )
		{
			Debug.LogWarning("CheckLoginStatus -> " + aNotification.Name);
			
			base.Execute( aNotification );
			
			// A body that is not a UserVO also yields null, which SaveUser handles by blanking the
			// stored id and token.
			UserVO theUser 		= ( aNotification.Body != null ) ? ( aNotification.Body as UserVO) : null;
			
			switch ( aNotification.Name )
			{
				case "ReviewTool.CheckLoginStatus":
					ValidateUser();
					break;
				
				case "ReviewTool.SaveLoginData":
					SaveUser( theUser );
					break;
			}
		}

		protected void ValidateUser()
		{
			string theFilePath = SettingsPath + SETTINGS_FILE;

			object theJson = GetFileData( theFilePath );
			if ( theJson != null )
			{
				Hashtable theFile = (Hashtable)theJson;
				
				string access_token = GetStringFromHashtable(theFile, "accessToken");
				if (!string.IsNullOrEmpty(access_token))
				{
					ReviewManagementProxy theReviewManProxy = (ReviewManagementProxy) Facade.RetrieveProxy( "ReviewManagementProxy" );
					theReviewManProxy.ValidateUser(access_token);
					// Returns without sending INIT, which is sent only when the file is missing or
					// empty or holds no non-empty token.
					return;
				}
			} 
			
			SendNotification("ReviewTool.LoginStatusChanged", LoginState.INIT);
		}
		
		/** Gets string from hashtable settings ( settings.json )*/
		protected string GetStringFromHashtable(Hashtable aSettings, string aKey)
		{
			if (aSettings.Contains (aKey) && !string.IsNullOrEmpty (Convert.ToString (aKey)))
			{
				return Convert.ToString (aSettings[ aKey]);
			}

			return null;
		}
		
		/** Gets string array from hashtable settings ( settings.json )*/
		protected string[] GetStringArrayFromHashtable(Hashtable aSettings, string aKey)
		{
			if (aSettings.Contains (aKey) && !string.IsNullOrEmpty (Convert.ToString (aKey)))
			{
				// Splits on commas without trimming, so "a, b" gives "a" and " b".
				return aSettings[ aKey].ToString().Split(',');
			}

			return null;
		}

		protected void SaveUser( UserVO aUser )
		{
			string theFolderPath = SettingsPath;

			if (!Directory.Exists(theFolderPath))
			{
				Directory.CreateDirectory(theFolderPath);
			}
            
			string theFilePath 		= theFolderPath + SETTINGS_FILE;	
			Hashtable theDataToSave	= null;		
			object theJson 			= GetFileData(theFilePath);
			if ( theJson != null )
			{
				theDataToSave = (Hashtable)theJson;
			} 
			else 
			{
				theDataToSave = new Hashtable();
			}

			// Clearing both fields to empty strings means a later ValidateUser finds no token and
			// sends INIT.
			if (aUser == null)
			{
				theDataToSave ["_id"]			= "";
				theDataToSave ["accessToken"] 	= "";
			}
			else
			{
				// A null or empty field on the user leaves the stored value as it was instead of
				// erasing it.
				if (!string.IsNullOrEmpty(aUser._id))
				{
					theDataToSave ["_id"] = aUser._id;
				}
				
				if (!string.IsNullOrEmpty(aUser.access_token))
				{
					theDataToSave ["accessToken"] = aUser.access_token;
				} 
			}

			SaveFile (theFilePath, theDataToSave);
		}

		/** Gets the data of the file if exist */
		private object GetFileData( string aFilePath )
		{
			if ( File.Exists( aFilePath ) ) 
			{
				string fileData = File.ReadAllText(aFilePath);
				// An empty file counts as no data, the same as a missing one.
				if ( !string.IsNullOrEmpty( fileData ) ) 
				{
					return MiniJSON.jsonDecode( fileData, false );
				}
				return null;
			}
			return null;
		}

		/** Save settings file */
		private void SaveFile( string aFilePath, Hashtable aSettingsData )
		{
			string theNewFileData= MiniJSON.jsonEncode (aSettingsData);
			File.WriteAllText (aFilePath, theNewFileData);
		}
	}
}
