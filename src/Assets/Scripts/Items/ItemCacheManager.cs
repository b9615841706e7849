using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Handles one open cache at a time. itemOwnerIndices runs parallel to currentCache.items: -1 means
/// unclaimed, anything else is an index into GameSession players.
/// </summary>
public class ItemCacheManager : MonoBehaviour
{
	public static ItemCacheManager instance;

	public ItemCache currentCache;
	public List<int> itemOwnerIndices;		// holds the index of the item's owner (player index)
	public bool itemPromptOpen;

	#region events
	public delegate void ItemCacheHandler(ItemCache itemCache);
	public event ItemCacheHandler ItemCacheOpen;
	void RaiseItemCacheOpen(ItemCache itemCache) {
		if (ItemCacheOpen != null) {
			ItemCacheOpen(itemCache);
		}
	}
	public delegate void ActionHandler();
	public event ActionHandler ItemCacheClose;
	void RaiseItemCacheClose() {
		if (ItemCacheClose != null) {
			ItemCacheClose();
		}
	}
	public delegate void IntHandler(int i);
	public delegate void ItemSelectedHandler(int itemIndex, int playerIndex);
	public event ItemSelectedHandler PlayerSelectedItem;
	void RaisePlayerSelectedItem(int itemIndex, int playerIndex) {
		if (PlayerSelectedItem != null) {
			PlayerSelectedItem(itemIndex, playerIndex);
		}
	}
	public event ItemSelectedHandler PlayerDeselectedItem;
	void RaisePlayerDeselectedItem(int itemIndex, int playerIndex) {
		if (PlayerDeselectedItem != null) {
			PlayerDeselectedItem(itemIndex, playerIndex);
		}
	}
	public event ActionHandler ItemCacheManagerDestroy;
	void RaiseItemCacheManagerDestroy() {
		if (ItemCacheManagerDestroy != null) {
			ItemCacheManagerDestroy();
		}
	}
	#endregion

	void Awake() {
		// The last instance to wake becomes the shared instance.
		instance = this;
	}

	void OnDestroy() {
		RaiseItemCacheManagerDestroy();
	}

	/// <summary>
	/// All creatures are frozen and every item is reset to unowned before listeners hear that the
	/// cache opened.
	/// </summary>
	public void OpenItemCache (ItemCache itemCache) {
		itemCache.OpenChest();
		currentCache = itemCache;
		itemPromptOpen = true;
		// disable creature movement
		for (int i = 0; i < GameSession.instance.allCreatures.Count; i++) {
			GameSession.instance.allCreatures[i].canMove = false;
		}

		itemOwnerIndices = new List<int>();
		for (int i = 0; i < itemCache.items.Count; i++) {
			itemOwnerIndices.Add(-1);	// set as no owner
		}

		RaiseItemCacheOpen(itemCache);
	}

	/// <summary>
	/// Listeners to the close event see currentCache already null and the owner list empty, while
	/// itemPromptOpen is still true.
	/// </summary>
	public void CloseItemCache() {
		currentCache = null;
		
		// enable creature movement
		for (int i = 0; i < GameSession.instance.allCreatures.Count; i++) {
			GameSession.instance.allCreatures[i].canMove = true;
		}

		itemOwnerIndices = new List<int>();

		RaiseItemCacheClose();

		itemPromptOpen = false;
	}

	// call from item to check if it is available for selection
	public bool CanSelectItem(int itemIndex) {
        // itemIndex must be within the owner list; after a close the list is empty, so any index
        // throws.
        if (itemOwnerIndices[itemIndex] == -1) {
			return true;
		}

		return false;
	}

	// return the index of the item if the player has already selected on this icache
	// ..or -1 if they haven't selected
	int GetPreviousItemIndex(int playerIndex) {
		for (int i = 0; i < itemOwnerIndices.Count; i++) {
			if (itemOwnerIndices[i] == playerIndex) {
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Selecting an item that is already taken, even by the same player, does nothing and raises no
	/// event.
	/// </summary>
	public void SelectItem(int itemIndex, int playerIndex) {
		if(CanSelectItem(itemIndex)) {
			// if this player has already selected something, deselect that first
			int prevItemIndex = GetPreviousItemIndex(playerIndex);
			if (prevItemIndex != -1) {
				DeselectItem(prevItemIndex, playerIndex);
			}

			itemOwnerIndices[itemIndex] = playerIndex;	// set the player as the item's owner

			RaisePlayerSelectedItem(itemIndex, playerIndex);
		}
	}

	/// <summary>
	/// Every slot held by playerIndex is cleared whatever itemIndex is; itemIndex is only passed on
	/// to the event.
	/// </summary>
	public void DeselectItem(int itemIndex, int playerIndex) {
		for (int i = 0; i < itemOwnerIndices.Count; i++) {
			if(itemOwnerIndices[i] == playerIndex) {
				itemOwnerIndices[i] = -1;		// set as no owner
			}
		}

		RaisePlayerDeselectedItem(itemIndex, playerIndex);
	}

	/// <summary>
	/// Items are equipped in item order, then the cache closes. currentCache must be set and every
	/// owner must be a valid player index.
	/// </summary>
	public void ConfirmItems() {
		for (int i = 0; i < itemOwnerIndices.Count; i++) {
			if (itemOwnerIndices[i] != -1) {
				currentCache.items[i].EquipItem (GameSession.instance.players[itemOwnerIndices[i]].creature);
			}
		}

		CloseItemCache();
	}
}
