/*
 * Builds and spins a horizontal roulette strip for opening a chest. generateSlotMachine creates
 * the ChestSlotMachine whose element list, spin time and end position drive the rest, so it must
 * run before generateRoulletteElements and initRoullette. Strip entries come from a pool in timed
 * batches, and an initRoullette call made while batches are pending waits until the last batch
 * ends. Update then moves the list along an animation curve, finishSlot snaps it to the end
 * position and schedules the dialog's info view, and hide returns the entries to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GUIChestSlotMachine : GUIElement
{
    public TreasureChestGraphic _graphic;
    /// <summary>
    /// Number of entries created per batch; once that many are made, the next batch is scheduled
    /// 0.02 seconds later.
    /// </summary>
    [Header("ElemtPerTick")]
    public int currentIndex = 99;

    private AnimationCurve _curve;
    public ItemModel[] _items;
    public int _index;
    private GUIItemDialog _itemDialog;
    private List<Transform> _roulletteElemnets;
    private UIList _roulletteList;
    private ChestSlotMachine _chestSlotMachine;
    private RectTransform _listTransform;
    private float _sizeOneElement;
    private bool _working;
    private float _timeTotal;
    private float _acum;
    private Vector3 _originalAnchored;
    private Vector3 _distanceToArrow;
    private int _debug;
    private Vector3 _preCalculation;
    private bool _finishLoad;
    private float _lastPosition;
    private bool _generatingElements;
    private bool _startWhenFinish;
    private Vector3 _initialListPos;

    /// <summary>
    /// Must run before the other methods, since generation and spinning use the list and
    /// RectTransform cached here.
    /// </summary>
    public void init(GUIItemDialog itemDialog)
    {
        _itemDialog = itemDialog;
        _roulletteList = this.transform.Find("Scroll/List").GetComponent<UIList>();
        _listTransform = _roulletteList.GetComponent<RectTransform>();
        _debug = 0;
        _finishLoad = false;
        _curve = _graphic.curves;
        _roulletteElemnets = new List<Transform>();
    }

    public ChestSlotMachine generateSlotMachine(Item item, ItemInventory itemInventory)
    {
        _chestSlotMachine = new ChestSlotMachine(item.getID(), item.getChestTID(), item.getlevel(), item.getContainsItemModel(), itemInventory);
        return _chestSlotMachine;
    }

    public void generateRoulletteElements()
    {
        // A zero x is read as not yet captured, so the list's first position is stored once and
        // restored before every regeneration.
        if (_initialListPos.x == 0)
        {
            _initialListPos = _roulletteList.transform.position;
        }

        _roulletteList.transform.position = _initialListPos;
        _debug = 0;
        _index = 0;
        _items = _chestSlotMachine.getElements();
        _roulletteElemnets = new List<Transform>();
        _generatingElements = true;
        generateRoulletteElementsCoroutine();
    }

    /// <summary>
    /// Not a Unity coroutine: it creates up to currentIndex entries starting at _index, then
    /// reschedules itself through the time planner and returns. With 250 items and currentIndex 99
    /// it runs three times, creating 99, 99 and 52 entries.
    /// </summary>
    public void generateRoulletteElementsCoroutine()
    {
        int currentTimeIndex = currentIndex;
        while (_index < _items.Length)
        {
            _roulletteElemnets.Add(generateSingleRoulletteItem(_items[_index]));
            currentTimeIndex--;
            if (currentTimeIndex <= 0)
            {
                // The current item is already added, so the index moves past it before the
                // rescheduled call resumes.
                _index++;
                SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.02f, generateRoulletteElementsCoroutine);
                return;
            }
            _index++;
        }

        _finishLoad = true;
        _roulletteList.Reposition(true);
        _roulletteList.resize(0, 0);
        // Keeps Update idle until initRoullette enables it again.
        enabled = false;
        // One step of the strip, an entry's width plus list spacing, taken from the first entry;
        // an empty element array makes this index throw.
        _sizeOneElement = _roulletteElemnets[0].GetComponent<RectTransform>().sizeDelta.x + _roulletteList._spaceBetween;
        _generatingElements = false;

        // Runs the spin that initRoullette deferred while batches were still pending.
        if (_startWhenFinish)
        {
            initRoullette();
        }
    }

    private Transform generateSingleRoulletteItem(ItemModel elemnt)
    {
        GUIItemItemNormal node = PoolSystem.guiRouletteInventoryItemPrefabPool.newObject().GetComponent<GUIItemItemNormal>();
        node.transform.SetParent(_listTransform.transform);
        // Reset after reparenting so pooled entries keep unit scale under the list.
        node.transform.localScale = Vector3.one;
        node.init(null, _debug);
        node.updateData(elemnt);
        // Each entry is named by its running creation count, the same number passed to init.
        node.name = "" + _debug++;
        return node.transform;
    }

    public void initRoullette()
    {
        if (_generatingElements)
        {
            _startWhenFinish = true;
            return;
        }
        enabled = true;
        // Horizontal gap between the list's anchored and local positions, used to line the chosen
        // entry up with the arrow.
        _distanceToArrow = Vector3.right * (_listTransform.anchoredPosition.x - _listTransform.localPosition.x);
        _timeTotal = _chestSlotMachine.getTime();
        // Target position in entry steps. With endPos 40, a gap of 50 and a step of 100 this is
        // 39.5, giving a total shift of -3950 along x on the next line.
        _lastPosition = _chestSlotMachine.getEndPos() - (_distanceToArrow.x) / _sizeOneElement;
        _preCalculation = -1f * Vector3.right * _sizeOneElement * _lastPosition;
        _originalAnchored = _listTransform.anchoredPosition;
        // Y is zeroed, so the spin, finishSlot and resetSlot all place the list at anchored y 0.
        _originalAnchored = new Vector3(_originalAnchored.x, 0, _originalAnchored.z);
        // The spin starts 0.1 seconds later, when startWork resets the timer.
        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.1f, startWork);
    }

    void startWork()
    {
        _acum = 0;
        _working = true;
    }

    void finishSlot()
    {
        _listTransform.anchoredPosition = _originalAnchored + _preCalculation;
        enabled = false;
        _working = false;
        BattleMap.Instance.getEffectManager().removeEffectByName("Roulette Spin", 0);
        // The dialog's info view opens one second after the strip stops.
        SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 1, _itemDialog.openRouletteInfo);
    }

    void Update()
    {
        if (!_working)
        {
            return;
        }

        _acum += Time.deltaTime;

        // The curve's input is elapsed time over _timeTotal, so its 0 to 1 span covers the whole
        // spin, and its value scales the full shift.
        _listTransform.anchoredPosition = _originalAnchored + _preCalculation *_curve.Evaluate(_acum/_timeTotal);

        // The last frame can land past the curve's end, so finishSlot sets the exact final
        // position.
        if (_acum >= _timeTotal)
        {
            finishSlot();
        }
    }

    public override void hide()
    {
        if(_roulletteElemnets != null)
        {
            for (int i = 0; i < _roulletteElemnets.Count; i++)
            {
                PoolSystem.guiRouletteInventoryItemPrefabPool.free(_roulletteElemnets[i].gameObject);
            }
            _roulletteElemnets.Clear();
        }
        base.hide();
    }

    /// <summary>
    /// True once a generation has finished; nothing shown clears it afterwards.
    /// </summary>
    public bool canOpen()
    {
        return _finishLoad;
    }

    public void resetSlot()
    {
        _listTransform.anchoredPosition = _originalAnchored;
    }
}
