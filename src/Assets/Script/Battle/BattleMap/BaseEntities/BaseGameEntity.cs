/*
 * MonoBehaviour base for battle entities that holds an id, a cached transform and a 2D position.
 * Subclasses override update and join or leave the BattleBatchUpdate singleton through
 * scheduleUpdate and unschedule. setPos keeps the position field and the Transform in step.
 */
using UnityEngine;

public class BaseGameEntity : MonoBehaviour
{
    protected int id;

    // For common all children entities
    public Transform myTransform;
    
    // Position of the entity centered in its current cell.
    public Vector2 position;


    protected virtual void Awake()
    {
        myTransform = transform;   
    }

    public virtual void onGUI() { }

    virtual public void update(float dt){}

    public void scheduleUpdate()
    {
        Singleton<BattleBatchUpdate>.Instance.register(this);
    }

    public void unschedule()
    {
        Singleton<BattleBatchUpdate>.Instance.unRegister(this);
    }

    public void init(int id)
    {
        setID(id);
    }

    public virtual bool handleMessage(Telegram telegram)
    {
        return false;
    }

    public void setID(int val)
    {
        id = val;
    }

    public int getID()
    {
        return id;
    }

    protected bool isMyID(int idOther)
    {
        return id == idOther;
    }

    public Vector2 getPos()
    {
        return position;
    }

    public void setPos(Vector2 nPos)
    {
        position = nPos;

        // Both setPos overloads set the field first and then push it to the Transform through
        // CSTransform, so getPos and the scene agree.
        CSTransform.setPosition(transform, position);
    }

    public void setPos(float x, float y)
    {
        // Set changes the struct field in place before the same Transform update.
        position.Set(x, y);
        CSTransform.setPosition(transform, position);
    }

    virtual public void render() { }

}
