/*
 * Keeps one bike model at a time, loaded from Resources or from an AssetBundle, under a container
 * object placed below the scene's "Bike" object. Both loaders wait before instantiating, pass any
 * result to the protected AddModel(GameObject), and then raise OnModelLoaded. That AddModel
 * replaces the current instance unless the names match. Once a model is in place, UpdateBike
 * switches its direct children on or off by name, and ClearModel destroys the instance and unloads
 * the bundle. A shadow plane found by name in OnEnable is shown and hidden along with the model.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Networking;

namespace Lorneren.Bikes.View.Components {
    public class ModelController : MonoBehaviour {
        /// <summary>
        /// When true, LoadFromBundle waits one second before instantiating; when false it only
        /// waits for the end of the frame.
        /// </summary>
        protected bool _EnabledWaitLoading = true;

        /// <summary>
        /// Fires when the model has been loaded and swapped
        /// </summary>
        public ModelLoadHandler OnModelLoaded;
        /// <summary>
        /// Assign this list with all the Bike's variations
        /// </summary>
        public List<GameObject> DefaultModels;

        /// <summary>
        /// The bike currently shown; it is null until a load finishes and again after ClearModel.
        /// </summary>
        GameObject _BikeInstance;
        GameObject _ModelContainer;
        protected string _CurrentModel;
        /// <summary>
        /// Set by AddModel(AssetBundle) for LoadFromBundle to read, and unloaded by ClearModel.
        /// </summary>
        protected AssetBundle _CurrentBundle;
        protected GameObject shadowPlane;

        public GameObject BikeInstance {
            get {
                return _BikeInstance;
            }
        }
        public GameObject ModelContainer {
            get {
				// Resolved lazily. Without an active "Bike" object this returns null and tries
				// again on the next access. Otherwise an active "BikeModelPrefab" object is reused
				// or a new one is created, then parented under "Bike" with unit scale.
				if (_ModelContainer == null)
				{
					var bikeRootContainer = GameObject.Find("Bike");
					if (bikeRootContainer != null)
					{
        				_ModelContainer = GameObject.Find("BikeModelPrefab");
						if (_ModelContainer == null)
						{
							_ModelContainer = new GameObject();
						}
						_ModelContainer.name = "BikeModelPrefab";
						_ModelContainer.transform.SetParent(bikeRootContainer.transform);
						_ModelContainer.transform.rotation = new Quaternion();
						_ModelContainer.transform.localScale = new Vector3(1, 1, 1);
					}
				}
				return _ModelContainer;
			}
        }
        public string CurrentModel {
            get {
                return _CurrentModel;
            }
        }

        protected void OnEnable() {
            // Looked up once by name. GameObject.Find sees only active objects, so if the plane is
            // inactive or absent the field stays null and the lookup repeats on the next enable.
            if (!shadowPlane) {
                shadowPlane = GameObject.Find("AfricaTwin_baseplane");
            }
        }

        public void SetShadowPlaneRenderQueue(int rq) {
             // Needs the plane to have been found and to have a Renderer. Renderer.material gives
             // this renderer its own material instance, so the change affects only this plane.
             shadowPlane.GetComponent<Renderer>().material.renderQueue = rq;
        }

        /// <summary>
        /// Parts are assembled checking if current model has them disabled or active
        /// if they are active, it will be visible by default
        /// </summary>
        /// <param name="model">String with the current model descriptor</param>
        /// <param name="aParts">The accessory parts defined in the controller</param>
        public virtual void UpdateBike(string model, List<string> aParts) {
            if(_BikeInstance == null) {
                Debug.LogWarning("No BikeInstance defined");
                return;
            }

            _CurrentModel = model;
            _BikeInstance.name = model;
            // The layer is applied to the whole hierarchy, including parts that are switched off
            // next.
            SetLayerRecursively(_BikeInstance, LayerMask.NameToLayer("Bike"));

            var theActiveParts = new List<string>();
            // Only direct children are matched, by exact, case-sensitive name. For bundle loads
            // these children are named after the bundle's prefab assets. Any child not listed is
            // deactivated, so an empty list hides every part.
            for (var i = 0; i < _BikeInstance.transform.childCount; i++) {
                var theChild = _BikeInstance.transform.GetChild(i);
                if (aParts.Contains(theChild.gameObject.name)) {
                    theChild.gameObject.SetActive(true);
                    theActiveParts.Add(theChild.gameObject.name);
                } else {
                    theChild.gameObject.SetActive(false);
                }
            }
        }

        void SetLayerRecursively(GameObject obj, int layer) {
            obj.layer = layer;

            foreach (Transform child in obj.transform) {
                SetLayerRecursively(child.gameObject, layer);
            }
        }

        public void Show() {

			gameObject.SetActive(true);
			if (ModelContainer != null) {
				ModelContainer.gameObject.SetActive(true);
			}

			// The shadow plane is shown only when a bike instance exists.
			if (shadowPlane && this.BikeInstance != null) {
                shadowPlane.SetActive(true);
            }
        }

        public void Hide() {
            // When this component is already inactive or disabled, nothing is hidden, not even the
            // container.
            if (isActiveAndEnabled) {
                if (ModelContainer != null) ModelContainer.gameObject.SetActive(false);
                gameObject.SetActive(false);
            } 
        }

		public void Setparent(Transform newParent)
		{
			// Moves the current bike to the given parent at local origin and unit scale; this
			// needs a loaded bike.
			_BikeInstance.transform.SetParent(newParent);
			_BikeInstance.transform.localPosition = Vector3.zero;
			_BikeInstance.transform.localScale = Vector3.one;

			// GetComponentsInChildren without arguments skips inactive objects, so renderers on
			// parts switched off by UpdateBike are not re-enabled.
			var meshRenderers = _BikeInstance.GetComponentsInChildren<MeshRenderer>().ToList();
			meshRenderers.ForEach((r) => r.enabled = true);
		}

		public void AddModel(string model) {
            // LoadFromResources waits a second before loading and another second before raising
            // OnModelLoaded.
            StartCoroutine("LoadFromResources", model);
        }

        public void AddModel(AssetBundle assetBundle) {
            // The bundle is kept in a field for LoadFromBundle to read when it runs; a second call
            // before then replaces it.
            _CurrentBundle = assetBundle;
            StartCoroutine("LoadFromBundle");
        }

        public void ClearModel() {
            if (_BikeInstance != null) {
                Destroy(_BikeInstance);
                Resources.UnloadUnusedAssets();
                _BikeInstance = null;
            }
            if (_CurrentBundle != null) {
                // Unload(true) also destroys objects already loaded from the bundle.
                _CurrentBundle.Unload(true);
                GameObject.Destroy(_CurrentBundle);
                _CurrentBundle = null;
            }
            if(shadowPlane != null) {
                shadowPlane.SetActive(false);
            }
        }

        public GameObject GetBikeByName(string model) {
            // Compares lowercased names of the container's direct children, so "Model" and "model"
            // match the same child. Returns null when nothing matches, and needs ModelContainer to
            // be non-null.
            var count = this.ModelContainer.transform.childCount;
            for (var i = 0; i < count; i++) {
                var theChild = this.ModelContainer.transform.GetChild(i);
                if (theChild.gameObject.name.ToLower() == model.ToLower()) {
                    return theChild.gameObject;
                }
            }

            return null;
        }

        protected virtual void AddModel(GameObject theBike) {
            if (_BikeInstance != null) {
                // A bike with the same name as the current one is ignored; the instance passed in
                // is not attached and, unless it is the current bike, is destroyed.
                if (_BikeInstance.name != theBike.name) {
                    // A different name replaces the current bike: the old instance is destroyed
                    // before the new one is attached.
                    Destroy(_BikeInstance);
                    Resources.UnloadUnusedAssets();
                } else {
                    if (theBike != _BikeInstance) {
                        Destroy(theBike);
                    }
                    return;
                }
            }

            _BikeInstance = theBike;
            _BikeInstance.SetActive(true);
            if (this.ModelContainer != null) {
                // worldPositionStays false keeps the instance's local position, rotation and scale
                // relative to the container; without a container it keeps its current parent.
                _BikeInstance.transform.SetParent(this.ModelContainer.transform, false);
            }
            _BikeInstance.transform.localEulerAngles = new Vector3(0, 0, 0);
            if (shadowPlane) {
                shadowPlane.SetActive(true);
            }
        }

        IEnumerator LoadFromResources(string model) {
            Debug.Log("LoadFromResources -> " + model);
            yield return new WaitForSeconds(1);

            // Model "A" loads "Models/A". If nothing is found no bike is added, but OnModelLoaded
            // still fires one second later.
            var theModel = Resources.Load<GameObject>("Models/" + model);
            if(theModel != null) {
                var theInstance = (GameObject.Instantiate(theModel)) as GameObject;
                // Naming the instance after the model string is what lets AddModel drop a second
                // load of the same model.
                theInstance.name = model;
                this.AddModel(theInstance);
            }
            
            yield return new WaitForSeconds(1);
            if (OnModelLoaded != null) {
                OnModelLoaded();
            }
        }

        IEnumerator LoadFromBundle() {
            Debug.Log("LoadFromBundle -> " + _CurrentBundle.name);
            if(_EnabledWaitLoading) {
                yield return new WaitForSeconds(1);
            } else {
                yield return new WaitForEndOfFrame();
            }

            // An empty root named after the bundle collects one instance of every GameObject
            // asset; assets that don't load as a GameObject are skipped.
            var theInstance = new GameObject(this._CurrentBundle.name);
            foreach (var assetName in _CurrentBundle.GetAllAssetNames()) {
                var theModel = _CurrentBundle.LoadAsset<GameObject>(assetName);
                if (theModel == null) {
                    continue;
                }
                var theObject = (GameObject.Instantiate(theModel)) as GameObject;
                theObject.SetActive(true);
                theObject.name = theModel.name;
                theObject.transform.SetParent(theInstance.transform);
            }

            // _CurrentModel takes the bundle name even when AddModel then discards the new root
            // because a bike of that name is already shown.
            _CurrentModel = _CurrentBundle.name;

            this.AddModel(theInstance);

            if (OnModelLoaded != null) {
                OnModelLoaded();
            }
            yield return 0;
        }
    }
}
