/// <summary>
/// Character rows carry only what BaseModel&lt;CharacterModel&gt; provides; no fields or methods
/// are added.
/// </summary>
[System.Serializable]
public class CharacterModel : BaseModel<CharacterModel>
{
	public CharacterModel () {}
}
