/*
 * Pairs an HttpWebRequest with the callback that receives its result as a string-to-string
 * dictionary, so both can travel together as one state object.
 */
using UnityEngine;
using System.Net;
using System.Collections.Generic;
using System;

namespace Lorneren.ReviewTool.Model.VO
{
    [System.Serializable]
    public class RequestAsyncStateVO
    {
        public HttpWebRequest request;
        public Action<Dictionary<string, string>> onSuccess;

        public RequestAsyncStateVO(HttpWebRequest request, Action<Dictionary<string, string>> onSuccess)
        {
            this.request = request;
            this.onSuccess = onSuccess;
        }
    }
}
