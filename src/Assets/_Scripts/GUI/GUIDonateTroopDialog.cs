/*
 * Lets the player choose units from their army and send them to the node picked on the big map.
 * Each kind of unit in the army becomes a UnitCounter with how many exist and how many are chosen.
 * The counters are the keys of two element maps, one for the army list and one for the chosen
 * list. clickInUnit and clickInRemoveUnit move one unit at a time and keep both rows' numbers in
 * step, adding or removing a chosen row when a count leaves or returns to zero. clickInDonate
 * packs the chosen counts into a UnitProfiles and hides the dialog only when sending succeeds.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

// The dialog that donates troops to the selected big map node: the army's units on the left, the chosen ones on the right.
public class GUIDonateTroopDialog : GUIDialog
{
    /// <summary>
    /// There is one counter per kind of unit, tid plus level. The counter object itself is the key
    /// into both element dictionaries. The click methods keep number between 0 and maxNumber.
    /// </summary>
    public class UnitCounter
    {
        public TID tid;
        public int level;
        public int maxNumber;   // units of this kind in the army
        public int number;      // units of this kind chosen to donate

        public UnitCounter(TID tid, int level, int maxNumber)
        {
            this.tid = tid;
            this.level = level;
            this.maxNumber = maxNumber;
        }
    }

    public GUIDonateDialogElemnt _prefabElemnt;
    public GUIDonateDialogElemntSelected _prefabElemntSelected;

    UIList _armyList;
    UIList _donateList;
    TextMeshProUGUI _headerText;
    TextMeshProUGUI _adviceText;

    /// <summary>
    /// findCounter searches this list in order; it follows the order of the army's unit prototypes.
    /// </summary>
    List<UnitCounter> _counters = new List<UnitCounter>();
    Dictionary<UnitCounter, GUIDonateDialogElemnt> _elements = new Dictionary<UnitCounter, GUIDonateDialogElemnt>();
    Dictionary<UnitCounter, GUIDonateDialogElemntSelected> _selectedElements = new Dictionary<UnitCounter, GUIDonateDialogElemntSelected>();

    /// <summary>
    /// These child paths must match the prefab's hierarchy; a missing node makes Find return null
    /// and the GetComponent call throw.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _armyList = transform.Find("Dialog/Content/Army/Scroll/List").GetComponent<UIList>();
        _donateList = transform.Find("Dialog/Content/Donate/Scroll/List").GetComponent<UIList>();
        _headerText = transform.Find("Dialog/Header/Text").GetComponent<TextMeshProUGUI>();
        _adviceText = transform.Find("Dialog/Content/Advice").GetComponent<TextMeshProUGUI>();
    }

    public override void show(bool addToPopUpOpen = true)
    {
        base.show(addToPopUpOpen);
        updateData();
    }

    /// <summary>
    /// Rebuilds everything, so choices made earlier are dropped; one army row is made per unit kind
    /// with a positive count, and the chosen list starts empty.
    /// </summary>
    public override void updateData()
    {
        clear();
        _headerText.text = TextModel.findByNameAndReplaceLbs(TID.TID_DONATE_TROOP_DIALOG_HEADER);
        _adviceText.text = TextModel.findByNameAndReplaceLbs(TID.TID_DONATE_TROOP_DIALOG_ADVICE);

        UnitProfiles army = DataPersistent.Instance.getMainPlayer().getAttackSys().getUnitProfiles();
        foreach (UnitProfiles.UnitP unitP in army.getUnitPrototypes())
        {
            // Kinds with no units get no counter, so findCounter never finds them and clicks on
            // them are ignored.
            if (unitP.count <= 0)
            {
                continue;
            }
            UnitCounter counter = new UnitCounter(unitP.tid, unitP.level, unitP.count);
            _counters.Add(counter);

            GUIDonateDialogElemnt element = Object.Instantiate(_prefabElemnt);
            // SetParent keeps the world transform by default, which changes localScale under a
            // scaled list; it is reset to one.
            element.transform.SetParent(_armyList.transform);
            element.transform.localScale = Vector3.one;
            element.init(this, counter);
            _elements.Add(counter, element);
        }
        repositionLists();
    }

    /// <summary>
    /// Destroy removes the rows only at the end of the frame, while the maps and counters are
    /// emptied at once.
    /// </summary>
    void clear()
    {
        foreach (GUIDonateDialogElemnt element in _elements.Values)
        {
            Destroy(element.gameObject);
        }
        foreach (GUIDonateDialogElemntSelected element in _selectedElements.Values)
        {
            Destroy(element.gameObject);
        }
        _elements.Clear();
        _selectedElements.Clear();
        _counters.Clear();
    }

    /// <summary>
    /// Both lists are laid out again only when a row is added or removed; a change in a number
    /// alone doesn't need it.
    /// </summary>
    void repositionLists()
    {
        _armyList.Reposition();
        _armyList.resize(0, 0);
        _donateList.Reposition();
        _donateList.resize(0, 0);
    }

    /// <summary>
    /// Matches on tid and level, so two levels of one unit are separate counters; returns null for
    /// kinds the dialog doesn't hold.
    /// </summary>
    UnitCounter findCounter(UnitModel unitInfo)
    {
        foreach (UnitCounter counter in _counters)
        {
            if (counter.tid == unitInfo.TID && counter.level == unitInfo.Level)
            {
                return counter;
            }
        }
        return null;
    }

    /// <summary>
    /// Checks run in order: an unknown kind is ignored silently, a kind that can't be donated shows
    /// an error, and a counter already at its maximum shows another error; only then does one unit
    /// move.
    /// </summary>
    public void clickInUnit(UnitModel unitInfo)
    {
        UnitCounter counter = findCounter(unitInfo);
        if (counter == null)
        {
            return;
        }
        if (!unitInfo.CanDonate)
        {
            showError(TID.TID_CANNOT_DONATE_THIS_UNITS);
            return;
        }
        if (counter.number >= counter.maxNumber)
        {
            showError(TID.TID_CANNOT_DONATE_MORE_UNITS);
            return;
        }

        // Example: with maxNumber 5, the first click sets number to 1, the army row shows 4 and a
        // chosen row is created showing 1; later clicks only update both numbers.
        counter.number++;
        _elements[counter].updateNumberUnits(counter.maxNumber - counter.number);

        GUIDonateDialogElemntSelected selected;
        if (_selectedElements.TryGetValue(counter, out selected))
        {
            selected.updateNumberUnit(counter.number);
        }
        else
        {
            selected = Object.Instantiate(_prefabElemntSelected);
            selected.transform.SetParent(_donateList.transform);
            selected.transform.localScale = Vector3.one;
            selected.init(this, counter);
            _selectedElements.Add(counter, selected);
            repositionLists();
        }
    }

    /// <summary>
    /// Undoes one clickInUnit. The early return on zero also guarantees that a chosen row exists
    /// for the indexer below.
    /// </summary>
    public void clickInRemoveUnit(UnitModel unitInfo)
    {
        UnitCounter counter = findCounter(unitInfo);
        if (counter == null || counter.number == 0)
        {
            return;
        }

        counter.number--;
        _elements[counter].updateNumberUnits(counter.maxNumber - counter.number);

        GUIDonateDialogElemntSelected selected = _selectedElements[counter];
        // When the last unit goes back, the chosen row is removed and destroyed, so kinds with
        // nothing chosen don't stay in the donate list.
        if (counter.number == 0)
        {
            _selectedElements.Remove(counter);
            Destroy(selected.gameObject);
            repositionLists();
        }
        else
        {
            selected.updateNumberUnit(counter.number);
        }
    }

    /// <summary>
    /// Only kinds with a positive number go in; when nothing is chosen, nothing is sent and the
    /// dialog stays open.
    /// </summary>
    public void clickInDonate()
    {
        UnitProfiles unitsToDonate = new UnitProfiles();
        foreach (UnitCounter counter in _counters)
        {
            if (counter.number > 0)
            {
                unitsToDonate.addUnits(counter.tid, counter.level, counter.number);
            }
        }
        if (unitsToDonate.hasZeroUnits())
        {
            return;
        }

        // The target node comes from the scene object with this exact name; if that object is
        // absent or the send returns false, the dialog stays open with the choices kept.
        GameObject nodeGUI = GameObject.Find("PVEBigMapNodeSelectedGUI");
        if (nodeGUI != null && nodeGUI.GetComponent<PVEBigMapNodeSelectedGUI>().getBigMapNodeSelected().sendDonateTroop(unitsToDonate))
        {
            hide();
        }
    }

    /// <summary>
    /// Errors appear through the shared message display in red.
    /// </summary>
    void showError(TID tid)
    {
        Singleton<BothGUIManager>.Instance.showMessage(TextModel.findByNameAndReplaceLbs(tid), Color.red);
    }
}
