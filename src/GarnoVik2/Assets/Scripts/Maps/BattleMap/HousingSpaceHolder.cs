/// <summary>
/// An owner that accepts housing space and reports how much is available.
/// </summary>
public interface HousingSpaceHolder
{
    void addHousingSpace(int hs);

    int getHousingSpaceAvaliable();
}
