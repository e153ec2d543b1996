/*
 * Caches one loaded bike model per asset bundle and shows whichever cached model a request names.
 * AddModel stores each model under the base class's current bundle name, hides it and records its
 * direct children as switchable parts. UpdateBike activates the named bundle's model, shows only
 * the children whose names are in the part list, and hides every other model. It reports the
 * outcome through OnModelReady.
 */
using Lorneren.Bikes.View.Components;
using Lorneren.RenderServer.Configuration;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.RenderServer.View.Components
{
    public class ModelRenderController : ModelController
    {
        #region Protected VO

        protected class ModelRenderVO
        {
            public String BundleName;
            public String ModelName;
            public GameObject ModelObject;
            /// <summary>
            /// Direct children of the model object, switched on or off by matching their names.
            /// </summary>
            public List<GameObject> Prefabs = new List<GameObject>();
        }

        #endregion

        #region Public delegates + events

        public delegate void ModelReadyHandler(Boolean isReady);
        /// <summary>
        /// Receives true after a successful update and false when the bundle is not cached.
        /// </summary>
        public ModelReadyHandler OnModelReady;

        #endregion

        #region Protected and private vars

        protected Dictionary<String, ModelRenderVO> _Models = new Dictionary<string, ModelRenderVO>();
        
        #endregion

        #region Constructor
        
        public ModelRenderController() 
        {
            _EnabledWaitLoading = false;
        }
        
        #endregion

        #region Public methods

        public List<String> GetCachedBundleNames()
        {
            List<String> names = new List<String>();
            foreach (KeyValuePair<String, ModelRenderVO> item in _Models) {
                names.Add(item.Key);
            }
            return names;
        }

        public override void UpdateBike(String aBundleName, List<String> aParts)
        {
            if (!_Models.ContainsKey(aBundleName)) {
                Debug.LogWarning("model not cached: " + aBundleName);
                // For an unknown bundle nothing changes on screen and listeners receive false.
                OnModelReady?.Invoke(false);
                return;
            }

            ModelRenderVO renderVO = _Models[aBundleName];

            _CurrentModel = renderVO.ModelName;

            foreach (GameObject obj in renderVO.Prefabs) {
                // Example: parts ["Frame", "Wheel"] with children Frame, Saddle and Wheel leaves
                // Frame and Wheel active and Saddle hidden. Matching is exact and case-sensitive.
                obj.SetActive( aParts.Contains(obj.name) );
            }

            foreach (KeyValuePair<String, ModelRenderVO> item in _Models) {
                // Only the requested bundle's model stays active; all others are hidden.
                item.Value.ModelObject.SetActive(item.Key == aBundleName);
            }

            OnModelReady?.Invoke(true);
        }

        #endregion

        #region Private and protected methods

        protected override void AddModel(GameObject aBike)
        {
            String theBundleName = _CurrentBundle != null ? _CurrentBundle.name : null;

            if (theBundleName == null) {
                Debug.LogWarning("Bundle cannot be NULL!");
                return;
            }

            // A second model for a bundle that is already cached is destroyed; the cached one is
            // kept.
            if (_Models.ContainsKey(theBundleName)) {
                Debug.LogWarning("theBundleName already added: " + theBundleName);
                Destroy(aBike);
                return;
            }

            // worldPositionStays is false, so the model keeps its local transform values under the
            // container. Its rotation is then reset to zero.
            if (ModelContainer != null) aBike.transform.SetParent(ModelContainer.transform, false);
            aBike.transform.localEulerAngles = new Vector3(0, 0, 0);

            ModelRenderVO vo = new ModelRenderVO();
            vo.ModelName = aBike.name;
            vo.BundleName = theBundleName;
            vo.ModelObject = aBike;
            vo.Prefabs = new List<GameObject>();

            // Only first-level children become parts; deeper objects follow their parent.
            for (int i = 0; i < aBike.transform.childCount; i++) {
                Transform prefabTransform = aBike.transform.GetChild(i);
                if (prefabTransform != null) {
                    vo.Prefabs.Add(prefabTransform.gameObject); 
                }
            }

            _Models.Add(theBundleName, vo);
            // The model stays hidden until UpdateBike selects its bundle.
            aBike.SetActive(false);
        }
        
        #endregion
    }
}
