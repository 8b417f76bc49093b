// Game class (battle map): hierarchical cells where the attacker may not deploy (non-zero = protected).
public class SpawnProtectionAreaGrid : Grid
{
    public SpawnProtectionAreaGrid(int nRows, int nCols) : base(nRows, nCols)
    {
    }
}
