// Stand-in for the SocketIO for Unity client's JSONObject: a JSON payload held as its text.
using System.Collections.Generic;
using SimpleJSON;

public class JSONObject
{
    private readonly string json;

    public JSONObject(string json)
    {
        this.json = string.IsNullOrWhiteSpace(json) ? "null" : json.Trim();
    }

    public JSONObject(Dictionary<string, string> fields)
    {
        JSONClass obj = new JSONClass();
        if (fields != null)
        {
            foreach (KeyValuePair<string, string> field in fields)
            {
                obj[field.Key] = field.Value;
            }
        }
        json = obj.ToString();
    }

    public override string ToString()
    {
        return json;
    }
}
