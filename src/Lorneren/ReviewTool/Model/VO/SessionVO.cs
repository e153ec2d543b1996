/*
 * Converts a string-dated SessionVO into the Session model, parsing its dates and turning every
 * SessionItemVO into a SessionItem. Session also counts reviewed items and items that are not
 * closed. Both counts read each item's raw latest status, before any review-status mapping. User,
 * status and data fields are copied by reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PureMVC.Interfaces;
using Lorneren.Core.Model.VO;
using Lorneren.ReviewTool.Model.Utils;
using Lorneren.ReviewTool.Model.Enums;

namespace Lorneren.ReviewTool.Model.VO
{
	[System.Serializable]
	public class Session
	{
		public string _id = string.Empty;
		public string title = string.Empty;
		public string description = string.Empty;
		public UserVO creator = null;

        public UserVO artist = null;
        public UserVO reviewer = null;
        public UserVO approver = null;
        public string status = string.Empty;
		public SessionDataVO data;
        public DateTime createdAt = DateTime.Now;
        public DateTime updatedAt = DateTime.Now;
        /// <summary>
        /// Null after the parameterless constructor. Both counting methods iterate this list, so
        /// they need a Session built from a SessionVO or a list assigned first.
        /// </summary>
        public List<SessionItem> sessionItems = null;


        public Session()
		{
		}

        /// <summary>
        /// Throws if aSessionVO.sessionItems is null, because the loop does not check it; an empty
        /// array gives an empty list.
        /// </summary>
        public Session(SessionVO aSessionVO)
        {
            _id = aSessionVO._id;
            title = aSessionVO.title;
            description = aSessionVO.description;
            creator = aSessionVO.creator;
            artist = aSessionVO.artist;
            reviewer = aSessionVO.reviewer;
            approver = aSessionVO.approver;
            status = aSessionVO.status;
            data = aSessionVO.data;
            createdAt = FormatUtils.DateStringToDate(aSessionVO.createdAt);
            updatedAt = FormatUtils.DateStringToDate(aSessionVO.updatedAt);

            sessionItems = new List<SessionItem>();
            foreach (var item in aSessionVO.sessionItems)
            {
                sessionItems.Add(new SessionItem(item));
            }
        }

        public int GetReviewedItemCount()
        {
            int total = 0;
            foreach (var item in sessionItems)
            {
                // Passing false gives the raw status, so SessionStatus.SessionItemIsReviewed sees
                // the stored value; an item with no statuses is checked as New.
                if (SessionStatus.SessionItemIsReviewed(item.GetSessionItemStatus(false)))
                    total++;
            }

            return total;
        }

        public int GetTotalSessionItems()
        {
            int total = 0;
            foreach (var item in sessionItems)
            {
                // Counts every item whose latest raw status is not exactly Closed, including items
                // with no statuses, which report New. Items whose latest statuses are Closed,
                // none, and another value give a total of 2.
                if (item.GetSessionItemStatus(false) != "Closed")
                    total++;
            }

            return total;
        }
    }

    [System.Serializable]
	public class SessionVO
	{
        public string _id = string.Empty;
        public string title = string.Empty;
        public string description = string.Empty;
        public UserVO creator = null;

        public UserVO artist = null;
        public UserVO reviewer = null;
        public UserVO approver = null;
        public string status = string.Empty;
        public SessionDataVO data;
        public string createdAt;
        public string updatedAt;
        public SessionItemVO[] sessionItems;
    }
}
