/*
 * Turns the string-dated SessionItemVO into the working SessionItem model, which has parsed
 * DateTime values and a List of statuses, and reports the status an item currently has. The status
 * list is read as chronological, so its last entry counts as the latest. The other classes
 * describe an item's view data: a camera setup with limit arrays and a model configuration. Their
 * parameterless constructors fill in empty arrays and nested defaults instead of nulls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PureMVC.Interfaces;
using Lorneren.Core.Model.VO;
using Lorneren.ReviewTool.Model.Utils;
using Lorneren.ReviewTool.Model.Enums;

namespace Lorneren.ReviewTool.Model.VO
{
	[System.Serializable]
	public class  SessionItem
	{
		public string _id = string.Empty;
		public string sid = string.Empty;
		public string title = string.Empty;
		public string description = string.Empty;
		public SessionItemDataVO data;
		/// <summary>
		/// DateTime.Now applies only to items built without a SessionItemVO; the converting
		/// constructor overwrites both dates.
		/// </summary>
		public DateTime createdAt = DateTime.Now;
        public DateTime updatedAt = DateTime.Now;
		public List<SessionItemStatusVO> status;

        public SessionItem()
		{
		}

        /// <summary>
        /// Dates go through FormatUtils.DateStringToDate, so a null string gives a default date and
        /// malformed text throws. A null status array makes the List constructor throw
        /// ArgumentNullException, and data is shared by reference.
        /// </summary>
        public SessionItem(SessionItemVO aSessionItemVO)
        {
            _id = aSessionItemVO._id;
            sid = aSessionItemVO.sid;
            title = aSessionItemVO.title;
            description = aSessionItemVO.description;
            data = aSessionItemVO.data;
            createdAt = FormatUtils.DateStringToDate(aSessionItemVO.createdAt);
            updatedAt = FormatUtils.DateStringToDate(aSessionItemVO.updatedAt);

            status = new List<SessionItemStatusVO>(aSessionItemVO.status);
        }

        /// <summary>
        /// Makes a shallow copy: data and each status entry are shared with the original, and only
        /// the status list itself is new. Adding a status to the clone leaves the original's list
        /// unchanged, while editing a shared entry affects both.
        /// </summary>
        public SessionItem Clone()
        {
            SessionItem clone = new SessionItem();
            clone._id = _id;
            clone.sid = sid;
            clone.title = title;
            clone.description = description;
            clone.data = data;
            clone.createdAt = createdAt;
            clone.updatedAt = updatedAt;
            clone.status = new List<SessionItemStatusVO>(status);

            return clone;
        }

        public string GetSessionItemStatus(bool aIsReviewStatus = true)
        {
            // Starts from New and takes the last list entry, so statuses [a, b] give b. With
            // aIsReviewStatus set, the raw value is mapped through SessionStatus.GetReviewStatus.
            // An empty or null result from either step falls back to New.
            string status = "New";
            if (this.status != null && this.status.Count > 0)
            {
                status = this.status[this.status.Count - 1].status;
            }

            if (aIsReviewStatus)
            {
                status = SessionStatus.GetReviewStatus(status);
            }

            status = string.IsNullOrEmpty(status) ? "New" : status;
            return status;
        }

        /*
         * Returns the latest SessionItem status set by a creator with the given role
         */
        public string GetSessionItemStatusByUserRole(string userRole, bool aIsReviewStatus = true)
        {
            string status = "New";
            if (this.status != null && this.status.Count > 0)
            {
                // Keeps the entries whose creator's role array contains userRole as an exact
                // element, and takes the last of them. Each entry needs a non-null creator and
                // role here, or the query throws NullReferenceException. With no match the result
                // stays New.
                SessionItemStatusVO statusVo = (from st in this.status where st.creator.role.Contains(userRole) select st).LastOrDefault();

                if(statusVo != null)
                    status = statusVo.status;
            }

            if (aIsReviewStatus)
            {
                status = SessionStatus.GetReviewStatus(status);
            }

            status = string.IsNullOrEmpty(status) ? "New" : status;
            return status;
        }
    }

    [System.Serializable]
    public class SessionItemVO
    {
        public string _id = string.Empty;
        public string sid = string.Empty;
        public string title = string.Empty;
        public string description = string.Empty;
        public SessionItemDataVO data;
        public string createdAt;
        public string updatedAt;
        public SessionItemStatusVO[] status;
    }

    [System.Serializable]
    public class SessionItemDataCameraVO
    {
        public bool locked;
        /// <summary>
        /// These arrays start empty rather than null, through both the initializers and the
        /// parameterless constructor. The full constructor stores whatever arrays it is given, null
        /// included.
        /// </summary>
        public float[] rotXLimits = new float[0];
        public float[] rotYLimits = new float[0];
        public float[] zoomLimits = new float[0];
        public float[] attitude = new float[0];
        public float[] position = new float[0];
        public float zoom;

        public SessionItemDataCameraVO()
        {
            locked = false;
            rotXLimits = new float[0];
            rotYLimits = new float[0];
            zoomLimits = new float[0];
            attitude = new float[0];
            position = new float[0];
            zoom = 0;
        }

        public SessionItemDataCameraVO(bool locked, float[] rotXLimits, float[] rotYLimits, float[] zoomLimits, float[] attitude, float[] position, float zoom)
        {
            this.locked = locked;
            this.rotXLimits = rotXLimits;
            this.rotYLimits = rotYLimits;
            this.zoomLimits = zoomLimits;
            this.attitude = attitude;
            this.position = position;
            this.zoom = zoom;
        }
    }


    [System.Serializable]
	public class SessionItemDataConfigurationVO
	{
		public string modelName = string.Empty;
        public string prefabName = string.Empty;
        /// <summary>
        /// This field has no initializer, so only the parameterless constructor guarantees an empty
        /// array.
        /// </summary>
        public string[] parts;
        public int universe = 0;

        public SessionItemDataConfigurationVO()
		{
			modelName = string.Empty;
            prefabName = string.Empty;
            parts = new string[0];
			universe = 0;
		}

        public SessionItemDataConfigurationVO(string aModelName, string aPrefabName, string[] aParts, int aUniverse = 0)
        {
            modelName = aModelName;
            prefabName = aPrefabName;
            parts = aParts;
            universe = aUniverse;
        }
    }

    [System.Serializable]
	public class SessionItemDataVO
	{
		public SessionItemDataCameraVO camera;
		public SessionItemDataConfigurationVO configuration;

        /// <summary>
        /// Builds a default camera and configuration, so a new instance has no null members until
        /// someone assigns them; the two-argument constructor does not do this.
        /// </summary>
        public SessionItemDataVO()
        {
            camera = new SessionItemDataCameraVO();
            configuration = new SessionItemDataConfigurationVO();
        }

        public SessionItemDataVO(SessionItemDataCameraVO camera, SessionItemDataConfigurationVO configuration)
        {
            this.camera = camera;
            this.configuration = configuration;
        }
	}
}
