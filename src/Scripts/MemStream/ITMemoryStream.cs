/*
 * Contract for objects that save, restore and check their state in a TMemoryStream.
 */
namespace GarnoVik.MemStream
{
	public interface ITMemoryStream
	{
		void SaveState(TMemoryStream memStream);

		void RestoreState(TMemoryStream memStream);

		void AssertState(TMemoryStream memStream);
	}
}
