/*
 * Hosts the configurator's screens and shows at most one of them at a time: one list view per
 * accessory category, cloned from a template, plus the packs list, pack details and accessory
 * details views found in the scene. Callers push data in through the Show and Update methods, and
 * the ActiveScene property hides the previous view before it shows the new one. Clicks, add,
 * remove, expand and collapse events from the child views go through private handlers to the
 * public Action fields, and each is skipped when nothing is subscribed. Initialize must run before
 * Show or Hide, because both use the menu it looks up.
 */
using System;
using System.Collections.Generic;
using Alsanex.UnityLib.UI;
using UnityEngine;
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.View.Components.Configure.Packs;

namespace Lorneren.Bikes.View.Components.Configure
{
    public class ConfigurePanelView : BaseFadeTransitionBehavior
    {
        /// <summary>
        /// Prototype that CloneListView copies once per category; if it is left unassigned, the
        /// first ConfigureListView found in the scene is used.
        /// </summary>
        public ConfigureListView ListViewTemplate; 

        /// <summary>
        /// Maps a category ID to its cloned list view and is rebuilt as a whole by
        /// SetAccessoryLists; ShowAccessories and UpdateOptions only log a warning for IDs that are
        /// not in it.
        /// </summary>
        private readonly Dictionary<string, ConfigureListView> _AccessoryLists = new Dictionary<string, ConfigureListView>();
        private PacksListView _PacksList;
        private PacksDetailsView _PackDetails;
        private PacksDetailsOverlayView _PacksDetailsOverlay;
        private ConfigureDetailsView _AccessoryDetails;
        private ConfigureMenuView _ConfiguratorMenu;
        /// <summary>
        /// Backing field of ActiveScene; null means no scene view is showing.
        /// </summary>
        private ConfigureSceneView _ActiveScene;

        public Transform PanelsContainer;
        public Action<string> SelectAccessory;
        public Action<string> SelectCategory;
        public Action<string> SelectPack;
        public Action<string> SelectPackAccessory;
        public Action SelectNextPackAccessory;
        public Action SelectPreviousPackAccessory;
        public Action ClosePackDetailsOverlay;
        public Action<string> AddAccessory;   //if item is an option --> remove / only useful (and only exists) for single accessories and packs list/details 
        public Action<string> RemoveAccessory;   //if item is an option --> remove / only useful (and only exists) for single accessories and packs list/details 
        public Action<string> AddPack;        //if item is an option --> remove / only useful (and only exists) for packs list/details
        public Action<string> RemovePack;        //if item is an option --> remove / only useful (and only exists) for packs list/details
        public Action<string> ExpandItem;     // is available/unavailable / only list view
        public Action<string> CollapseItem;   // is available/unavailable / only list view

        /// <summary>
        /// Read only by Show: when false, the category menu stays hidden while the panel fades in.
        /// </summary>
        public bool IsMenuVisible { get; set; }

        public override void Show(float aDuration = 0.3f, float aStartDelay = 0)
        {
            base.Show(aDuration, aStartDelay);
            // The menu gets no start delay, even when the panel itself is delayed.
            if (IsMenuVisible)
            {
                _ConfiguratorMenu.Show(aDuration, 0);
            }            
        }

        public override void Hide(float aDuration = 0.3f, float aEndDelay = 0)
        {
            // Hiding always clears the active scene, so after the next Show no scene view appears
            // until one of the Show methods picks one.
            _ConfiguratorMenu.Hide(aDuration, 0);
            ActiveScene = null;
            base.Hide(aDuration, aEndDelay);
        }

        /// <summary>
        /// Looks up the menu, pack and detail views with FindObjectOfType, wires their events to
        /// the relay handlers and hides everything at once, ending with this panel. Each call
        /// attaches the handlers again, so a second call would make each relay fire twice.
        /// </summary>
        public void Initialize()
        {
            _ConfiguratorMenu = FindObjectOfType<ConfigureMenuView>();
            _ConfiguratorMenu.OnClick += HandleSelectCategory;
            _ConfiguratorMenu.Hide(0, 0);

            _PacksList = FindObjectOfType<PacksListView>();
            _PacksList.OnItemClick += HandleSelectPack;
            _PacksList.Hide(0, 0);
            _PackDetails = FindObjectOfType<PacksDetailsView>();
            _PackDetails.OnItemClick += HandleSelectPackAccessory;
            _PackDetails.AddItem += HandleAddPack;
            _PackDetails.RemoveItem += HandleRemovePack;
            _PackDetails.Hide(0, 0);
            _PacksDetailsOverlay = FindObjectOfType<PacksDetailsOverlayView>();
            _PacksDetailsOverlay.OnClick += HandlePacksDetailsOverlayClick;
            _PacksDetailsOverlay.Hide(0, 0);
            _AccessoryDetails = FindObjectOfType<ConfigureDetailsView>();
            _AccessoryDetails.AddItem += HandleAddAccessory;
            _AccessoryDetails.RemoveItem += HandleRemoveAccessory;
            _AccessoryDetails.Hide(0, 0);
            CheckScreenNotch();
            Hide(0,0);
        }

        /// <summary>
        /// Shifts the panel 35 units right on devices reported as notched, or to 0 otherwise, and
        /// keeps its vertical position; the component must sit on a RectTransform.
        /// </summary>
        private void CheckScreenNotch()
        {
            float theDelta = 0;
            if (DeviceUtilities.HasScreenNotch()) theDelta = 35f;

            RectTransform theTransform = transform as RectTransform;
            theTransform.anchoredPosition = new Vector2(theDelta, theTransform.anchoredPosition.y);
        }

        /// <summary>
        /// Replaces all category lists: each old list has its handlers detached and is destroyed,
        /// then one new list is cloned per ID. For IDs ["a", "b"] the dictionary ends with exactly
        /// two entries; a repeated ID makes Dictionary.Add throw.
        /// </summary>
        public void SetAccessoryLists(List<string> aCategoryIDs)
        {
            foreach (var theEntry in _AccessoryLists)
            {
                theEntry.Value.OnItemClick -= HandleSelectAccessory;
                theEntry.Value.AddItem -= HandleAddAccessory;
                theEntry.Value.RemoveItem -= HandleRemoveAccessory;
                theEntry.Value.ExpandItem -= HandleExpandItem;
                theEntry.Value.CollapseItem -= HandleCollapseItem;
                // DestroyImmediate removes the old list within this call, so it never sits in
                // PanelsContainer next to the new clones.
                DestroyImmediate(theEntry.Value.gameObject);
            }
            _AccessoryLists.Clear();
            foreach (string theId in aCategoryIDs)
            {
                _AccessoryLists.Add(theId, CloneListView(theId));
            }
        }

        /// <summary>
        /// Passes changed items to an existing category list without making it active; an unknown
        /// ID only logs a warning.
        /// </summary>
        public void UpdateOptions(string aId, List<ConfigureItem> aItems)
        {
            ConfigureListView theListview;
            if (_AccessoryLists.TryGetValue(aId, out theListview))
            {
                theListview.UpdateOptions(aItems);
            }
            else
            {
                Debug.LogWarning("No view available for " + aId);
            }
        }

        public void PopulateCategories(List<AccessoryCategoryItemVO> aItems)
        {
            _ConfiguratorMenu.Populate(aItems);
        }

        public void SetCategory(string aID)
        {
            _ConfiguratorMenu.SelectButton(aID);
        }

        public void Clear()
        {
            ActiveScene = null;
        }

        /// <summary>
        /// UpdateData is skipped when the list is already active, so repeated calls for the visible
        /// category do not rebuild it; for that list only UpdateOptions passes in new items.
        /// </summary>
        public void ShowAccessories(string aId, List<ConfigureItem> aItems)
        {
            ConfigureListView theListView;
            if (_AccessoryLists.TryGetValue(aId, out theListView))
            {
                if (ActiveScene != theListView)
                {
                    theListView.UpdateData(aItems);
                }
                ActiveScene = theListView;
            }
            else
            {
                Debug.LogWarning("No view available for " + aId);
            }
        }

        public void ShowAccessoryDetails(ConfigureItem aItem)
        {
            _AccessoryDetails.UpdateData(aItem);
            ActiveScene = _AccessoryDetails;
        }

        public void ShowPacks(List<ConfigureItem> aPacks)
        {
            _PacksList.UpdateData(aPacks);
            ActiveScene = _PacksList;
        }

        public void ShowPackDetails(ConfigureItem aPack, List<ConfigureItem> aChildren)
        {
            _PackDetails.UpdateData(aPack, aChildren);
            ActiveScene = _PackDetails;
        }

        /// <summary>
        /// The overlay is drawn over the current scene and leaves ActiveScene alone. theChangeState
        /// is true only when the overlay was hidden, so on opening the content swaps instantly, and
        /// while stepping between accessories it animates. An index of 2 and a total of 5 are shown
        /// as the texts "2" and "5", and the sprite is loaded from the Resources path
        /// "Accessories/" plus the item ID.
        /// </summary>
        public void ShowPackDetailOverlay(ConfigureItem aItem, int aIndex, int aTotalCount)
        {
            bool theChangeState = !_PacksDetailsOverlay.Visible;
            _PacksDetailsOverlay.Show();
            _PacksDetailsOverlay.ChangeData(aItem.Title, aItem.Description, aIndex.ToString(), aTotalCount.ToString(), "Accessories/" + aItem.ID, theChangeState);
        }

        public void HidePackDetailOverlay()
        {
            _PacksDetailsOverlay.Hide();
        }

        /// <summary>
        /// Switching hides the old view before it shows the new one, so at most one scene view is
        /// visible; assigning the current view again does nothing, and assigning null only hides
        /// the current one. Example: going from the packs list to pack details fades the list out
        /// and the details in.
        /// </summary>
        private ConfigureSceneView ActiveScene
        {
            get
            {
                return _ActiveScene;
            }
            set
            {
                if (_ActiveScene != value)
                {
                    if (_ActiveScene != null)
                    {
                        _ActiveScene.Hide();
                    }

                    _ActiveScene = value;
                    if (_ActiveScene != null)
                    {
                        _ActiveScene.Show();
                    }
                }
            }
        }
        
        /// <summary>
        /// Each clone is activated before Hide(0,0) so its Awake has run and cached the CanvasGroup
        /// that Hide needs. It is named after its category ID and parented without keeping its
        /// world position, so it takes on PanelsContainer's layout.
        /// </summary>
        private ConfigureListView CloneListView(string aName)
        {
            if (ListViewTemplate == null)
            {
                ListViewTemplate = FindObjectOfType<ConfigureListView>();
            }
            var theList = Instantiate(ListViewTemplate);
            theList.gameObject.SetActive(true);
            theList.gameObject.name = aName;
            theList.Hide(0,0);
            theList.OnItemClick += HandleSelectAccessory;
            theList.AddItem += HandleAddAccessory;
            theList.RemoveItem += HandleRemoveAccessory;
            theList.ExpandItem += HandleExpandItem;
            theList.CollapseItem += HandleCollapseItem;
            theList.transform.SetParent(PanelsContainer, false);
            return theList;
        }

        /// <summary>
        /// Each Handle method passes a child event on to the matching public Action and does
        /// nothing when that Action has no subscriber.
        /// </summary>
        private void HandleSelectAccessory(string aID)
        { 
            if (SelectAccessory != null)
            {
                SelectAccessory(aID);
            }
        }

        private void HandleSelectCategory(string aID)
        {
            if (SelectCategory != null)
            {
                SelectCategory(aID);
            }
        }

        private void HandleSelectPack(string aID)
        {
            if (SelectPack != null)
            {
                SelectPack(aID);
            }
        }

        private void HandleSelectPackAccessory(string aID)
        {
            if (SelectPackAccessory != null)
            {
                SelectPackAccessory(aID);
            }
        }

        private void HandleAddAccessory(string aID)
        {
            if (AddAccessory != null)
            {
                AddAccessory(aID);
            }
        }

       
        private void HandleRemoveAccessory(string aID)
        {
            if (RemoveAccessory != null)
            {
                RemoveAccessory(aID);
            }
        }

        private void HandleExpandItem(string aID)
        {
            if (ExpandItem != null)
            {
                ExpandItem(aID);
            }
        }

        private void HandleCollapseItem(string aID)
        {
            if (CollapseItem != null)
            {
                CollapseItem(aID);
            }
        }

        private void HandleAddPack(string aID)
        {
            if (AddPack != null)
            {
                AddPack(aID);
            }
        }

        private void HandleRemovePack(string aID)
        {
            if (RemovePack != null)
            {
                RemovePack(aID);
            }
        }

        /// <summary>
        /// Maps the overlay's button names Close, Left and Right to their actions; any other name
        /// is logged and ignored.
        /// </summary>
        private void HandlePacksDetailsOverlayClick(string aName)
        {
            switch(aName)
            {
                case "Close":
                    if (ClosePackDetailsOverlay != null)
                    {
                        ClosePackDetailsOverlay();
                    }
                    break;
                case "Left":
                    if (SelectPreviousPackAccessory != null)
                    {
                        SelectPreviousPackAccessory();
                    }
                    break;
                case "Right":
                    if (SelectNextPackAccessory != null)
                    {
                        SelectNextPackAccessory();
                    }
                    break;
                default:
                    Debug.LogWarning("Unknown pack details overlay button: " + aName); break;
            }
        }
    }
}
