using System.Collections.Generic;

// The spells currently affecting a unit; the last one added leads its behaviour.
public class UnitSpellSystem
{
    private Unit owner;
    private List<Spell> spells = new List<Spell>();

    public UnitSpellSystem(Unit owner)
    {
        this.owner = owner;
    }

    public void addSpell(Spell spell)
    {
        spells.Remove(spell);
        spells.Add(spell);
    }

    public Spell getCurSpell()
    {
        removeGone();
        return spells.Count > 0 ? spells[spells.Count - 1] : null;
    }

    public bool isSpellPressent()
    {
        return getCurSpell() != null;
    }

    public bool isAffectedBySpell(TID tid)
    {
        removeGone();
        for (int i = 0; i < spells.Count; i++)
        {
            if (spells[i].spellModel.TID == tid)
            {
                return true;
            }
        }
        return false;
    }

    public void clearSpell()
    {
        if (spells.Count > 0)
        {
            spells.RemoveAt(spells.Count - 1);
        }
    }

    // Spells whose game object was destroyed no longer affect the unit.
    private void removeGone()
    {
        spells.RemoveAll(s => s == null);
    }
}
