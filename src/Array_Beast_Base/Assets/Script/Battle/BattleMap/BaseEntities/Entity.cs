/*
 * Plain, non-MonoBehaviour base that stores an integer id, with a message handler that declines
 * every telegram by returning false until overridden.
 */
using UnityEngine;

public class Entity
{
    protected int id;

    public Entity(int id)
    {
        setID(id);

    }
    public void setID(int val)
    {
        id = val;
    }

    public virtual bool handleMessage(Telegram telegram)
    {
        return false;
    }

    public int getID()
    {
        return id;
    }

    protected bool isMyID(int idOther)
    {
        return id == idOther;
    }
}
