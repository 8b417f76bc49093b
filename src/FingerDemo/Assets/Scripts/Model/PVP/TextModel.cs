/*
 * Returns a localized text row's value for the current game language, with optional placeholder
 * substitution. The string overload picks a language column with a switch on GameInfo's
 * gameLanguage. It then applies each key/value pair in turn with String.Replace. The TID overload
 * passes its ToString() text to the string overload.
 */
using System;
using System.Collections.Generic;
 
[Serializable]
public class TextModel : BaseModel<TextModel>
{
    /// <summary>
    /// Angle-bracket tokens shaped to serve as replacement keys, for example Tags.Level paired with
    /// "3".
    /// </summary>
    public static class Tags
    {
        public const string Current = "<current>";
        public const string Count = "<count>";
        public const string Level = "<level>";
        public const string Number = "<number>";
        public const string Subject = "<subject>";
        public const string Node = "<node>";
        public const string Resource = "<resource>";
        public const string NumberToUpdate = "<numberToUpdate>";
        public const string X = "<x>";
        public const string Y = "<y>";
    }

    public String Name;
    public String EN;
    public String FR;
    public String DE;
    public String ES;
    public String IT;
    public String NL;
    public String NO;
    public String PT;
    public String TR;
    public String JP;
    public String CN;
    public static string findByNameAndReplaceLbs(string name ,
		 params KeyValuePair<string, string>[] replaceLbs)
    {
        string returnValue = string.Empty;

        switch (Singleton<GameInfo>.Instance.gameLanguage)
        {
            case GameInfo.Language.EN:
                returnValue = BaseModel<TextModel>.FindByName(name).EN;
                break;
            case GameInfo.Language.FR:
                returnValue = BaseModel<TextModel>.FindByName(name).FR;
                break;
            case GameInfo.Language.DE:
                returnValue = BaseModel<TextModel>.FindByName(name).DE;
                break;
            case GameInfo.Language.ES:
                returnValue = BaseModel<TextModel>.FindByName(name).ES;
                break;
            case GameInfo.Language.IT:
                returnValue = BaseModel<TextModel>.FindByName(name).IT;
                break;
            case GameInfo.Language.NL:
                returnValue = BaseModel<TextModel>.FindByName(name).NL;
                break;
            case GameInfo.Language.NO:
                returnValue = BaseModel<TextModel>.FindByName(name).NO;
                break;
            case GameInfo.Language.PT:
                returnValue = BaseModel<TextModel>.FindByName(name).PT;
                break;
            case GameInfo.Language.TR:
                returnValue = BaseModel<TextModel>.FindByName(name).TR;
                break;
            // Any other language value leaves returnValue as string.Empty, which is returned after
            // the replacement loop.
            default:
                break;
        }

		// Pairs apply in order, each over the output of the previous one, and every occurrence is
		// replaced: "Lv <level>/<level>" with ("<level>", "5") gives "Lv 5/5". A null key or value
		// throws on ToString, and an empty key makes String.Replace throw.
		for(int i = 0; i < replaceLbs.Length;++i) {
			var r = replaceLbs[i];
			returnValue = returnValue.Replace(r.Key.ToString(),r.Value.ToString());
		}

        return returnValue;
    }

    /// <summary>
    /// Uses the TID's ToString() text as the row name.
    /// </summary>
    public static string findByNameAndReplaceLbs(TID TIDasName ,
		 params KeyValuePair<string, string>[] replaceLbs)
    {
        return findByNameAndReplaceLbs(TIDasName.ToString(), replaceLbs);
    }
}
