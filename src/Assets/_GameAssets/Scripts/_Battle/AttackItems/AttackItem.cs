// One slot of the attacker's deploy bar: a stack of units, the clan squad or a spell.
public abstract class AttackItem
{
    protected int _startCount;
    /// <summary>
    /// spawn() increments this without checking canSpawn, so callers check canSpawn before
    /// spawning.
    /// </summary>
    protected int _spawnCount;
    /// <summary>
    /// Once set by spawn, this stays true until setSpawn(false).
    /// </summary>
    protected bool _hasSpawn;
    /// <summary>
    /// Set by AttackItems.addItem; SpellItem reads the current mana through it.
    /// </summary>
    protected AttackItems _owner;

    protected AttackItem(int startCount, int spawnCount)
    {
        _startCount = startCount;
        _spawnCount = spawnCount;
    }

    // TID_ATTACK_ITEM_UNIT, TID_ATTACK_ITEM_SQUAD or TID_ATTACK_ITEM_SPELL.
    public abstract TID getAttackItemTID();

    public abstract ICommonModel getCommonModel();

    public virtual TID getTID()
    {
        return getCommonModel().getTID();
    }

    public virtual int getLevel()
    {
        return getCommonModel().getLevel();
    }

    public void setOwner(AttackItems owner)
    {
        _owner = owner;
    }

    public int getStartCount()
    {
        return _startCount;
    }

    public int getSpawnCount()
    {
        return _spawnCount;
    }

    public virtual int getRemainingCount()
    {
        // For example, startCount 5 with 2 spawned leaves 3.
        return _startCount - _spawnCount;
    }

    public virtual bool isMoreThanZero()
    {
        return getRemainingCount() > 0;
    }

    public virtual bool canSpawn()
    {
        return getRemainingCount() > 0;
    }

    public bool getHasSpawn()
    {
        return _hasSpawn;
    }

    public void setSpawn(bool hasSpawn)
    {
        _hasSpawn = hasSpawn;
    }

    /// <summary>
    /// Subclasses that override this should call the base, or the count and the flag are not
    /// updated.
    /// </summary>
    public virtual void spawn()
    {
        _spawnCount++;
        _hasSpawn = true;
    }
}
