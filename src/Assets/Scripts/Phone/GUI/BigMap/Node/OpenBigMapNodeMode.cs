/// <summary>
/// Holds an Attack/Scout mode enum; the constructor and Start/Update bodies are empty.
/// </summary>
public class OpenBigMapNodeMode

{
	public enum OpenMode{Attack,Scout};
	
	public OpenBigMapNodeMode(BigMapGraphNode node)
	{
		
		
		
	}
	
	void Start ()
	{
		
		
		
		
	}
	
	void Update ()
	{
		
	}
}
