/*
 * Applies configuration edits to a bike: changing its model or colour, and adding or removing
 * packs and accessories while resolving conflicts between them. The public Try methods resolve
 * string IDs through the product data proxy. They check packs, alternates, same-type slots,
 * dependencies and kit items. Any edit that needs consent goes through TryNotification, which asks
 * the OnBikeConflict handler and goes ahead only on a yes. AddItem and RemoveItem make the actual
 * edits. Their internalizing flag marks nested edits made on behalf of another item; these skip
 * cascades and update events, so listeners hear once per user action.
 */
using Lorneren.Assets.Source.LornerenBikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.ProductData;
using Lorneren.Bikes.Model.VO;
using Lorneren.Core.Model.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lorneren.Bikes.Controller
{
	public partial class AccessoriesModel
	{
		/// <summary>
		/// The bike that every edit except TryChangeModel works on; the constructor sets it and it
		/// can be replaced later.
		/// </summary>
		public BikeVO Bike { get; set; }

		public HandleBikeItemUpdate OnBikeItemUpdate = null;
		public HandleBikeConflict OnBikeConflict = null;
		public HandleBikeColorUpdate OnBikeColorUpdate = null;
		public HandleBikeModelUpdate OnBikeModelUpdate = null;

		/// <summary>
		/// Looked up from the application facade on each access rather than cached.
		/// </summary>
		ProductDataProxy TheProductDataProxy 
		{
			get 
			{
				return (ProductDataProxy)ApplicationFacade.GetInstance().RetrieveProxy("ProductDataProxy");
			}
		}
		BikeProxy TheBikeProxy 
		{
			get 
			{
				return (BikeProxy)ApplicationFacade.GetInstance().RetrieveProxy("BikeProxy");
			}
		}
        
		public AccessoriesModel(BikeVO aBike)
        {
			Bike = aBike;        
        }

		public void TryChangeModel(string aID)
		{
			// Works on the BikeProxy's bike, not on Bike, and fires OnBikeModelUpdate only when
			// the model ID actually changes.
			if(TheBikeProxy.Bike.Model != aID)
			{
				TheBikeProxy.Bike.Model = aID;
				if (OnBikeModelUpdate != null)
					OnBikeModelUpdate();
			}
		}

		public void TryChangeColor(string aID)
		{
			// The colour is looked up for this ID within the bike's current variant; an unknown ID
			// is ignored without notice.
			var color = TheProductDataProxy.GetColor(aID, Bike.Variant.ID);
			if(color != null)
				TryChangeColor(color);
		}
		public void TryChangeColor(ColorMapVO aColor)
		{
			List<ColorMapVO> colors = TheProductDataProxy.GetColoursByVariant(Bike.Variant.ID);
			// A colour is applied only if it differs from the current one and appears in the
			// variant's colour list.
			if (Bike.Color != aColor && colors.Contains(aColor))
			{
				// Conflicts are collected first and removed afterwards, because RemoveItem edits
				// Bike.Accessories, which the loop is enumerating.
				List<BikeItemVO> colorConflicts = new List<BikeItemVO>();
				foreach (BikeItemVO accessory in Bike.Accessories)
				{
					if (!accessory.IsColourGood(aColor.ID))
						colorConflicts.Add(accessory);
				}
				// Removed with internalizing set, so dependants stay and no item events fire;
				// listeners get only the single colour update below.
				colorConflicts.ForEach(aVO => RemoveItem(aVO, true));
				Bike.Color = aColor;
				if (OnBikeColorUpdate != null)
					OnBikeColorUpdate(Bike, aColor);
			}
		}

		public void TryAddItem(string aID)
		{
			// A pack wins when an ID exists both as a pack and as an accessory; unknown IDs do
			// nothing.
			var packs = TheProductDataProxy.GetPacks("");
			var accessories = TheProductDataProxy.GetAccessories("");
			if (packs.ContainsKey(aID))
			{
				TryAddItem(packs[aID]);
				return;
			}
			if (accessories.ContainsKey(aID))
			{
				TryAddItem(accessories[aID]);
				return;
			}
		}

		public void TryAddItem(PackVO aPack)
		{
			// Swapping in a different pack needs consent; adding the current pack again just runs
			// AddItem.
			if (Bike.Pack != null && Bike.Pack != aPack)
				TryNotification(NotificationType.AddPackConflict, aPack, Bike.Pack, AddItem);
			else
				AddItem(aPack);
		}
		public void TryAddItem(AccessoryVO aAccessory)
		{
			// Items already on the bike, directly or through the current pack, are ignored.
			if (!IsAccessoryInCurrentPack(aAccessory) && !Bike.Accessories.Contains(aAccessory))
			{
				BikeItemVO conflict;
				// The type check runs only when the accessory has no alternates. With a non-empty
				// alternates list, the alternates result decides alone, even when none of the
				// alternates is fitted.
				if (!TryAccessoryAlternates(aAccessory, out conflict))
					TryAccessoryType(aAccessory, out conflict);

				if (conflict != null)
				{
					TryNotification(NotificationType.AddLinkage, aAccessory, conflict, AddItem);
					return;
				}

				// A plain accessory with exactly one child that is not yet fitted asks before
				// adding; AddItem then adds the child along with it.
				if (aAccessory.Type == BikeItemType.DEFAULT && aAccessory.Accessories != null && aAccessory.Accessories.Count == 1 && !Bike.Accessories.Contains(aAccessory.Accessories[0]))
				{
					if (aAccessory.Accessories != null && aAccessory.Accessories.Count == 1)
					{
						var child = aAccessory.Accessories[0];
						if (!Bike.Accessories.Contains(child))
						{
							TryNotification(NotificationType.AddDependency, aAccessory, aAccessory.Accessories[0], AddItem);
							return;
						}
					}
				}

				AddItem(aAccessory);
			}
		}
        
		public bool TryAccessoryAlternates(AccessoryVO aAccessory, out BikeItemVO conflict)
		{
			if (aAccessory.Alternates != null && aAccessory.Alternates.Count > 0)
			{
				// The first fitted item whose ID is listed as an alternate, or null if there is
				// none.
				conflict = Bike.Accessories.Where(item => aAccessory.Alternates.Contains(item.ID)).FirstOrDefault();
				return true;
			}
			conflict = null;
			return false;
		}

		public bool TryAccessoryType(BikeItemVO aAccessory, out BikeItemVO conflict)
		{
			switch (aAccessory.Type)
			{
				// These types can appear more than once, so they never conflict by type; DEFAULT is
				// every plain accessory of the feed, whose conflicts are its incompatible ones.
				case BikeItemType.DEFAULT:
				case BikeItemType.INTERVAL:
				case BikeItemType.SERVICE:
				case BikeItemType.PAINT:
				case BikeItemType.XKIT:
					conflict = null;
					break;
				default:
					// Every other type is a single slot, so the first fitted item of the same type
					// is the conflict.
					conflict = Bike.Accessories.Where(item => item.Type == aAccessory.Type).FirstOrDefault();
					if (conflict != null)
						return true;
					break;
			}
			return false;
		}
        
		public void TryRemoveItem(string aID)
		{
			if (TheProductDataProxy.GetPacks("").ContainsKey(aID))
			{
				TryRemoveItem(TheProductDataProxy.GetPacks("")[aID]);
				return;
			}
			if (TheProductDataProxy.GetAccessories("").ContainsKey(aID))
			{
				TryRemoveItem(TheProductDataProxy.GetAccessories("")[aID]);
				return;
			}
		}

		public void TryRemoveItem(PackVO aPack)
		{
			// Removing a pack that is not the current one does nothing.
			if (Bike.Pack == aPack)
			{
				if (Bike.Accessories.Where(aVO => !aPack.Accessories.Contains(aVO)).Where(aVO => aVO.Dependants.Count > 0).Where(aVO => aPack.Accessories.Contains(aVO)).Any())
					TryNotification(NotificationType.RemovePackConflict, Bike.Pack, null, RemoveItem);
				else
					RemoveItem(aPack);
			}
		}
		public void TryRemoveItem(AccessoryVO aAccessory)
		{
			// Order matters here. Pack members can only leave with the whole pack, so the
			// notification offers the pack rather than the accessory.
			if (IsAccessoryInCurrentPack(aAccessory))
			{
				TryNotification(NotificationType.RemoveAccessoryPackConflict, Bike.Pack, null, RemoveItem);
			}
			else if (Bike.GetKitItems().Contains(aAccessory))
			{
				TryNotification(NotificationType.RemoveKitItem, aAccessory, null, RemoveItem);
			}
			else if (Bike.Accessories.Contains(aAccessory))
			{
				// When fitted items depend on this one, the user confirms before they are removed
				// along with it.
				if (IsChildConflict(aAccessory))
				{
					TryNotification(NotificationType.RemoveChildren, aAccessory, null, RemoveItem);
					return;
				}
				RemoveItem(aAccessory);
			}
		}

		private bool IsAccessoryInCurrentPack(AccessoryVO aAccessory)
		{
			return (Bike.Pack != null && Bike.Pack.Accessories.Contains(aAccessory));
		}

		/// <summary>
		/// True when an item on the bike requires this one, so removing it removes that item too.
		/// </summary>
		private bool IsChildConflict(AccessoryVO aAccessory)
		{
			return aAccessory.Dependants.Any(aVO => Bike.Accessories.Contains(aVO));
		}


		/// <summary>
		/// With no handler set, the action runs at once. With a handler, it runs only when the
		/// callback reports yes, possibly later. The action always runs with internalizing false,
		/// so it cascades and fires update events.
		/// </summary>
		private void TryNotification<T>(NotificationType type, T accessory, BikeItemVO conflict, Action<T, bool> then) where T : BikeItemVO
		{
			if (OnBikeConflict != null)
			{
				OnBikeConflict(type, accessory, conflict, (bool yesNo) =>
				{
					if (yesNo)
						then(accessory, false);
				});
			}
			else
			{
				then(accessory, false);
			}
		}

		/// <summary>
		/// With internalizing false, the pack's accessories, or the item's dependants and children,
		/// are removed quietly and one update fires for this item. With true, only the item itself
		/// is taken off.
		/// </summary>
		private void RemoveItem(BikeItemVO aAccessory, bool internalizing = false)
		{
			if (aAccessory == null)
				return;
			switch (aAccessory.Type)
			{
				case BikeItemType.PACK:
                    if (!internalizing)
				        aAccessory.Accessories.ForEach(aVO => RemoveItem(aVO, true));
					Bike.Pack = null;
                    if (!internalizing)
					    Invalidate(aAccessory);
					return;
				default:
					// Remove reports whether the item was fitted. The cascades run either way, but
					// the logging and the update event need an actual removal.
					bool removed = Bike.Accessories.Remove(aAccessory);
					if (!internalizing && aAccessory.Dependants.Count > 0)
						aAccessory.Dependants.ForEach(aVO => RemoveItem(aVO, true));
					if (!internalizing && aAccessory.Accessories != null)
						aAccessory.Accessories.ForEach(aVO => RemoveItem(aVO, true));
					if (removed)
					{
						Debug.Log("-->Remove item : " + aAccessory.Description);
						if (!internalizing)
						{
							Debug.Log("--------->Finished Remove!");
							Invalidate(aAccessory);
						}
					}
					break;
			}
		}

		private void AddItem(string aID, bool internalizing = false)
		{
			var packs = TheProductDataProxy.GetPacks("");
			var accessories = TheProductDataProxy.GetAccessories("");
			if (packs.ContainsKey(aID))
			{
				AddItem(packs[aID]);
				return;
			}
			if (accessories.ContainsKey(aID))
			{
				AddItem(accessories[aID]);
				return;
			}
		}
		private void AddItem(BikeItemVO aAccessory, bool internalizing = false)
		{
			if (aAccessory == null)
				return;
			switch (aAccessory.Type)
			{
				case BikeItemType.PACK:
					// The old pack's accessories are cleared quietly before the new pack's are
					// added, so items shared by both packs are added back.
					if (Bike.Pack != null)
						Bike.Pack.Accessories.ForEach(aVO => RemoveItem(aVO, true));
					Bike.Pack = (PackVO)aAccessory;
					// Children are added with internalizing set. Each still passes the colour and
					// variant checks but fires no event; only the pack's single update is sent.
					aAccessory.Accessories.ForEach(aVO => AddItem(aVO, true));
					if (!internalizing)
						Invalidate(aAccessory);
					break;
				// Kit items are added when the colour allows, with no type checks and no update
				// event.
				case BikeItemType.KITITEM:
					if (aAccessory.IsColourGood(Bike.Color.ID))
					{
						Bike.Accessories.Add(aAccessory);
					}
					break;
				default:
					BikeItemVO conflict;
					// A same-type item is removed with its full cascade and its own update event.
					if (TryAccessoryType(aAccessory, out conflict))
						RemoveItem(conflict);
					if (aAccessory.Alternates != null)
					foreach (string alternatesId in aAccessory.Alternates)
					{
						AccessoryVO alternateVO = TheProductDataProxy.GetAccessory(alternatesId, "");
						// Example: adding X whose alternates list B, with B fitted and D depending
						// on B. D is removed with an event, B is removed quietly, then X is added
						// with its event.
						if (!internalizing && alternateVO != null)
						{
							alternateVO.Dependants.ForEach(aVO => RemoveItem(aVO));
							RemoveItem(alternateVO, true);
						}
					}
					if (!internalizing && aAccessory.Accessories != null)
						aAccessory.Accessories.ForEach(aVO => AddItem(aVO, true));
					// An item that fails the colour or variant check is not added, while the
					// conflict removal above has already happened. The event fires only when Add
					// reports a new entry.
					if (aAccessory.IsColourGood(Bike.Color.ID) && aAccessory.IsVariantGood(Bike.Variant.ID))
						if (Bike.Accessories.Add(aAccessory))
							if (!internalizing)
								Invalidate(aAccessory);
					break;
			}
		}

		/// <summary>
		/// Passes a single item change to OnBikeItemUpdate when a listener is set.
		/// </summary>
		private void Invalidate(BikeItemVO aItem)
		{
			if (OnBikeItemUpdate != null)
				OnBikeItemUpdate(Bike, aItem);
		}
    }
}
