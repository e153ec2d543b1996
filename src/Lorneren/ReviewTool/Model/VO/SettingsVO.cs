/*
 * Holds a set of PublicationVO entries with a last-modified date, which stays a string and is not
 * parsed here; the class has no parameterless constructor.
 */
using System;
using UnityEngine;
using PureMVC.Interfaces;
using Lorneren.Core.Model.VO;
using Lorneren.ReviewTool.Model.Enums;

namespace Lorneren.ReviewTool.Model.VO
{
    [System.Serializable]
    public class SettingsVO
    {
        public string lastModDate = string.Empty;
        public PublicationVO[] publications;
        public SettingsVO(string lastModDate, PublicationVO[] publications)
        {
            this.lastModDate = lastModDate;
            this.publications = publications;
        }
    }
}
