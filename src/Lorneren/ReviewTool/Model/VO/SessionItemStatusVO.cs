/*
 * Data shapes for one status entry on a session item. SessionItemStatusVO carries the status text,
 * comment and creator, and points to a SessionItemStatusDataVO that holds file records and a
 * camera pose. Two file classes with the same four string fields exist side by side. Every class
 * uses public fields and the Serializable attribute, so Unity's serializer can read and write
 * them.
 */
using System;
using System.Linq;
using UnityEngine;
using PureMVC.Interfaces;
using Lorneren.Core.Model.VO;
using Lorneren.ReviewTool.Model.Enums;

namespace Lorneren.ReviewTool.Model.VO
{
    [System.Serializable]
    public class SessionItemStatusFileVO
    {
        public string fileName = string.Empty;
        public string fileType = string.Empty;
        public string filePath = string.Empty;
        /// <summary>
        /// Holds the file's data reference; the constructors' data argument is stored here.
        /// </summary>
        public string dataUrl = string.Empty;

        public SessionItemStatusFileVO()
        {
            fileName = string.Empty;
            fileType = string.Empty;
            filePath = string.Empty;
            dataUrl = string.Empty;
        }

        public SessionItemStatusFileVO(string fileName, string filetype, string filePath, string data)
        {
            this.fileName = fileName;
            this.fileType = filetype;
            this.filePath = filePath;
            this.dataUrl = data;
        }
    }

    [System.Serializable]
    public class SessionItemStatusFilePostVO
    {
        public string fileName = string.Empty;
        public string fileType = string.Empty;
        public string filePath = string.Empty;
        public string dataUrl = string.Empty;

        public SessionItemStatusFilePostVO()
        {
            fileName = string.Empty;
            fileType = string.Empty;
            filePath = string.Empty;
            dataUrl = string.Empty;
        }

        public SessionItemStatusFilePostVO(string fileName, string filetype, string filePath, string data)
        {
            this.fileName = fileName;
            this.fileType = filetype;
            this.filePath = filePath;
            this.dataUrl = data;
        }
    }

    [System.Serializable]
    public class SessionItemStatusCameraDataVO
    {
        /// <summary>
        /// Float arrays that are null by default. No length is enforced here, so readers must check
        /// an array before indexing it.
        /// </summary>
        public float[] position;
        public float[] rotation;

        public SessionItemStatusCameraDataVO()
        {
            position = null;
            rotation = null;
        }

        public SessionItemStatusCameraDataVO(float[] aPosition, float[] aRotation)
        {
            position = aPosition;
            rotation = aRotation;
        }
    }

    [System.Serializable]
    public class SessionItemStatusDataVO
    {
        /// <summary>
        /// Both members are null after the parameterless constructor, and the two-argument
        /// constructor stores whatever it is given.
        /// </summary>
        public SessionItemStatusFileVO[] files;
        public SessionItemStatusCameraDataVO camera;

        public SessionItemStatusDataVO()
        {
            files = null;
            camera = null;
        }

        public SessionItemStatusDataVO(SessionItemStatusFileVO[] files, SessionItemStatusCameraDataVO camera)
        {
            this.files = files;
            this.camera = camera;
        }
    }

    [System.Serializable]
    public class SessionItemStatusVO
    {
        public string _id = string.Empty; //VOs returned from api have this id
        public string siid = string.Empty;
        /// <summary>
        /// Neither constructor sets this, so it stays null unless assigned.
        /// SessionItem.GetSessionItemStatusByUserRole reads its role array.
        /// </summary>
        public UserVO creator = null;
        public string comment = string.Empty;
        public SessionItemStatusDataVO data = null;
        public string status = string.Empty;
        /// <summary>
        /// Timestamps are kept as raw strings, and nothing in this class parses them.
        /// </summary>
        public string createdAt;
        public string updatedAt;
        public bool closed = false;

        public SessionItemStatusVO()
        {
        }

        /*
         * Constructor for posting data,
         * aId is empty for posting, so the id stays an empty string
         */
        public SessionItemStatusVO(string aId, string aSiid, string aComment, SessionItemStatusDataVO aData, string aStatus)
        {
            // A null id also leaves _id at its empty initializer value rather than null.
            if (!string.IsNullOrEmpty(aId))
                _id = aId;

            siid = aSiid;
            comment = aComment;
            data = aData;
            status = aStatus;
        }
    }
}
