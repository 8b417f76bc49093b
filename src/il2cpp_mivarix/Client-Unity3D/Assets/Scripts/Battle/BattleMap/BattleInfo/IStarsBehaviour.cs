/// <summary>
/// Star counting for a battle, fed by buildings and by the current percentage.
/// </summary>
public interface IStarsBehaviour
{
    int incTotalStars(Building building);

    bool incCurStars(float currentPercentage);
}
