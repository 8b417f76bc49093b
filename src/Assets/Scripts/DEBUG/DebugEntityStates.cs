/*
 * Debug inspector for battle entities. While the panel is toggled on, a left click picks the
 * nearest unit or building that the enabled filters allow, marker sprites follow the pick and its
 * current target, and the pick's ToString text is cached for an IMGUI window. Update drives
 * everything: scanForSelection clears and refills baseGameEntity, which Update, ConsoleWindow
 * (through label) and isTestingEntity then read. Static reflection helpers read or write members
 * of any object by name. Awake schedules the destruction of its own GameObject.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Linq;
using System.Text;

using Debug2 = CoreLog.Debug2;
using System.Reflection;

public class DebugEntityStates : Singleton<DebugEntityStates>
{
  const int margin = 20;
  Rect consoleRect = new Rect(0,0,100, 20);

  Vector2 scrollPosition = new Vector2();
  Rect windowRect = new Rect(10, 300, 350, 400);
  /// <summary>
  /// A width of 10000 makes the whole top 20 pixels of the window a drag handle in ConsoleWindow,
  /// whatever the window's real width.
  /// </summary>
  Rect titleBarRect = new Rect(0, 0, 10000, 20);
  GUIContent collapseLabel = new GUIContent("Collapse", "Hide repeated messages.");
  public KeyCode toggleKey = KeyCode.B;
  public bool show;
  public bool collapse;

  public Transform selectionSprite;
  public Transform selectionTargetSprite;
  string label = string.Empty;

  BaseGameEntity baseGameEntity = null;

  public bool onlyAttUnits = false;
  public bool onlyDefUnits = false;
  public bool onlyBuildings = false;


  /// <summary>
  /// Label refresh interval in seconds; updateFreqCount counts down from it in Update.
  /// </summary>
  float updateFreq = 0.2f;
  float updateFreqCount = 0;
  /// <summary>
  /// Cleared before each click scan, then set to whether that click picked an entity.
  /// </summary>
  public bool selectedAnyInThisTouch = false;
  public GUIStyle myBox;
  void Awake()
  {
    Destroy(this.gameObject);
  }

  void Start()
  {
  }

  void Update()
  {
    if (Input.GetKeyDown(toggleKey))
    {
      show = !show;

    }


    // While the panel is hidden, clicks are not scanned and the markers and label keep their last
    // state.
    if (!show)
    {
      return;
    }


    bool touch = UnityEngine.Input.GetMouseButtonDown(0);
    if (touch)
    {
      selectedAnyInThisTouch = false;
      scanForSelection();
    }



    // The countdown runs on every visible frame even with no selection, so the first label after a
    // new pick may refresh at once.
    updateFreqCount -= Time.deltaTime;
    if (baseGameEntity != null)
    {

      if (baseGameEntity is BattleMapGameEntity)
      {
        BattleMapGameEntity i = (BattleMapGameEntity)baseGameEntity;
        selectionSprite.transform.position = i.getCenter();

        // Only UnityException is caught here; any other exception from the target lookup leaves
        // Update.
        try
        {
          if (i.getTargetSys().isTargetPresent())
          {
            selectionTargetSprite.transform.position = i.getTargetSys().getTarget().getCenter();
          }
          else
          {
            selectionTargetSprite.transform.position = new Vector3(-100, -100, 0);
          }

        }
        catch (UnityException ex)
        {
          Debug.Log("catch " + ex);
        }
      }

      else
      {
				// Entities that are not BattleMapGameEntity move only the target marker, to their
				// position; the selection marker stays where it was.
				selectionTargetSprite.transform.position = baseGameEntity.getPos();
      }





      // Refreshes the cached text at most once per updateFreq: at 0.2 s and 60 fps that is about
      // every twelfth frame.
      if (updateFreqCount <= 0)
      {
        updateFreqCount = updateFreq;
        label = baseGameEntity.ToString();

      }
    }

  }
  /// <summary>
  /// Picks the entity closest to the cursor by squared world distance across every enabled category
  /// (defenders, attackers, buildings); with no category enabled, minDist stays at MaxValue and
  /// nothing is picked.
  /// </summary>
  void scanForSelection()
  {
    baseGameEntity = null;
    // Assigning to a Vector2 keeps only x and y of the world point.
    Vector2 posCursor = Camera.main.ScreenToWorldPoint(Input.mousePosition);

    // found stays false until after all loops, so each loop checks every entity.
    bool found = false;
    float minDist = float.MaxValue;

    if (onlyDefUnits){
      IList<Unit> units = Singleton<BattleMap>.Instance.getDefenderTeam().getUnits();
      for (int i = 0; i < units.Count && (!found); i++) {
        float dist = Vector2Utils.distanceSq(units[i].getCenter(), posCursor);
        if (dist < minDist) {
          minDist = dist;
          baseGameEntity = units[i];

        }
      }
    }

    if (onlyAttUnits)
    {
      IList<Unit> units = Singleton<BattleMap>.Instance.getAttackerTeam().getUnits();

      for (int i = 0; i < units.Count && (!found); i++) {
        float dist = Vector2Utils.distanceSq(units[i].getCenter(), posCursor);
        if (dist < minDist) {
          minDist = dist;
          baseGameEntity = units[i];

        }
      }
    }

    if (onlyBuildings)
    {
      IList<Building> buildings = Singleton<BattleMap>.Instance.getAllBuidings();
      for (int i = 0; i < buildings.Count && (!found); i++) {
        float dist = Vector2Utils.distanceSq(buildings[i].getCenter(), posCursor);
        if (dist < minDist) {
          minDist = dist;
          baseGameEntity = buildings[i];
        }
      }
    }

    // The limit applies to squared distance: an entity 1.0 away (1.0) is kept, one 1.3 away (1.69)
    // is dropped, so the pick radius is about 1.22 world units.
    if (minDist > 1.5f)
    {
      baseGameEntity = null;
    }

    found = (baseGameEntity != null);
    selectedAnyInThisTouch = found;


  }

  /// <summary>
  /// IMGUI window callback: draws a 700x700 box, the cached label in a scroll view and the Collapse
  /// toggle, then makes the title strip draggable.
  /// </summary>
  void ConsoleWindow(int windowID)
  {
    Rect r = new Rect(0, 0, 700, 700);
    GUI.Box(r, "Hi there", myBox);
    scrollPosition = GUILayout.BeginScrollView(scrollPosition, new GUILayoutOption[0]);
    GUILayout.Label(label, new GUILayoutOption[0]);
    GUILayout.EndScrollView();

    collapse = GUILayout.Toggle(collapse, collapseLabel, new GUILayoutOption[]{
      GUILayout.ExpandWidth(false)}
    );

    GUI.DragWindow(titleBarRect);

  }

  public void setBuilding(Building b)
  {

  }
  /// <summary>
  /// Sets a public instance or static property by name through reflection; returns without effect
  /// if there is no such property or it has no setter.
  /// </summary>
  static void PropertySet(object p, string propName, object value)
  {
    Type type = p.GetType();
    PropertyInfo info = type.GetProperty(propName);
    if (info == null)
      return;
    if (!info.CanWrite)
      return;
    info.SetValue(p, value, null);
  }

  /// <summary>
  /// Walks every public property of the runtime type and sets each writable one whose name matches
  /// exactly, skipping read-only matches.
  /// </summary>
  static void PropertySetLooping(object p, string propName, object value)
  {
    Type type = p.GetType();
    foreach (PropertyInfo prop in type.GetProperties())
    {
      if (prop.Name == propName)
      {
        if (!prop.CanWrite)
          continue;
        prop.SetValue(p, value, null);
      }
    }
  }

  /// <summary>
  /// Appends one "name: value" line per field of p's runtime type, public or not, instance or
  /// static, and returns the builder's whole text, including anything it already held.
  /// </summary>
  static string PropertyGetLooping(StringBuilder sb, object p)
  {
    const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    foreach (FieldInfo field in p.GetType().GetFields(flags))
    {
      sb.Append(field.Name).Append(": ").Append(field.GetValue(p)).AppendLine();
    }
    return sb.ToString();
  }

  public bool isTestingEntity(BaseGameEntity entity)
  {
    // True only while the panel is shown and entity is the current pick.
    return show && (baseGameEntity == entity);
  }
  public bool isTestingSingle()
  {
    // Reports only whether the panel is shown, whatever the pick.
    return show;
  }
}
