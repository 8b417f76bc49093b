// Stand-in for the SocketIO for Unity client: an event received from the server (name and payload).
using SimpleJSON;

namespace SocketIO
{
    public class SocketIOEvent
    {
        public string name;
        public JSONObject data;
        public JSONNode dataNode;

        public SocketIOEvent(string name)
            : this(name, null)
        {
        }

        public SocketIOEvent(string name, string json)
        {
            this.name = name;
            if (json != null)
            {
                data = new JSONObject(json);
                dataNode = JSONNode.Parse(json);
            }
        }

        public override string ToString()
        {
            return "[SocketIOEvent: name=" + name + ", data=" + data + "]";
        }
    }
}
