/*
 * Runs the main player's item inventory dialog. Awake caches both list panels and the two
 * counters, registers the dialog with the GUI manager and hands it to the roulette. show calls
 * initElements, which builds one pooled GUIItemElement per storage slot once and refreshes it from
 * the inventory, subscribes to inventory events and selects slot 0 when it holds an item.
 * _indexSelected indexes _elemnts in the general view or _elementsFiltered when a category filter
 * is open; getInventoryPos turns it back into the inventory slot that every inventory call uses.
 * Unlock, use and destroy change the local inventory and then send the matching command; opening a
 * chest waits for the server's reply before spinning.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using TMPro;
using GarnoVik.Game;
using SimpleJSON;

public class GUIItemDialog : GUIElement
{
	public GUIItemSelectionPanel _selectionPanel;
	/// <summary>
	/// _roullette is given this dialog in Awake and drives the chest spin; _rouletteInfo shows the
	/// won item once the spin ends.
	/// </summary>
	public GUIChestSlotMachine _roullette;
	public GUIChestItemInfoPanel _rouletteInfo;

	[Header("Item Info Dialog")]
	private UIList _list;
	/// <summary>
	/// -1 means nothing is selected. Otherwise it is an index into whichever element list is
	/// showing, not necessarily an inventory slot.
	/// </summary>
	private int _indexSelected;
	private List<GUIItemElement> _elemnts;
	private bool _showFirstLock;
	private TextMeshProUGUI _activeAttackItemAmount;
	private TextMeshProUGUI _activeDefenseItemAmount;

	private GameObject _botPanel;
	private GameObject _botPanelFiltered;
	/// <summary>
	/// Kept parallel to _elementsFiltered: entry n of each describes the same item.
	/// </summary>
	private List<Item> _itemsFiltered;
	private List<GUIItemElement> _elementsFiltered;
	private UIList _listFiltered;

	/// <summary>
	/// While true, selectItemPos, unselectAll and getInventoryPos work on the filtered lists
	/// instead of the general ones.
	/// </summary>
	private bool _filterOpened;

	private ChestSlotMachine _slotMachine;

	protected override void Awake(){
		this._list = base.transform.Find ("Dialog/Content/BotPanel/Scroll/List").GetComponent<UIList> ();
		this._listFiltered = base.transform.Find ("Dialog/Content/BotPanelFiltered/Scroll/List").GetComponent<UIList> ();
		this._botPanel = base.transform.Find ("Dialog/Content/BotPanel").gameObject;
		this._botPanelFiltered = base.transform.Find ("Dialog/Content/BotPanelFiltered").gameObject;

		// The general list is the default view, so the filtered panel starts hidden.
		this._botPanelFiltered.SetActive (false);

		this._activeAttackItemAmount = base.transform.Find ("Dialog/Content/TopPanel/Units/amount").GetComponent<TextMeshProUGUI>();
		this._activeDefenseItemAmount = base.transform.Find ("Dialog/Content/TopPanel/Defense/amount").GetComponent<TextMeshProUGUI>();

		base.Awake ();
		// Runs after base.Awake. Both element lists exist before the roulette receives this
		// dialog.
		this._GUIManager.setItemDialog (this);

		this._elemnts = new List<GUIItemElement> ();
		this._elementsFiltered = new List<GUIItemElement> ();
		this._roullette.init (this);
	}

	public void initElements(){
		// Elements are built only on the first show; later shows reuse them and just refresh their
		// data.
		if (this._elemnts == null || this._elemnts.Count <= 0) {		
			this.generateEmptyItemsList ();
			this.updateItemList ();
		}		                                

		this._showFirstLock = false;
		// Selection and the selection panel are reset on every show before any slot is selected
		// again.
		this._indexSelected = -1;
		this._selectionPanel.hideItem ();
		updateActiveCounters();

		addListeners ();

		updateItemList ();
		// Slot 0 is auto-selected only when it holds a real item, not a locked or empty slot.
		if(Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory().getItemByPos (0).isItem ()){
			this.selectItemPos (0);
		}
	}

	/// <summary>
	/// Creates one pooled element per storage slot without data; updateItemList fills them
	/// afterwards. Reposition and resize lay out the list once all children are added.
	/// </summary>
	public void generateEmptyItemsList(){
		for (int nIndex=0; nIndex < Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory().getMaxNumStorages (); ++nIndex) {
			GUIItemElement element = PoolSystem.guiInventoryItemPrefabPool.newObject ().GetComponent<GUIItemElement> ();
			element.transform.SetParent (this._list.transform);
			element.transform.localScale= Vector3.one;

			element.init (this,nIndex);

			this._elemnts.Add (element);
		}

		this._list.Reposition (false);
		this._list.resize (0,0);
	}

	/// <summary>
	/// Appends one filled element per storage slot, with its state taken from the item's TID.
	/// </summary>
	public void generateItemsList(){
		for (int nIndex=0; nIndex < Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory().getMaxNumStorages (); ++nIndex) {
			Item _item = Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory().getItemByPos (nIndex);
			this._elemnts.Add (this.generateItemElement(_item,nIndex,this._list.transform));
		}

		this._list.Reposition (false);
		this._list.resize (0,0);
	}

	private GUIItemElement generateItemElement(Item item,int index,Transform parent){
		GUIItemElement.ItemElementType state = GUIItemElement.ItemElementType.NORMAL;

		// EMPTY and LOCK TIDs map to their own states; any other TID is NORMAL.
		switch (item.getTID ()) {
		case TID.TID_ITEM_EMPTY:
			state = GUIItemElement.ItemElementType.EMPTY;
			break;
		case TID.TID_ITEM_LOCK:			
			state = GUIItemElement.ItemElementType.LOCK;
			break;
		}
		GUIItemElement element = PoolSystem.guiInventoryItemPrefabPool.newObject ().GetComponent<GUIItemElement> ();
		element.transform.SetParent (parent);
		element.transform.localScale= Vector3.one;
		element.init (this,index);
		element.updateData (item.getModel(), state);
		return element;
	}

	/// <summary>
	/// Updates the existing elements in place. If the inventory reports more items than storages,
	/// it logs an error and stops at the first extra index.
	/// </summary>
	public void updateItemList(){
		List<Item> _items = Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory().getAllItems ();
		for (int nIndex=0; nIndex < _items.Count; ++nIndex) {

			if (nIndex >= Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory().getMaxNumStorages ()){
				Debug.LogError("no item index "+nIndex);
				break;
			}

			GUIItemElement.ItemElementType state;
			Item _item = _items [nIndex];

			// Lock is checked before empty, so a locked slot always shows as LOCK.
			if (_item.isLock ()) {
				state = GUIItemElement.ItemElementType.LOCK;
			} else if (_item.isEmpty ()) {
				state = GUIItemElement.ItemElementType.EMPTY;
			} else {
				state = GUIItemElement.ItemElementType.NORMAL;

			}

			this._elemnts [nIndex].updateData (_items [nIndex].getModel (), state);
		}

		// A vertical normalized position of 1 scrolls the list back to the top.
		this._list.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;

	}

	/// <summary>
	/// Walks slots from 0, refreshes each slot holding an item and stops at the first locked or
	/// empty slot, which it rebuilds; later slots are untouched. With items in slots 0 and 1 and
	/// slot 2 empty, slots 0 and 1 are refreshed, slot 2 is rebuilt and the loop ends.
	/// </summary>
	public void refreshList(){
		bool found = false;
		for (int nIndex=0; !found && nIndex < this._elemnts.Count; ++nIndex) 
		{
			Item _item = Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory().getItemByPos (nIndex);
			if (!_item.isLock() && !_item.isEmpty ()) {
				this._elemnts [nIndex].updateData (_item.getModel(), GUIItemElement.ItemElementType.NORMAL);
				continue;
			} else {
				this.setEmptyAtPos (nIndex);
				found = true;
			}
		}
	}

	public int getFirstUnlockAmount(){
		return Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().getFirstUnlockAmount ();
	}

	/// <summary>
	/// Takes the chest out of the selected slot and creates the prize with the given TID and level
	/// at that slot, reusing the chest's ID. In the filtered view the list entry is replaced too,
	/// so getInventoryPos can still find the slot by IndexOf.
	/// </summary>
	public void setRoulleteValues(ItemModel item)
	{
		int slot = this.getInventoryPos (this._indexSelected);
		Item chest = Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().getItemByPos(slot);
		Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().removeItem(slot, false);
		Item prize = Singleton<BattleMap>.Instance.createItemAtPosition (chest.getID(), slot, item.TID, item.Level, false);
		if (this._filterOpened)
			this._itemsFiltered [this._indexSelected] = prize;
		int pos = this._indexSelected;

		this._indexSelected = pos;
		// Re-marks the slot without refreshing the selection panel; openRouletteInfo refreshes it
		// after the spin.
		this.selectItemPos (this._indexSelected,false);
	}

	/// <summary>
	/// Runs once the spin is over. It swaps the roulette for the prize info, refreshes the list so
	/// the prize's element is updated, and marks the slot selected again.
	/// </summary>
	public void openRouletteInfo()
	{
		this._roullette.hide ();

		Item _item = Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().getItemByPos (this.getInventoryPos (_indexSelected));

		this._rouletteInfo.updateData (_item.getModel());
		this._rouletteInfo.show (true);

		this.refreshList ();

		this._elemnts [_indexSelected].setSelected (true);
		this.updateSelectionPanel (this.getInventoryPos (_indexSelected));

		Singleton<BattleMap>.Instance.addEffectAndPlay("Win Item",0f, 0f, 0f, 0f, 0f);

	}

	public bool isFirstLock(){
		return this._showFirstLock;
	}

	public void setFirstLock(){
		this._showFirstLock = true;
	}

	/// <summary>
	/// Replaces the element at index with a new one placed at the old one's position, then returns
	/// the old one to the pool. Its state comes from the item's TID, so the new element is not
	/// always EMPTY.
	/// </summary>
	private void setEmptyAtPos(int index)
	{
		Item item = Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory().getItemByPos (index);
		GUIItemElement element = generateItemElement (item, index, this._list.transform);
		Vector3 pos = this._elemnts [index].transform.position;
		element.transform.position = pos;
		PoolSystem.guiInventoryItemPrefabPool.free (this._elemnts [index].gameObject);
		this._elemnts [index] = element;
	}

	public void clickInItem(int index)
	{
		this.selectItemPos (index);
	}

	public void unselectAll(){
		// Deselects in the list that is currently showing, so _filterOpened must still describe
		// that list when this runs.
		if (this._indexSelected >= 0) {
			if (!this._filterOpened) {
				this._elemnts [this._indexSelected].setSelected (false);
			} else {
				this._elementsFiltered [this._indexSelected].setSelected (false);
			}

			this._indexSelected = -1;
		}
		this._selectionPanel.hideItem ();
	}
		
	/// <summary>
	/// The index is stored now because acceptUnlock runs later, from the confirmation dialog. The
	/// dialog shows the current unlock cost in gems.
	/// </summary>
	public void clickInUnlockItem(int index)
	{
		this._indexSelected = index;

		GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo ();
		info.headerText = TID.TID_TEXT_UNLOCK_ITEM_INVENTORY_SLOT_HEADER;
		info.mainText = TID.TID_TEXT_UNLOCK_ITEM_INVENTORY_SLOT;
		info.mainTextParameters.Add (new KeyValuePair<string,string> ("<current>",Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory().getFirstUnlockAmount ().ToString()));
		info.oneButton = true;
		info.acceptMethod = this.acceptUnlock;
		info.buttonAmountMethod = Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory().getFirstUnlockAmount;
		this._GUIManager.showConfirmationDialog (info);
	}

	private void acceptUnlock(){
		int gems = Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory().getFirstUnlockAmount ();
		// If spendGems returns false nothing is unlocked and no command is sent.
		if (this._GUIManager.spendGems (gems)) {
			Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory().unlockItem(this._indexSelected);
			Client.sendCmd (CMD.UnlockItem);
			this.setEmptyAtPos (this._indexSelected);

			// After an unlock, the next slot (if it exists) is shown as LOCK and _showFirstLock is
			// cleared.
			if (this._indexSelected + 1 < Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory().getMaxNumStorages ()) {
				this._showFirstLock = false;
				ItemModel _item = Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory().getItemByPos (this._indexSelected + 1).getModel();
				this._elemnts [this._indexSelected + 1].updateData (_item, GUIItemElement.ItemElementType.LOCK);
			}
		}
	}

	/// <summary>
	/// Items with ContainsItem are opened through the server and the roulette; any other item is
	/// used directly. The dialog hides only when useItem returns true.
	/// </summary>
	public void clickUseToken(){
		bool skipThisMessage = false;

		Item _item = Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().getItemByPos (this.getInventoryPos (this._indexSelected));

		if (_item._model.ContainsItem) {
			this.openChest (_item);
		} else {
			skipThisMessage = this.useItem (_item);
		}

		if(skipThisMessage)
			this.hide ();
	}

	public void clickInInfoItem()
	{
		ItemModel _item = Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().getItemByPos (this.getInventoryPos (this._indexSelected)).getModel();
		ICommonModel model = _item.getModelItemSpawn ();
		this._GUIManager.openDialog ("GUIInfoDataDialog",model);
	}

	/// <summary>
	/// Destroying needs confirmation; acceptDestroy runs only when the player accepts.
	/// </summary>
	public void clickInDestroyItem()
	{
		GUIConfirmationDialogInfo _confirmDialog = new GUIConfirmationDialogInfo ();
		_confirmDialog.oneButton = false;
		_confirmDialog.headerText = TID.TID_DELETE_ITEM_HEADER;
		_confirmDialog.mainText = TID.TID_DELETE_ITEM;
		_confirmDialog.acceptMethod = this.acceptDestroy;

		Singleton<BothGUIManager>.Instance.showConfirmationDialog (_confirmDialog);
	}

	public void clickInCategoryGeneral()
	{
		this._botPanel.SetActive (true);
		this._botPanelFiltered.SetActive (false);
		this.clearFilter ();
	}

	public void clickInCategoryAttack()
	{
		this.openFilter (EItemCategory.UNITS);
	}

	public void clickInCategoryDefense()
	{
		this.openFilter (EItemCategory.BUILDINGS);
	}

	private void openFilter(EItemCategory cat)
	{
		// Runs while _filterOpened still describes the list on screen, so the old selection is
		// cleared in the right list.
		this.unselectAll ();
		this.clearFilter ();
		this._filterOpened = true;
		this._indexSelected = -1;
		this._itemsFiltered = Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory().getAllItemsByCategory (cat);

		// Filtered elements are numbered 0, 1, 2… by their place in the filtered list, not by
		// inventory slot.
		for (int nIndex=0; nIndex < this._itemsFiltered.Count; nIndex++) {
			this._elementsFiltered.Add (this.generateItemElement (this._itemsFiltered[nIndex]
				,nIndex,this._listFiltered.transform));
		}

		this._listFiltered.Reposition (true);
		this._listFiltered.resize (0,0);

		this._botPanel.SetActive (false);
		this._botPanelFiltered.SetActive (true);
	}

	/// <summary>
	/// Returns every filtered element to the pool. unselectAll runs before _filterOpened is reset
	/// so the selected filtered element is deselected.
	/// </summary>
	private void clearFilter()
	{
		this.unselectAll ();

		this._filterOpened = false;
		if (this._elementsFiltered != null) {
			for (int nIndex = 0; nIndex < this._elementsFiltered.Count; nIndex++) {
				PoolSystem.guiInventoryItemPrefabPool.free (this._elementsFiltered [nIndex].gameObject);
			}
			this._elementsFiltered.Clear ();
		}
	}

	private void acceptDestroy()
	{
		// The item is read before destroyItem so its ID and category are still available for the
		// command and for reopening the filter.
		int pos = this.getInventoryPos (this._indexSelected);
		Item item = Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().getItemByPos (pos);
		Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().destroyItem(pos);
		Client.sendCmd (CMD.DestroyItem, item.getID ().ToString ());
		this.unselectAll ();
		this.refreshList ();
		// In the filtered view the same category is built again, so the destroyed item leaves that
		// list.
		if (this._filterOpened)
			this.openFilter (ItemInventory.EItemCategoryFromString (item.getCategory ()));
	}

	public void addListeners()
	{
		// initElements calls this on every show, and OnDisable calls removeListeners.
		if (Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory () != null) {
			Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().OnItemChange += this.onItemChange;
			Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().OnActiveItemChange += this.onActiveItemChange;
		}
	}

	public void removeListeners()
	{
		Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().OnItemChange -= this.onItemChange;
		Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().OnActiveItemChange -= this.onActiveItemChange;
	}

	private void onItemChange(int index,Item item)
	{
		updateActiveCounters ();
	}

	public void onActiveItemChange()
	{
		updateActiveCounters ();
	}

	private void openChest(Item item){
		// The delegate keeps a reference to item so onChestOpened knows which chest was opened
		// when the reply comes.
		Client.sendCmd (CMD.OpenItem, delegate (ClientAction action) { onChestOpened (item, action); }, item.getID ().ToString ());
	}

	// The server opens the chest: its answer names the item the chest holds, on which the roulette stops.
	private void onChestOpened(Item item, ClientAction action){
		// A failed reply returns here, so no roulette is shown.
		if (!action.success ()) {
			return;
		}
		// Reads "t" as the contained TID and "l" as its level from the "c" node under "i" in the
		// response.
		JSONNode contains = action.getResponse () ["i"] ["c"];
		item.setContainsItemModel (BaseModel<ItemModel>.getByTID ((TID)contains ["t"].AsInt, contains ["l"].AsInt));
		new CMDCheck (CMD.OpenItem, item).resHandler (action);

		this._slotMachine = this._roullette.generateSlotMachine(item,Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory());		
		// The prize is written into the inventory before the spin is animated.
		setRoulleteValues(_slotMachine.getElementSelected());

		this._roullette.generateRoulletteElements();
		this._roullette.initRoullette();
		this._roullette.show(true);

		Singleton<BattleMap>.Instance.addEffectAndPlay("Open treasure Box", 0f, 0f, 0f, 0f, 0f);
		Singleton<BattleMap>.Instance.addEffectAndPlay("Roulette Spin", 0f, 0f, 0f, 0f, 0f);
	}

	/// <summary>
	/// Returns true once canActivate and canUse both pass. The command arguments are the item ID
	/// followed by the affected entity IDs as strings, e.g. ID 42 with entities 7 and 9 gives "42",
	/// "7", "9".
	/// </summary>
	private bool useItem(Item item)
	{
		bool skipThisMessage = false;
		int pos = this.getInventoryPos (this._indexSelected);
		if (Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().canActivate(pos)) {
			IItemBehavior activeBehavior = item.getBehavior ();
			if (Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().canUse(pos)) {

				skipThisMessage = true;

				if (Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().useItem(pos)) {
					Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().activateItem(pos);
					List<string> args = new List<string> { item.getID ().ToString () };
					args.AddRange (new List<int> (activeBehavior.getAffectedEntitiesID ()).ConvertAll (id => id.ToString ()));
					Client.sendCmd (CMD.UseItem, item, args.ToArray ());
				}
				string message = activeBehavior.getUseSuccessfulText ();
				Singleton<BothGUIManager>.Instance.showMessage (message, Color.white);
			} else {
				string message = activeBehavior.getCannotUseText ();
				Singleton<BothGUIManager>.Instance.showMessage (message, Color.red);
			}
		} else {
			KeyValuePair<string, string> param = new KeyValuePair<string, string> ("<current>", item.getCategory ());
			string message = TextModel.findByNameAndReplaceLbs (TID.TID_ITEM_CANNOT_ITEM, param);
			Singleton<BothGUIManager>.Instance.showMessage (message, Color.red);
		}

		return skipThisMessage;
	}

	/// <summary>
	/// Deselects the previous element in the list on screen before selecting the new one. With
	/// updateSelection false the selection panel is left as it is.
	/// </summary>
	private void selectItemPos(int index,bool updateSelection = true)
	{
		if (!this._filterOpened) {
			if (this._indexSelected >= 0) {
				this._elemnts [this._indexSelected].setSelected (false);
			}

			this._indexSelected = index;
			this._elemnts [this._indexSelected].setSelected (true);

			if(updateSelection)
				this.updateSelectionPanel (index);
		} else {
			if (this._indexSelected >= 0) {
				this._elementsFiltered [this._indexSelected].setSelected (false);
			}

			this._indexSelected = index;
			this._elementsFiltered [this._indexSelected].setSelected (true);

			if(updateSelection)
				this.updateSelectionPanel (this.getInventoryPos (index));
		}
	}

	/// <summary>
	/// Unfiltered indices are already slots. Filtered ones are looked up by IndexOf in the full
	/// item list, which gives -1 when the item is not there.
	/// </summary>
	private int getInventoryPos(int index)
	{
		if (!this._filterOpened)
			return index;
		return Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().getAllItems ().IndexOf (this._itemsFiltered [index]);
	}

	private void updateSelectionPanel(int index)
	{
		bool canActivate = Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().canActivate (index);
		this._selectionPanel.showItem (Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().getItemByPos (index), canActivate);
	}

	private void updateActiveCounters()
	{
		// updateActiveValues runs first so the counts read below are current.
		Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory ().updateActiveValues ();
		int _cur = Singleton<DataPersistent>.Instance.getMainPlayer ().getResourceM ().getCurrentValue (EResource.POBLATION);
		int _max = Singleton<DataPersistent>.Instance.getMainPlayer ().getResourceM ().getMaxValue (EResource.POBLATION);
		// The attack counter shows current/max POBLATION; the defense counter shows active
		// BUILDINGS items against their limit.
		this._activeAttackItemAmount.text = _cur + "/" + _max;

		_cur = Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory().getCurActiveItem (EItemCategory.BUILDINGS);
		_max = Singleton<DataPersistent>.Instance.getMainPlayer ().getItemInventory().getMaxActiveItem (EItemCategory.BUILDINGS);
		this._activeDefenseItemAmount.text = _cur + "/" + _max;
	}

	public override void show (bool addToPopUpOpen = true)
	{
		// Elements and listeners are ready before base.show runs. base.show always gets true,
		// whatever addToPopUpOpen is.
		this.initElements ();
		this._roullette.hide ();
		this._rouletteInfo.hide ();

		base.show (true);
	}

	public override void hide ()
	{
		if (this._indexSelected >= 0) {
			this._elemnts [this._indexSelected].setSelected (false);
		}
		base.hide ();
	}

	private void clearElements()
	{
	}

	void OnDisable(){

		// Each time the dialog is disabled, it returns to the general view, removes its listeners
		// and scrolls both lists back to the top.
		this._botPanel.SetActive (true);
		this._botPanelFiltered.SetActive (false);
		this._filterOpened = false;

		this._GUIManager.hideDialog ();	
		removeListeners ();
		clearElements ();
		this._list.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
		this._listFiltered.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;

	}

	void OnDestroy()
	{
		// Listener removal is skipped while the game is reloading or quitting.
		if(GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
		{
			return;
		}
		removeListeners ();
	}
}
