/*
 * Unit variant of the spawn button. changeInNumUnits shows the remaining count, then either greys
 * the button or flashes it blue and schedules a return to white after 0.02 seconds through the
 * global time planner.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class SpawnUnitButton : SpawnButton
{
    protected Regulator _regulator;
	private float _coldDown;
	private int _numUnits;
    private Color _colorSaved;
    private int _invokeId;

    public SpawnUnitButton()
	{
	}
    
	void Awake()
    {
        _regulator = new Regulator(0.1f, true);
	}

    public override void init(UnitsButtonsManager buttonManager, int index, AttackItem atkItem)
    {
        base.init(buttonManager, index, atkItem);
        transform.Find("ManaImage").gameObject.SetActive(false);
    }

	public override void doAction()
	{
	}
	
	public override void setSelected(bool selected)
	{
		base.setSelected(selected);
	}

	public void changeInNumUnits(AttackItem ui)
	{
        _numUnits = ui.getRemainingCount();
        bool isSpawneable = ui.canSpawn();
		setText(_numUnits.ToString());

        if (!isSpawneable)
        {
            _numUnits = 0;
            // Cancels the pending colour change so it cannot repaint the greyed button.
            // _colorSaved is also set to grey, so a callback that still fires paints grey.
            SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
            drawColor(Color.gray);
            _colorSaved = Color.gray;
        }
        else
        {
            drawColor(Color.blue);
            drawToColorInXSeconds(Color.white, 0.02f);
        }
	}

    public void drawToColorInXSeconds(Color color, float seconds)
    {
        _colorSaved = color;
        // The planner id is kept in _invokeId so it can be unregistered; each call overwrites it
        // with the newest id.
        _invokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), seconds,
            new InvokeTimeFinish(drawToColorSaved), seconds).id;
    }

    public void drawToColorSaved()
    {
        drawColor(_colorSaved);
    }
    
    public void setSpriteAbility(Sprite sprite)
    {
        
    }

	public void setSpriteUnselect(Sprite sprite)
	{
		
	}
}
