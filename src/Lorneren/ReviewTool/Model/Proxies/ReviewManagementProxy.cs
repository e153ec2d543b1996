/*
 * Wraps the review server's REST API for the review tool as a PureMVC proxy: it logs users in,
 * loads sessions and their items, posts item reviews and role assignments, and tracks which
 * session, item and status are selected. Each API call is queued as a coroutine on the application
 * behaviour. Its callback runs the raw response through ParseResponse and then sends notifications
 * or updates the selection. The access token in the held user is read by every request builder for
 * the Bearer header and by FileToken for file URLs, so the user must be set before any request
 * that needs it. The selection setters, together with UpdateCurrentSession and
 * UpdateSessionStatus, keep the session, item and cached status consistent and announce each
 * change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using Lorneren.ReviewTool.Controller.Notes;
using Lorneren.ReviewTool.Model.Enums;
using Lorneren.ReviewTool.Model.VO;
using Alsanex.UnityLib.Utilities.Parsers;
using Lorneren.ReviewTool.Model.Utils;
using Lorneren.ReviewTool.Configuration;

namespace Lorneren.ReviewTool.Model.Proxies {
	/// <summary>
	/// Proxy registered under NAME. It holds the single logged-in user and the selected session
	/// state that the rest of the tool reads through notifications or the getters below.
	/// </summary>
	public class ReviewManagementProxy : Proxy {
		public const string NAME = "ReviewManagementProxy";

		/// <summary>
		/// Query-string prefix that FileToken puts in front of the access token when building file
		/// download URLs.
		/// </summary>
		public static string API_FILE_TOKEN = "?token=";

		/// <summary>
		/// Set by ValidateUser or SignIn and cleared by LogOut; its access_token is the credential
		/// for every request and file URL.
		/// </summary>
		private UserVO _user;

		private ApplicationBehaviour _appBehaviour;

		protected List<Session> _currentSessions;
		protected Session _currentSession;
		protected SessionItem _currentSessionItem;
		/// <summary>
		/// Cached copy of the selected session's status. UpdateSessionStatus compares against it to
		/// decide whether to notify, and CanUserReview reads it instead of the session itself.
		/// </summary>
		protected string _currentSessionStatus;

		/// <summary>
		/// Yields the prefix plus the current token, or the bare prefix with no token when nobody
		/// is logged in; GetImageUrlOfFileType appends it to server file paths.
		/// </summary>
		public string FileToken { get { return API_FILE_TOKEN + ((this._user != null) ? this._user.access_token : ""); } }

		public static string ServerUrl { get { return Config.GetReviewToolAPIPath(); } }

		/// <summary>
		/// API endpoint base; every request URL in this class is this value plus a relative path
		/// such as "sessions".
		/// </summary>
		public static string ApiUrl { get { return ReviewManagementProxy.ServerUrl + "/api/"; } }

		/// <summary>
		/// Fetched lazily from the ApplicationFacade singleton on first use and then reused; its
		/// StartCoroutine runs every API request this proxy issues.
		/// </summary>
		protected ApplicationBehaviour AppBehaviour {
			get {
				if (this._appBehaviour == null) {

					ApplicationFacade theApp = ApplicationFacade.GetInstance() as ApplicationFacade;
					this._appBehaviour = theApp.AppBehavior;
				}

				return _appBehaviour;
			}
		}

		public ReviewManagementProxy() : base(NAME){
		}

		#region Account Management

		/// <summary>
		/// Restores a login from a saved token. Nothing happens for a null or empty token, or when
		/// the same token is already held.
		/// </summary>
		public void ValidateUser(String aAccessToken) {
			if( !string.IsNullOrEmpty(aAccessToken) ) {
				if (this._user != null) {
					if (this._user.access_token == aAccessToken)
						return;
				}

				// A request is started only when no user is held, so a held user with a different
				// token is left unchanged and no validation runs.
				if (this._user == null) {
					this._user = new UserVO();
					// The token is stored before the request starts so ExecuteGetRequest sends it
					// as the Bearer header that the validatetoken endpoint checks.
					this._user.access_token = aAccessToken;

					// API URL 
					string theRequestURL = ReviewManagementProxy.ApiUrl + "validatetoken";
					this.AppBehaviour.StartCoroutine(this.ExecuteGetRequest(theRequestURL, (Dictionary<string, string> aResponse) => {
						LoginResultVO theResponse = this.ParseResponse<LoginResultVO>(aResponse);

						if (theResponse != null && theResponse.user != null) {
							this._user = theResponse.user;
							// The token is put back because the user object parsed from the
							// response replaces the placeholder that held it.
							this._user.access_token = aAccessToken;

							this.SendNotification(ReviewToolNotification.LOGIN_STATUS_CHANGED, LoginState.LOGIN_SUCCESSFUL);
							this.SendNotification(ReviewToolNotification.USER_CHANGED, this._user);
						} else {
							// The user is cleared only if it still carries the token being
							// validated, so a user set by another login while the request was
							// pending survives a failed validation.
							if (this._user != null && this._user.access_token == aAccessToken) {
								this._user = null;
							}
							this.SendNotification(ReviewToolNotification.LOGIN_STATUS_CHANGED, LoginState.LOGIN_UNSUCCESSFUL);
							this.SendNotification(ReviewToolNotification.USER_CHANGED, null);
							// The null payload asks listeners to overwrite stored login data, so
							// an invalid token is not tried again on the next start.
							this.SendNotification(ReviewToolNotification.SAVE_LOGIN_DATA, null);
						}
					}));
				}
			}
		}

		/// <summary>
		/// Validates the inputs locally, reporting an empty email before an empty password, then
		/// posts them as JSON to the login endpoint. On success, the returned user and its token
		/// become the session credential.
		/// </summary>
		public void SignIn(String aEmail, String aPassword) {
			if (string.IsNullOrEmpty(aEmail)) {
				this.SendNotification(ReviewToolNotification.LOGIN_STATUS_CHANGED, LoginState.LOGIN_VALIDATION_EMPTY_EMAIL);
				return;
			}

			if (string.IsNullOrEmpty(aPassword)) {
				this.SendNotification(ReviewToolNotification.LOGIN_STATUS_CHANGED, LoginState.LOGIN_VALIDATION_EMPTY_PASSWORD);
				return;
			}

			//Format to JSON
			APIRequestLogin theLoginVO = new APIRequestLogin();
			theLoginVO.email = aEmail;
			theLoginVO.password = aPassword;

			string theFormJSON = JsonUtility.ToJson(theLoginVO);

			// API URL 
			String theRequestURL = ReviewManagementProxy.ApiUrl + "login";
			// This goes through the HttpWebRequest path, so the request runs to completion inside
			// the coroutine's first step.
			this.AppBehaviour.StartCoroutine(this.ExecuteHTTPPostRequest(theRequestURL, theFormJSON, (Dictionary<string, string> aResponse) => {
				LoginResultVO theResponse = this.ParseResponse<LoginResultVO>(aResponse);

				if (theResponse != null && theResponse.user != null) {
					this._user = theResponse.user;
					this.SendNotification(ReviewToolNotification.LOGIN_STATUS_CHANGED, LoginState.LOGIN_SUCCESSFUL);
					this.SendNotification(ReviewToolNotification.USER_CHANGED, this._user);
				} else {
					this.SendNotification(ReviewToolNotification.LOGIN_STATUS_CHANGED, LoginState.LOGIN_UNSUCCESSFUL);
				}
			}));
		}

		public void LogOut() {
			this._user = null;
		}

		public UserVO GetUser() {
			return this._user;
		}

		/// <summary>
		/// Only the reviewer and approver roles count as external. A user with no role, or any
		/// other role, is internal.
		/// </summary>
		public bool IsUserExternal() {
			string role = GetUserRole();
			if( role == UserProxy.ROLE_REVIEWER || role == UserProxy.ROLE_APPROVER )
				return true;
			return false;
		}

		/// <summary>
		/// Only the first entry of the user's role array is used; null comes back when there is no
		/// user or the array is null or empty.
		/// </summary>
		public string GetUserRole() {
			UserVO user = GetUser();
			if( user == null )
				return null;
			if( user.role == null || user.role.Length == 0 )
				return null;
			return user.role.First();
		}

		/// <summary>
		/// Requests the user list and publishes it with USER_LIST_CHANGED. A missing list sends
		/// nothing beyond what ParseResponse already reported.
		/// </summary>
		public void GetUsers() {
			if (this.IsValidUser()) {
				// API URL 
				String theRequestURL = ReviewManagementProxy.ApiUrl + "users";
				this.AppBehaviour.StartCoroutine(this.ExecuteGetRequest(theRequestURL, (Dictionary<string, string> aResponse) => {
					UsersListVO theList = this.ParseResponse<UsersListVO>(aResponse);

					if (theList != null && theList.users != null) {
						this.SendNotification(ReviewToolNotification.USER_LIST_CHANGED, theList.users);
					}
				}));
			}
		}

		#endregion

		#region Sessions Management

		/// <summary>
		/// Loads every session, wraps each in a Session, sorts the list newest first by createdAt,
		/// and publishes it through the CurrentSessions setter.
		/// </summary>
		public void GetSessions() {
			if (this.IsValidUser()) {

				// API URL 
				String theRequestURL = ReviewManagementProxy.ApiUrl + "sessions";
				this.AppBehaviour.StartCoroutine(this.ExecuteHTTPGetRequest(theRequestURL, (Dictionary<string, string> aResponse) => {
					SessionsListVO theList = this.ParseResponse<SessionsListVO>(aResponse);

					if (theList != null && theList.sessions != null) {
						List<Session> theSessions = new List<Session>();
						foreach (SessionVO theSession in theList.sessions) {
							theSessions.Add(new Session(theSession));
						}

						theSessions = theSessions.OrderByDescending((Session item) => {
							return item.createdAt;
						}).ToList();

						// A freshly built list never equals the held one, so SESSION_LIST_CHANGED
						// goes out on every successful load.
						this.CurrentSessions = theSessions;
					} else {
						this.SendNotification(ReviewToolNotification.REVIEW_MANAGER_API_ERROR, "Unable to retrieve Sessions");
					}
				}));
			}
		}

		/// <summary>
		/// Fetches the full session list and selects the session whose _id matches. If the list is
		/// missing or no entry matches, only an API error naming the id is sent and the selection
		/// stays as it was.
		/// </summary>
		public void GetSessionById(string aId) {
			if (this.IsValidUser()) {

				// API URL 
				String theRequestURL = ReviewManagementProxy.ApiUrl + "sessions";
				this.AppBehaviour.StartCoroutine(this.ExecuteHTTPGetRequest(theRequestURL, (Dictionary<string, string> aResponse) => {
					Session theSessionRetrieved = null;
					SessionsListVO theList = this.ParseResponse<SessionsListVO>(aResponse);

					if (theList != null && theList.sessions != null) {
						List<Session> theSessions = new List<Session>();
						foreach (SessionVO theSession in theList.sessions) {
							Session theSessionEntry = new Session(theSession);
							if( theSession._id == aId ) {
								theSessionRetrieved = theSessionEntry;
							}
							theSessions.Add(theSessionEntry);
						}

						if( theSessionRetrieved != null ) {
							// The list field is written directly, so no SESSION_LIST_CHANGED is
							// sent; only the selection change below notifies.
							this._currentSessions = theSessions;
							this.CurrentSession = theSessionRetrieved;
							return;
						}
					}

					this.SendNotification(ReviewToolNotification.REVIEW_MANAGER_API_ERROR, "Unable to retrieve Session by ID: " + aId);
				}));
			}
		}

		/// <summary>
		/// Posts the item's id, title and, when present, its data; a null data field is left at the
		/// form's default. SESSION_ITEM_UPDATED is sent only when the response parses with status
		/// 200.
		/// </summary>
		public void UpdateSessionItem(SessionItem aSessionItem) {
			if (this.IsValidUser()) {
				APIRequestSessionItemEdit theForm = new APIRequestSessionItemEdit();

				theForm._id = aSessionItem._id;
				theForm.title = aSessionItem.title;

				//Modify or Create values
				if( aSessionItem.data != null ) {
					theForm.data = aSessionItem.data;
				}

				//Format to JSON
				string theFormJSON = JsonUtility.ToJson(theForm);

				// API URL 
				string theRequestURL = ReviewManagementProxy.ApiUrl + "sessionitem/edit";
				this.AppBehaviour.StartCoroutine(this.ExecutePostRequest(theRequestURL, theFormJSON, (Dictionary<string, string> aResponse) => {
					APIResultVO theResult = this.ParseResponse<APIResultVO>(aResponse);

					if (theResult != null) {
						this.SendNotification(ReviewToolNotification.SESSION_ITEM_UPDATED);
					}
				}));
			}
		}

		/// <summary>
		/// Builds the review payload by hand so optional parts can be left out. The comment is
		/// added only when it is not null, and a data object only when at least one file is given.
		/// Camera position and rotation are added only when that data object already exists, so a
		/// camera sent without files is dropped.
		/// </summary>
		public void CreateSessionItemStatus(SessionItemStatusVO aSessionItemStatusVO) {
			if (this.IsValidUser()) {

				//Build Hashtables to convert to JSON
				Hashtable theForm = new Hashtable() {
					{"status", aSessionItemStatusVO.status},
				};

				if (aSessionItemStatusVO.comment != null) {
					theForm["comment"] = aSessionItemStatusVO.comment;
				}

				if (aSessionItemStatusVO.data != null && aSessionItemStatusVO.data.files != null) {
					ArrayList theFiles = new ArrayList();

					foreach (SessionItemStatusFileVO theSessionItemStatusFile in aSessionItemStatusVO.data.files) {
						Hashtable theFile = new Hashtable() {
							{"fileName", theSessionItemStatusFile.fileName},
							{"fileType", theSessionItemStatusFile.fileType},
							{"dataUrl", theSessionItemStatusFile.dataUrl}
						};

						theFiles.Add(theFile);
					}

					if (theFiles.Count > 0) {
						theForm["data"] = new Hashtable() {
							{ "files", theFiles },
						};
					}
				}

				//Add Camera
				if (aSessionItemStatusVO.data != null && aSessionItemStatusVO.data.camera != null && theForm.ContainsKey("data") ) {

					(theForm["data"] as Hashtable)["camera"] = new Hashtable() {
						{"position", aSessionItemStatusVO.data.camera.position},
						{"rotation", aSessionItemStatusVO.data.camera.rotation}
					};
				}

				//Format to JSON
				string theFormJSON = MiniJSON.jsonEncode (theForm);

				// API URL 
				string theRequestURL = ReviewManagementProxy.ApiUrl + "sessionitem/review/" + aSessionItemStatusVO.siid;
				// The item id is part of the URL path rather than the JSON body.
				this.AppBehaviour.StartCoroutine(this.ExecutePostRequest(theRequestURL, theFormJSON, (Dictionary<string, string> aResponse) => {
					SessionResponseVO theResponse = this.ParseResponse<SessionResponseVO>(aResponse);

					if (theResponse != null && theResponse.session != null) {

						// The response carries the whole session. It replaces the selection only
						// if it is the selected one, which also refreshes the selected item and
						// status.
						this.UpdateCurrentSession(theResponse.session);

						//Get Session Item Data
						SessionItemVO theSessionItemVO = theResponse.session.sessionItems.FirstOrDefault((item) => {
							return item._id == aSessionItemStatusVO.siid;
						});

						if (theSessionItemVO != null && theSessionItemVO.status != null) {
							//Get Last status created
							aSessionItemStatusVO = theSessionItemVO.status.Last();
						}

						this.SendNotification(ReviewToolNotification.SESSION_ITEM_STATUS_CREATED, aSessionItemStatusVO);
					} else {
						this.SendNotification(ReviewToolNotification.SESSION_ITEM_STATUS_CREATED, null);
					}
				}));
			}
		}

		/// <summary>
		/// Asks the server to finish the session. SESSION_FINISHED is sent whatever the parsed
		/// result, while ParseResponse still reports any error on its own.
		/// </summary>
		public void SetSessionFinished(Session aSession) {
			if (this.IsValidUser()) {
				// API URL 
				String theRequestURL = ReviewManagementProxy.ApiUrl + "session/finish/" + aSession._id;
				this.AppBehaviour.StartCoroutine(this.ExecuteHTTPGetRequest( theRequestURL, (Dictionary<string, string> aResponse) => {
					APIResultVO theResult = this.ParseResponse<APIResultVO>(aResponse);

					this.SendNotification(ReviewToolNotification.SESSION_FINISHED);
				}));
			}
		}

		/// <summary>
		/// Accepts only the approver, reviewer and artist roles and needs a non-null user and
		/// session id; otherwise it returns without a request or notification.
		/// </summary>
		public void AssignSessionUserRole(string aSessionId, UserVO aUser, string aRole) {
			if (this.IsValidUser()) {

				bool isValid = false;

				//Verify if Role is valid
				if (aRole == UserProxy.ROLE_APPROVER || aRole == UserProxy.ROLE_REVIEWER || aRole == UserProxy.ROLE_ARTIST)
					isValid = true;

				if (!isValid) {
					return;
				}

				if (aUser == null || aSessionId == null)
					return;


				//Build Hashtables to convert to JSON
				Hashtable theForm = new Hashtable() {
					{"_id", aSessionId},
					{aRole, aUser._id}
				};

				string theFormJSON = MiniJSON.jsonEncode(theForm);

				// API URL 
				string theRequestURL = ReviewManagementProxy.ApiUrl + "session/edit";
				this.AppBehaviour.StartCoroutine(this.ExecutePostRequest(theRequestURL, theFormJSON, (Dictionary<string, string> aResponse) => {
					SessionResponseVO theResponse = this.ParseResponse<SessionResponseVO>(aResponse);

					if (theResponse != null && theResponse.session != null) {
						this.UpdateCurrentSession(theResponse.session);
						this.SendNotification(ReviewToolNotification.SESSION_USER_ASSIGNED, this.CurrentSession);
					} else {
						this.SendNotification(ReviewToolNotification.SESSION_USER_ASSIGNED, null);
					}
				}));
			}
		}

		#region Current Sessions

		/// <summary>
		/// Setting null or the list already held does nothing; any other list is stored and
		/// announced with SESSION_LIST_CHANGED.
		/// </summary>
		public List<Session> CurrentSessions {
			get { return this._currentSessions; }
			set {
				if (value != null && this._currentSessions != value) {
					this._currentSessions = value;
					this.SendNotification(ReviewToolNotification.SESSION_LIST_CHANGED, value);
				}
			}
		}

		/// <summary>
		/// Null or the session already held is ignored. A new session drops the selected item,
		/// announces SELECTED_SESSION_CHANGED, then refreshes the cached status, in that order.
		/// </summary>
		public Session CurrentSession {
			get { return this._currentSession; }
			set {
				if (value != null && this._currentSession != value) {
					this._currentSession = value;
					// The previous session's item goes with it; the new session's first item, if
					// any, is selected once the session is loaded.
					this._currentSessionItem = null;

					this.SendNotification(ReviewToolNotification.SELECTED_SESSION_CHANGED, value);

					this.UpdateSessionStatus();
				}
			}
		}

		public SessionItem CurrentSessionItem {
			get { return this._currentSessionItem; }
			set {
				// Null (a session without items) always goes out, so the view drops the previous item.
				if (value == null || this._currentSessionItem != value) {
					this._currentSessionItem = value;

					this.SendNotification(ReviewToolNotification.SELECTED_SESSION_ITEM_CHANGED, value);
				}
			}
		}

		/// <summary>
		/// Reads the live status of the selected session, which can differ from the cached
		/// _currentSessionStatus that CanUserReview uses.
		/// </summary>
		public string CurrentSessionStatus { 
			get {
				if( this.CurrentSession == null )
					return null;
				return this.CurrentSession.status; 
			} 
		}

		/// <summary>
		/// Searches the selected session's items by _id, but only while an item is also selected;
		/// otherwise it returns null.
		/// </summary>
		public SessionItem GetSessionItemById(string aId) {
			if (this.CurrentSession != null && this.CurrentSessionItem != null) {
				return this.CurrentSession.sessionItems.Find(item => item._id == aId);
			}

			return null;
		}

		/// <summary>
		/// Position of the selected item in the session's list. It returns 0 when no session or
		/// item is selected, and -1 when the selected item's id is not in the list.
		/// </summary>
		public int GetCurrentSessionItemIndex() {
			if (this.CurrentSession != null && this.CurrentSessionItem != null) {
				return this.CurrentSession.sessionItems.FindIndex(item => item._id == this.CurrentSessionItem._id);
			}

			return 0;
		}

		public int GetCurrentSessionTotalItems() {
			if (this.CurrentSession != null && this.CurrentSessionItem != null) {
				return this.CurrentSession.sessionItems.Count;
			}

			return 0;
		}

		/// <summary>
		/// Steps back one item with wrap-around; with 3 items and index 0, the index becomes -1 and
		/// wraps to 2. CurrentSession must be set.
		/// </summary>
		public SessionItem GetPreviousSessionItem() {
			int theIndex = this.GetCurrentSessionItemIndex() - 1;

			if (theIndex < 0)
				theIndex = this.CurrentSession.sessionItems.Count - 1;

			return this.GetCurrentSessionItemByIndex(theIndex);
		}

		/// <summary>
		/// Same wrap-around as GetPreviousSessionItem but returns the item's _id; with no item
		/// selected, the index is 0 - 1, so the last item is used.
		/// </summary>
		public string GetPreviousSessionItemID() {
			int theIndex = this.GetCurrentSessionItemIndex() - 1;
			
			if (theIndex < 0)
				theIndex = this.CurrentSession.sessionItems.Count - 1;

			return this.GetCurrentSessionItemByIndex(theIndex)._id;
		}

		/// <summary>
		/// Steps forward with wrap-around; with 3 items and index 2, the index becomes 3 and wraps
		/// to 0. With no item selected, the base index is 0, so item 1 comes back.
		/// </summary>
		public SessionItem GetNextSessionItem() {
			int theIndex = this.GetCurrentSessionItemIndex() + 1;

			if (theIndex >= this.CurrentSession.sessionItems.Count)
				theIndex = 0;

			return this.GetCurrentSessionItemByIndex(theIndex);
		}

		public string GetNextSessionItemID() {
			int theIndex = this.GetCurrentSessionItemIndex() + 1;

			if (theIndex >= this.CurrentSession.sessionItems.Count)
				theIndex = 0;

			return this.GetCurrentSessionItemByIndex(theIndex)._id;
		}

		public SessionItemDataVO GetCurrentSessionItemData() {
			if (this.CurrentSessionItem == null || this.CurrentSessionItem.data == null) {
				return null;
			}

			return this.CurrentSessionItem.data;
		}

		/// <summary>
		/// Bounds-checked lookup that returns null for no session, no item list, or an index
		/// outside 0 to Count - 1, and logs the index and item count on each call.
		/// </summary>
		public SessionItem GetCurrentSessionItemByIndex(int aIndex) {
			Debug.Log("" + aIndex + " :: " + ((this.CurrentSession != null && this.CurrentSession.sessionItems != null) ? this.CurrentSession.sessionItems.Count : 0));
			if (this.CurrentSession == null  ||  CurrentSession.sessionItems == null  || aIndex < 0 || aIndex >= this.CurrentSession.sessionItems.Count )
				return null;
			
			return this.CurrentSession.sessionItems[aIndex];
		}


		/// <summary>
		/// True only when the session has at least one item and every item is reviewed. An item
		/// with no statuses is judged as "New", and otherwise its last status is used.
		/// </summary>
		public bool GetCurrentSessionFinished() {
			if (this.CurrentSession == null || this.CurrentSession.sessionItems == null || this.CurrentSession.sessionItems.Count == 0)
				return false;
			
			int theReviewedCount = this.CurrentSession.sessionItems.Count((SessionItem item) => 
			{
				return SessionStatus.SessionItemIsReviewed((item.status == null || item.status.Count == 0) ? "New" : item.status.Last().status);
			});

			return (this.CurrentSession.sessionItems.Count == theReviewedCount);
		}

		#endregion

		#endregion

		/// <summary>
		/// Decides from the role and the cached session status whether the user may submit a
		/// review. It is false without a user or cached status, true for any internal user, and for
		/// external users true only in the statuses listed for their role.
		/// </summary>
		public bool CanUserReview()
		{
			if (this._user != null && this._currentSessionStatus != null) {

				if (IsUserExternal()) {
					string role = GetUserRole();
					if (role == UserProxy.ROLE_APPROVER) {
						switch (this._currentSessionStatus) {
							case SessionStatus.EXT_REVIEW_APPROVED:
							case SessionStatus.EXT_REVIEW_APPROVED_WITH_CHANGES:
							case SessionStatus.EXT_REVIEW_REJECTED:
							case SessionStatus.EXT_APPROVAL_IN_PROGRESS:
								return true;
						}
						return false;
					}
					else if (role == UserProxy.ROLE_REVIEWER) {
						switch (this._currentSessionStatus) {
							case SessionStatus.EXT_REVIEW_IN_PROGRESS:
							case SessionStatus.READY_FOR_EXT_REVIEW:
							case SessionStatus.INT_APPROVED:
								return true;
						}
						return false;
					}
				}
				else {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Notifies SELECTED_SESSION_STATUS_CHANGED only when the selected session's status differs
		/// from the cached one. With no session it always clears the cache and notifies null.
		/// </summary>
		protected void UpdateSessionStatus() {
			if (this._currentSession != null) {
				if (this._currentSession.status != this._currentSessionStatus) {
					this._currentSessionStatus = this._currentSession.status;
					this.SendNotification(ReviewToolNotification.SELECTED_SESSION_STATUS_CHANGED, this._currentSessionStatus);
				}
			}

			if (this._currentSession == null) {
				this._currentSessionStatus = null;
				this.SendNotification(ReviewToolNotification.SELECTED_SESSION_STATUS_CHANGED, this._currentSessionStatus);
			}
		}

		/// <summary>
		/// Rebuilds the selected session from server data only when the ids match. The field is
		/// written directly, so the selected item is kept and SELECTED_SESSION_CHANGED is not sent.
		/// </summary>
		protected void UpdateCurrentSession(SessionVO aSession) {
			if (aSession != null && this._currentSession != null && aSession._id == this._currentSession._id) {
				this._currentSession = new Session(aSession);
				this.SendNotification(ReviewToolNotification.SELECTED_SESSION_UPDATED, this._currentSession);

				// Each rebuilt item is offered to UpdateCurrentSessionItem, so the selected item
				// is re-pointed at its copy in the new session instead of the stale object.
				foreach(SessionItem theSessionItem in this._currentSession.sessionItems) {
					this.UpdateCurrentSessionItem(theSessionItem);
				}

				//Update Session Status 
				this.UpdateSessionStatus();
			}
		}

		/// <summary>
		/// Replaces the selected item only when an item is selected and the ids match, then
		/// announces SELECTED_SESSION_ITEM_UPDATED.
		/// </summary>
		protected void UpdateCurrentSessionItem(SessionItem aSessionItem) {
			if (aSessionItem != null && this._currentSessionItem != null && aSessionItem._id == this._currentSessionItem._id) {
				this._currentSessionItem = aSessionItem;
				this.SendNotification(ReviewToolNotification.SELECTED_SESSION_ITEM_UPDATED, this._currentSessionItem);
			}
		}

		#region Help Methods

		/// <summary>
		/// Turns a response dictionary into the payload of type T. An "Error" entry is reported as
		/// an API error; otherwise the "Result" JSON is parsed and its payload returned only for
		/// status "200".
		/// </summary>
		protected T ParseResponse<T>(Dictionary<string, string> aResponse) {
			// Validate Error
			if (aResponse.ContainsKey("Error")) {
				this.SendNotification(ReviewToolNotification.REVIEW_MANAGER_API_ERROR, aResponse["Error"]);
			} else {
				APIResponseVO<T> theResult = JsonUtility.FromJson<APIResponseVO<T>>(aResponse["Result"]);
				if (theResult != null && string.IsNullOrEmpty(theResult.status) == false) {
					if (theResult.status == "200") {
						return theResult.result;
					} else if (theResult.status == "403") {
						this.SendNotification(ReviewToolNotification.REVIEW_MANAGER_ACCESS_DENIED, theResult.result);
					}
				} else {
					this.SendNotification(ReviewToolNotification.REVIEW_MANAGER_API_ERROR, (theResult != null ? theResult.result.ToString() : "Connection error with the server..."));
				}
			}

			return default(T);
		}

		/// <summary>
		/// Checks that a user with a token is held. By default it reports a not-logged-in API
		/// error, which every request method relies on before it builds its request.
		/// </summary>
		protected bool IsValidUser(bool aNotifyError = true) {
			if (this._user != null && this._user.access_token != null) {
				return true;
			} else if (aNotifyError) {
				this.SendNotification(ReviewToolNotification.REVIEW_MANAGER_API_ERROR, "User is not logged in or session is expired.");
			}

			return false;
		}

		#region ApiRequests UnityWebRequest
		/// <summary>
		/// UnityWebRequest GET with the Bearer token when a user is held. The callback is always
		/// invoked, with "Result" on success or "Error" otherwise.
		/// </summary>
		private IEnumerator ExecuteGetRequest(string aUrl, Action<Dictionary<string, string>> onSuccess) {
			using (UnityWebRequest theRequest = UnityWebRequest.Get(aUrl)) {
				if (this.GetUser() != null) {
					theRequest.SetRequestHeader("Authorization", "Bearer " + this.GetUser().access_token);
				}

				Dictionary<string, string> theResponse = new Dictionary<string, string>();

				yield return theRequest.SendWebRequest();

				while (!theRequest.isDone) {
					yield return null;
				}

				// Only 404 and 401 are treated as errors here. Any other code, including other 4xx
				// and 5xx, passes its body on as "Result" for ParseResponse to judge.
				if (theRequest != null && theRequest.isDone && theRequest.downloadHandler != null && theRequest.responseCode != 404 && theRequest.responseCode != 401) {
					theResponse.Add("ResponseCode", theRequest.responseCode.ToString());
					theResponse.Add("Result", theRequest.downloadHandler.text);
					onSuccess.Invoke(theResponse);
				} else {
					theResponse.Add("ResponseCode", theRequest.responseCode.ToString());
					theResponse.Add("Error", theRequest.error);
					onSuccess.Invoke(theResponse);
				}

			}//using results
		}

		/// <summary>
		/// UnityWebRequest POST of the JSON string as UTF-8 bytes with a JSON content type. Chunked
		/// transfer is turned off so the body goes out in one piece.
		/// </summary>
		private IEnumerator ExecutePostRequest(string aUrl, string form, Action<Dictionary<string, string>> onSuccess) {
			Debug.LogWarning("ExecutePostRequest Start");

			using (UnityWebRequest theRequest = new UnityWebRequest(aUrl, "POST")) {
				byte[] theRawData = System.Text.Encoding.UTF8.GetBytes(form);

				theRequest.uploadHandler = new UploadHandlerRaw(theRawData);
				theRequest.downloadHandler = new DownloadHandlerBuffer();

				if (this.GetUser() != null) {
					theRequest.SetRequestHeader("Authorization", "Bearer " + this.GetUser().access_token);
				}

				theRequest.SetRequestHeader("Content-Type", "application/json");
				theRequest.chunkedTransfer = false;

				yield return theRequest.SendWebRequest();

				Dictionary<string, string> theResponse = new Dictionary<string, string>();

				// Only network-level failures become "Error"; HTTP error codes still deliver their
				// body as "Result".
				if (theRequest.isNetworkError) {
					theResponse.Add("ResponseCode", Convert.ToString(theRequest.responseCode));
					theResponse.Add("Error", theRequest.error);

					onSuccess.Invoke(theResponse);
				} else {
					theResponse.Add("ResponseCode", theRequest.responseCode.ToString());
					theResponse.Add("Result", theRequest.downloadHandler.text);

					onSuccess.Invoke(theResponse);
				}
			}//using results
		}
		#endregion

		#region ApiRequests HTTP
		/// <summary>
		/// HttpWebRequest GET that runs entirely within the coroutine's first step, since
		/// GetResponse waits for the reply. Success, a non-OK status and a WebException each invoke
		/// the callback once.
		/// </summary>
		private IEnumerator ExecuteHTTPGetRequest(string aUrl, Action<Dictionary<string, string>> onSuccess) {
			// Create the request string
			Dictionary<string, string> theResponse = new Dictionary<string, string>();

			try {
				HttpWebRequest theRequest = (HttpWebRequest)WebRequest.Create(aUrl);

				//Validate if user instance
				if (this.GetUser() != null) {
					theRequest.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + this.GetUser().access_token);
				}


				theRequest.ContentType = "application/json";
				theRequest.Method = "GET";

				// A status other than 200 is reported by name under both "ResponseCode" and
				// "Error", so ParseResponse sends it as an API error.
				using (HttpWebResponse response = (HttpWebResponse)theRequest.GetResponse()) {
					if (response != null && response.StatusCode == HttpStatusCode.OK) {
						// grab the response and output to a string
						using (StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8)) {
							theResponse.Add("ResponseCode", response.StatusCode.ToString());
							theResponse.Add("Result", sr.ReadToEnd());
							onSuccess.Invoke(theResponse);
						}
					} else {
						theResponse.Add("ResponseCode", response.StatusCode.ToString());
						theResponse.Add("Error", response.StatusCode.ToString());
						onSuccess.Invoke(theResponse);
					}

					response.Close();
				}

				yield break;
			} catch (WebException theEx) {
				theResponse.Add("ResponseCode", theEx.Status.ToString());
				theResponse.Add("Error", theEx.Message);
				onSuccess.Invoke(theResponse);
			}
		}

		/// <summary>
		/// Like ExecuteHTTPGetRequest but writes the form string into the request body before
		/// reading the response.
		/// </summary>
		private IEnumerator ExecuteHTTPPostRequest(string aUrl, string aForm, Action<Dictionary<string, string>> onSuccess) {
			// Create the request string
			Dictionary<string, string> theResponse = new Dictionary<string, string>();

			try {
				HttpWebRequest theRequest = (HttpWebRequest)WebRequest.Create(aUrl);

				//Validate if user instance
				if (this.GetUser() != null) {
					theRequest.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + this.GetUser().access_token);
				}

				theRequest.ContentType = "application/json";
				theRequest.Method = "POST";

				// Write the form values into the request message
				using (StreamWriter writer = new StreamWriter(theRequest.GetRequestStream())) {
					writer.Write(aForm);
					writer.Close();
				}

				// Get response 
				using (HttpWebResponse response = (HttpWebResponse)theRequest.GetResponse()) {
					if (response != null && response.StatusCode == HttpStatusCode.OK) {
						// grab the response and output to a string
						using (StreamReader sr = new StreamReader(response.GetResponseStream())) {
							theResponse.Add("ResponseCode", response.StatusCode.ToString());
							theResponse.Add("Result", sr.ReadToEnd());
							onSuccess.Invoke(theResponse);
						}
					} else {
						theResponse.Add("ResponseCode", response.StatusCode.ToString());
						theResponse.Add("Error", response.StatusCode.ToString());
						onSuccess.Invoke(theResponse);
					}

					response.Close();
				}

				yield break;
			} catch (WebException theEx) {
				theResponse.Add("ResponseCode", theEx.Status.ToString());
				theResponse.Add("Error", theEx.Message);
				onSuccess.Invoke(theResponse);
			}
		}
		#endregion

		/// <summary>
		/// Copies each element as a string; any element that is not a string makes the cast in the
		/// loop throw InvalidCastException.
		/// </summary>
		public static String[] ParseStringArray(ArrayList aObject) {
			List<string> theList = new List<string>();

			foreach (string theItem in aObject) {
				theList.Add(theItem);
			}

			return theList.ToArray();
		}

		/// <summary>
		/// Flattens the table one level into form fields. A nested Hashtable adds its children
		/// under their own keys and drops the parent key, and deeper values are added as their
		/// ToString text.
		/// </summary>
		public WWWForm ConverToForm(Hashtable table) {
			WWWForm form = new WWWForm();
			
			foreach (DictionaryEntry item in table) {

				if (item.Value is Hashtable) {
					foreach (DictionaryEntry childItem in item.Value as Hashtable) {

						form.AddField(childItem.Key.ToString(), childItem.Value.ToString());
					}
				} else {

					form.AddField(item.Key.ToString(), item.Value.ToString());
				}
			}
	         
			return form;
		}

		#endregion

		#region CONVERT METHODS
		/// <summary>
		/// Builds an annotation from a status that SessionItemHasAnnotation accepts. It returns
		/// null when the comment or the screenshot URL is missing, and gives every call a new uuid.
		/// </summary>
		public AnnotationVO ConvertStatusToAnnotation(SessionItemStatusVO aSessionItemStatus) {
			if (aSessionItemStatus == null || (aSessionItemStatus != null && !SessionStatus.SessionItemHasAnnotation(aSessionItemStatus.status)))
				return null;

			AnnotationVO theResult = new AnnotationVO() {
				uuid = Guid.NewGuid().ToString(),

				user = aSessionItemStatus.creator.fullName,
				date = string.IsNullOrEmpty(aSessionItemStatus.createdAt) ? DateTime.Now : FormatUtils.DateStringToDate(aSessionItemStatus.createdAt),

				itemID = aSessionItemStatus._id,
				sessionItemID = aSessionItemStatus.siid,

				//Camera config
				cameraPosition = new Vector3(),
				cameraRotation = new Vector3(),
				cameraFOV = 35,

				//Images
				annotatedImage = null,
				referenceImage = null,
				annotatedImageUrl = this.GetImageUrlOfFileType(aSessionItemStatus, "screenshot"),
				referenceImageUrl = this.GetImageUrlOfFileType(aSessionItemStatus, "referenceImage"),

				//Session data Status
				comments = aSessionItemStatus.comment,
				sessionItemStatus = this.TranslateSessionStatus(aSessionItemStatus.status)
			};

			//Verify mandatory fields
			if (string.IsNullOrEmpty(theResult.comments) || string.IsNullOrEmpty(theResult.annotatedImageUrl))
				return null;

			return theResult;
		}

		/// <summary>
		/// Uses the first attached file whose fileType matches and returns the server URL plus its
		/// path plus the token query. It returns null when there is no match.
		/// </summary>
		protected String GetImageUrlOfFileType(SessionItemStatusVO aVO, string aType) {
			String theFilePath = null;

			if (aVO.data != null && aVO.data.files != null) {
				foreach (SessionItemStatusFileVO theFile in aVO.data.files) {
					if (theFile.fileType == aType) {
						theFilePath = theFile.filePath;
						break;
					}
				}
			}
			if (theFilePath != null) {
				return ReviewManagementProxy.ServerUrl + theFilePath + this.FileToken;
			} else {
				return null;
			}
		}

		/// <summary>
		/// Maps a stored status to its TRS_ value for the current user's role; any status not
		/// listed is returned unchanged.
		/// </summary>
		public String TranslateSessionStatus(string aSessionStatus) {
			string aStatus = aSessionStatus;
			
			if (IsUserExternal()) {
				switch(aSessionStatus) {
					case SessionStatus.EXT_APPROVED:
					case SessionStatus.EXT_REVIEW_APPROVED:
						aStatus = SessionStatus.TRS_APPROVED;
						break;

					case SessionStatus.EXT_APPROVED_WITH_CHANGES:
					case SessionStatus.EXT_REVIEW_APPROVED_WITH_CHANGES:
						aStatus = SessionStatus.TRS_APPROVED_WITH_CHANGES;
						break;

					case SessionStatus.EXT_REJECTED:
					case SessionStatus.EXT_REVIEW_REJECTED:
						aStatus = SessionStatus.TRS_REJECTED;
						break;
				
					// For external users an internal approval is shown as new, since their own
					// review has not started yet.
					case SessionStatus.INT_APPROVED:
						aStatus = SessionStatus.TRS_NEW;
						break;
				}
			}
			else {
				switch(aSessionStatus) {
					case SessionStatus.EXT_APPROVED:
					case SessionStatus.EXT_REVIEW_APPROVED:
					case SessionStatus.INT_APPROVED:
						aStatus = SessionStatus.TRS_APPROVED;
						break;

					case SessionStatus.EXT_APPROVED_WITH_CHANGES:
					case SessionStatus.EXT_REVIEW_APPROVED_WITH_CHANGES:
					case SessionStatus.INT_APPROVED_WITH_CHANGES:
						aStatus = SessionStatus.TRS_APPROVED_WITH_CHANGES;
						break;
					
					case SessionStatus.EXT_REJECTED:
					case SessionStatus.EXT_REVIEW_REJECTED:
					case SessionStatus.INT_REJECTED:
						aStatus = SessionStatus.TRS_REJECTED;
						break;
				}
			}

			return aStatus;
		}

		/// <summary>
		/// The reverse of TranslateSessionStatus: it turns a chosen TRS_ value into the status to
		/// store. External approvers get EXT_ values, reviewers EXT_REVIEW_ values and internal
		/// users INT_ values.
		/// </summary>
		public string TranslateSessionItemStatus(string aSessionStatus) {
			string aStatus = aSessionStatus;

			if (IsUserExternal()) {
				bool isApprover = GetUserRole() == UserProxy.ROLE_APPROVER;
				switch( aSessionStatus ) {
					case SessionStatus.TRS_APPROVED:
						aStatus = isApprover ?
							SessionStatus.EXT_APPROVED :
							SessionStatus.EXT_REVIEW_APPROVED;
						break;

					case SessionStatus.TRS_APPROVED_WITH_CHANGES:
						aStatus = isApprover ?
							SessionStatus.EXT_APPROVED_WITH_CHANGES :
							SessionStatus.EXT_REVIEW_APPROVED_WITH_CHANGES;
						break;

					case SessionStatus.TRS_REJECTED:
						aStatus = isApprover ?
							SessionStatus.EXT_REJECTED :
							SessionStatus.EXT_REVIEW_REJECTED;
						break;
				}
			}
			else
			{
				switch( aSessionStatus ) {
					case SessionStatus.TRS_APPROVED:
						aStatus = SessionStatus.INT_APPROVED;
						break;

					case SessionStatus.TRS_APPROVED_WITH_CHANGES:
						aStatus = SessionStatus.INT_APPROVED_WITH_CHANGES;
						break;

					case SessionStatus.TRS_REJECTED:
						aStatus = SessionStatus.INT_REJECTED;
						break;
				}
			}

			return aStatus;
		}

		#endregion
	}
}
