/*
 * Describes a user account and a list of users. Every UserVO constructor sets all six fields and
 * uses empty strings and an empty role array where no value is given. Only the six-argument form
 * can therefore introduce nulls.
 */
using System;
using UnityEngine;
using PureMVC.Interfaces;
using Lorneren.Core.Model.VO;
using Lorneren.ReviewTool.Model.Enums;

namespace Lorneren.ReviewTool.Model.VO
{
	[System.Serializable]
	public class UserVO
	{
		public string _id = string.Empty;
        public string fullName = string.Empty;
        public string email = string.Empty;
        public string password = string.Empty;
        /// <summary>
        /// SessionItem.GetSessionItemStatusByUserRole matches these element by element, so role
        /// names must match exactly.
        /// </summary>
        public string[] role = new String[0];
        public string access_token = string.Empty;
        
        public UserVO()
		{
			_id 			= string.Empty;
            fullName		= string.Empty;
			email 			= string.Empty;
			password 		= string.Empty;
			role 		    = new string[0] ;
			access_token 	= string.Empty;
		}

        /// <summary>
        /// Fills in only the credentials; the id, name, roles and token start empty.
        /// </summary>
        public UserVO(string aEmail, string aPassword)
        {
            email = aEmail;
            password = aPassword;
            _id = string.Empty;
            fullName = string.Empty;
            role = new string[0];
            access_token = string.Empty;
        }

        public UserVO (string aID, string aFullName, string aEmail, string aPassword, string[] aRole, string aAccessToken)
		{
			_id 			= aID;
            fullName 		= aFullName;
			email 			= aEmail;
			password 		= aPassword;
			role 			= aRole;
			access_token 	= aAccessToken;
		}
	}

	[System.Serializable]
	public class UsersListVO : APIResultVO
	{
		/// <summary>
		/// Empty by default, but the constructor stores its argument as given, so a null argument
		/// leaves users null.
		/// </summary>
		public UserVO[] users = new UserVO[0];

		public UsersListVO(UserVO[] users)
		{
			this.users = users;
		}
	}
}
