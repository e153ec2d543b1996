/*
 * Runs the session selection flow across separate notifications, each handled by a new command
 * instance, so the proxies are the only state shared between steps. A selection request shows the
 * activity indicator and asks ReviewManagementProxy for the session. When the current session
 * changes, annotations are rebuilt and the session's files are mapped to URLs for
 * AssetBundlesProxy to load, with the json file as the manifest. Once the manifest has loaded,
 * CheckProgress loads unloaded bundles one at a time, calling itself again after each one. When
 * all bundles are loaded, it sets the Review state and asks for the bike update. When the bike
 * model has loaded, the first session item is selected and the indicator is hidden. Errors take
 * the same final step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.ReviewTool.Model.Enums;
using Lorneren.ReviewTool.Model.Proxies;
using Lorneren.ReviewTool.Model.VO;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace Lorneren.ReviewTool.Controller.Commands
{
	public class SelectSessionCommand : SimpleCommand
    {
		override public void Execute(INotification aNotification)
		{
			Debug.LogWarning("SelectSessionCommand -> " + aNotification.Name);

            base.Execute(aNotification);

			switch (aNotification.Name)
            {
                case "ReviewTool.RequestSelectSession":
                    {
                        // The body is read with an as-cast, so a body that is not a string passes
                        // a null id.
                        HandleSelectedSession(aNotification.Body as string);
                    }
                    break;
                case "ReviewTool.SelectedSessionChanged":
                    {
                        HandleCurrentSessionChanged(aNotification.Body as Session);
                    }
                    break;
                case "AssetManifestLoaded":
                    {
                        HandleManifestLoaded();
                    }
                    break;
                case "ReviewTool.BikeModelLoaded":
                    {
                        HandleBikeModelLoaded();
                    }
                    break;
                case "ReviewTool.SelectedSessionUpdated":
                    {
                        HandleCurrentSessionUpdated(aNotification.Body as Session);
                    }
                    break;
                default:
                    {

                    }
                    break;
            }
		}

        #region Session Handlers
        private void HandleSelectedSession(string aSessionId)
        {
            // The key "SelectSessionCommand" pairs with the hide sent in HandleBikeModelLoaded,
            // which runs on BikeModelLoaded or through HandleError.
            SendNotification("ShowActivityIndicator", "SelectSessionCommand");
            ReviewManagementProxy lReviewManagementProxy = Facade.RetrieveProxy("ReviewManagementProxy") as ReviewManagementProxy;
            lReviewManagementProxy.GetSessionById(aSessionId);
        }

        private void HandleCurrentSessionUpdated(Session aSession)
        {
            // An update only rebuilds the annotations; assets are not reloaded.
            ParseAnnotations(aSession);
        }

        private void HandleCurrentSessionChanged(Session aSession)
        {
            ParseAnnotations(aSession);

            if (aSession != null && aSession.data != null && aSession.data.files != null)
            {
                ReviewManagementProxy lReviewManagementProxy = Facade.RetrieveProxy("ReviewManagementProxy") as ReviewManagementProxy;
                // ServerUrl is read from the type, while FileToken comes from the registered proxy
                // instance.
                string lBaseUrl = ReviewManagementProxy.ServerUrl;
                string lFileToken = lReviewManagementProxy.FileToken;

                AssetBundlesProxy lAssetBundlesProxy = (AssetBundlesProxy)Facade.RetrieveProxy("LoadAssetBundlesProxy");

                string manifestFileUrl = null;
                Dictionary<string, string> _FileUrlDictionary = new Dictionary<string, string>();

                foreach (SessionFileVO file in aSession.data.files)
				{
                    // Plain concatenation with no separator added: base B, path P and token T give
                    // B+P+T, so the base or the path must already carry the slash.
                    string lURL = lBaseUrl + file.filePath + lFileToken;

					// Dictionary.Add throws on a second file with the same fileName, which ends
					// the handler before any manifest is loaded.
					_FileUrlDictionary.Add(file.fileName, lURL);

                    // When several files have the json type, the last one in the list becomes the
                    // manifest.
                    if (file.fileType == "json")
                    {
                        manifestFileUrl = lURL;
                    }
				}

                if (string.IsNullOrEmpty(manifestFileUrl))
                {
                    HandleError("No manifest file added to session!");

                    return;
                }

                // Clearing before loading keeps manifests from a previously selected session out
                // of the new load.
                lAssetBundlesProxy.ClearManifests();
                lAssetBundlesProxy.LoadManifests(manifestFileUrl, _FileUrlDictionary);
            }
            else
            {
                HandleError("Session is null or does not have any files!");
            }
        }

		/// <summary>
		/// Besides logging, this switches to the Review state and runs the bike-loaded step, so the
		/// first session item is selected and the indicator is hidden, even though nothing was
		/// loaded.
		/// </summary>
		private void HandleError (string aError)
		{
            Debug.LogError(aError);
            SendNotification("ReviewTool.SetApplicationState", ApplicationState.Review);
            HandleBikeModelLoaded();
        }
        #endregion

        #region Bike Management
        private void HandleManifestLoaded()
        {
            CheckProgress();
        }

        private void CheckProgress()
        {
            AssetBundlesProxy _AssetBundlesProxy = (AssetBundlesProxy)Facade.RetrieveProxy("LoadAssetBundlesProxy");

            // With an empty list, the loop does not run, lBikeModelName stays null and nothing is
            // sent.
            List<Core.Model.Proxies.Loading.AssetFileManifestVO> manifest = _AssetBundlesProxy.GetAssetFiles();
            bool lLoadCompleted = true;
            string lBikeModelName = null;

            foreach (Core.Model.Proxies.Loading.AssetFileManifestVO theAsset in manifest)
            {
                // Overwritten on every pass, so when all bundles are loaded it holds the name of
                // the last bundle in the list.
                lBikeModelName = theAsset.AssetBundleName;

                // Only the first unloaded bundle is requested; the return below stops the scan
                // until its completion callback calls CheckProgress again.
                if(theAsset.Loaded == false)
                {
                    lLoadCompleted = false;

                    // Each callback set captures its own progress value. The completion callback
                    // checks it, so the next CheckProgress runs only if the last progress report
                    // reached 1.0.
                    float theProgress = 0.0f;

                    _AssetBundlesProxy.GetAsset(theAsset.AssetBundleName, ()=>
						{
                            // Unity's asset bundle cache is emptied each time a bundle finishes.
                            UnityEngine.Caching.ClearCache();

                            if(theProgress >= 1.0f)
							{
							    CheckProgress();
							}
                        }, (Exception exception) =>
                        {
                            // A failed download goes through HandleError, which sets review state
                            // and hides the indicator. No further CheckProgress runs.
                            HandleError("Error Downloading: " + theAsset.AssetBundleName);
                        }, (float progress) =>
                        {
                            theProgress = progress;

                            Debug.Log("progress: " + theProgress);

                            // Every progress report is forwarded as DataLoadedProgress, with a
                            // value from 0 to 1, so the loading view can follow the download.
                            SendNotification("DataLoadedProgress", theProgress);
                        }
                    );

                    return;
                }
            }

            // Example: with three bundles all marked Loaded, this sends the Review state and then
            // RequestUpdateBike with the third bundle's name.
            if(lLoadCompleted && lBikeModelName != null)
			{
                SendNotification("ReviewTool.SetApplicationState", ApplicationState.Review);
                SendNotification("ReviewTool.RequestUpdateBike", lBikeModelName);

            }
        }

        private void HandleBikeModelLoaded()
        {
            ReviewManagementProxy _ReviewManagementProxy = Facade.RetrieveProxy("ReviewManagementProxy") as ReviewManagementProxy;

            Session lCurrentSession = _ReviewManagementProxy.CurrentSession;

            // Selects the first item of the current session, or clears the selection when the
            // session has no items.
            _ReviewManagementProxy.CurrentSessionItem = (lCurrentSession.sessionItems != null && lCurrentSession.sessionItems.Count > 0) ? lCurrentSession.sessionItems.First() : null;

            SendNotification("HideActivityIndicator", "SelectSessionCommand");

        }

        private void ParseAnnotations(Session aSession)
        {
            // With a null session or null item list, the existing annotations are kept and no
            // AnnotationListUpdated is sent.
            if(aSession != null && aSession.sessionItems != null)
            {
                AnnotationsProxy _AnnotationsProxy = Facade.RetrieveProxy("AnnotationsProxy") as AnnotationsProxy;

                ReviewManagementProxy _ReviewManagementProxy = (ReviewManagementProxy)Facade.RetrieveProxy("ReviewManagementProxy");

                // The list is cleared first, so annotations from the previous session do not
                // remain.
                _AnnotationsProxy.RemoveAllAnnotations();

                foreach(SessionItem lSessionItem in aSession.sessionItems)
                {
                    foreach(SessionItemStatusVO lSessionItemStatus in lSessionItem.status)
                    {
                        // Whether a status counts as an annotation depends on both its status
                        // value and whether the current user is external.
                        if(SessionStatus.SessionItemHasAnnotation(lSessionItemStatus.status, _ReviewManagementProxy.IsUserExternal()))
                        {
                            AnnotationVO _Annotation = _ReviewManagementProxy.ConvertStatusToAnnotation(lSessionItemStatus);
                            // Statuses that the proxy cannot convert are skipped.
                            if(_Annotation != null)
                            {
                                _AnnotationsProxy.AddAnnotation(_Annotation);
                            }
                        }
                    }
                }

                SendNotification("ReviewTool.AnnotationListUpdated");
            }
        }
        #endregion
    }
}
