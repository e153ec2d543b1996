/*
 * Keeps an in-memory list of AnnotationVO entries inside a PureMVC proxy, lets callers add
 * entries, and returns them filtered by item or session item and ordered by date. The list is
 * created in OnRegister, so every other member needs the proxy to be registered first.
 * AddAnnotation is the only path by which entries enter the list, and RemoveAllAnnotations empties
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using PureMVC.Patterns;

using System.Linq;
using Lorneren.Core.Model.VO;
using Lorneren.ReviewTool.Model.VO;

namespace Lorneren.ReviewTool.Model.Proxies
{
    public class AnnotationsProxy : Proxy
    {
        new public const string NAME = "AnnotationsProxy";
        /// <summary>
        /// Null until OnRegister runs; registering again replaces it with an empty list.
        /// </summary>
        private List<AnnotationVO> annotations;

        public string CurrentStatus
        {
            get;
            set;
        }

        public AnnotationsProxy() : base(NAME)
        {
        }

        public override void OnRegister()
        {
            base.OnRegister();
            annotations = new List<AnnotationVO>();
        }

        public List<AnnotationVO> GetAnnotationsByItemID(string itemID, bool aSortDescending = true)
        {
            // Filters on itemID and returns a new list, so sorting or editing the result never
            // touches the stored list. Because AddAnnotation refuses a second entry with the same
            // itemID, this yields zero or one element.
            return SortList(annotations.Where(value => value.itemID == itemID).ToList(), aSortDescending);
        }

        public List<AnnotationVO> GetAnnotationsBySessionItemID(string itemID, bool aSortDescending = true)
        {
            // Compares sessionItemID against the argument; AddAnnotation does not check this
            // field, so several entries may share it.
            return SortList(annotations.Where(value => value.sessionItemID == itemID).ToList(), aSortDescending);
        }

        /// <summary>
        /// OrderBy and OrderByDescending are stable, so entries with equal dates keep their
        /// insertion order; dates 1, 3, 2 come back as 3, 2, 1 by default.
        /// </summary>
        private List<AnnotationVO> SortList(List<AnnotationVO> aList, bool aSortDescending = true)
        {
            if(aSortDescending)
            {
                return aList.OrderByDescending(item => item.date).ToList();
            }
            else
            {
                return aList.OrderBy(item => item.date).ToList();
            }
        }

        public bool AddAnnotation(AnnotationVO annotationVO)
        {
            // Any stored entry with the same itemID blocks the add, and the method returns false
            // with the list unchanged; sessionItemID is not checked.
            AnnotationVO checkAnnotation = annotations.FirstOrDefault(item => item.itemID == annotationVO.itemID);
            if(checkAnnotation != null)
            {
                return false;
            }

            annotations.Add(annotationVO);
            return true;
        }

        public void RemoveAnnotation(AnnotationVO annotationVO)
        {
        }

        public void RemoveAnnotationByUUID(string UUID)
        {
        }

        public void RemoveAllAnnotationsForItemID(string itemID)
        {
        }

        public void RemoveAllAnnotations()
        {
            annotations.Clear();
        }
    }
}
