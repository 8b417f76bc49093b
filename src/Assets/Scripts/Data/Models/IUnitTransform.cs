// What a unit turns into (a unit model, a transform spell or a trap): the target unit and how long it lasts.
public interface IUnitTransform
{
    string getUnitName();

    int getUnitLevel();

    float getTransfDuration();

    int getMaxUnits();
}
