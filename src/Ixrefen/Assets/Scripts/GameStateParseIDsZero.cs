/*
 * Takes a SimpleJSON map node in its constructor and in parse, both with empty bodies.
 */
using SimpleJSON;

public class GameStateParseIDsZero
{
    public GameStateParseIDsZero(JSONNode mapNode)
    {
    }

    public void parse(JSONNode mapNode)
    {
    }
}
