using UnityEngine;

public class BigMapGameEntity : MapGameEntity
{
	// BigMap reference, this is always here
	public BigMap world;

	/// <summary>
	/// Sets the ID and bounding radius, then stores the world. It always returns true.
	/// </summary>
	virtual public bool init(BigMap world, float boudingRad, int ID)
	{
		init(ID);
		setBoundingRadius(boudingRad);
		this.world = world;
		
		return true;
	}

}
