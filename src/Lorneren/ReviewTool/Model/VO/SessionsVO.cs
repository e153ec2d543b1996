/*
 * Wraps session results together with the message field inherited from APIResultVO. SessionsListVO
 * carries an array of sessions and SessionResponseVO carries one, both still in string-dated
 * SessionVO form.
 */
using System;
using UnityEngine;
using PureMVC.Interfaces;
using Lorneren.Core.Model.VO;
using Lorneren.ReviewTool.Model.Enums;

namespace Lorneren.ReviewTool.Model.VO
{
	[System.Serializable]
	public class SessionsListVO : APIResultVO
	{
		public SessionVO[] sessions;

        public SessionsListVO(string message, SessionVO[] sessions)
        {
            this.message = message;
            this.sessions = sessions;
        }
    }

    [System.Serializable]
    public class SessionResponseVO : APIResultVO
    {
        public SessionVO session;

        public SessionResponseVO(string message, SessionVO session)
        {
            this.message = message;
            this.session = session;
        }
    }
}
