/*
 * Declares an empty model that adds nothing to BaseModel.
 */
using System;
 
[Serializable]
public class TutorialOldGuModel : BaseModel<TutorialOldGuModel>
{
}
