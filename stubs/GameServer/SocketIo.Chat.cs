// Stand-in for the game's server: the chat rooms on its socket, "global" and each clan's room under the clan's tag (its members only).
// ChatOpened is answered with "ChatConnection:<room>" and the room's last messages, newest first; each ChatMessage goes to everyone in
// the room, the sender included, as "ChatMessage:<room>". The rooms' messages are kept in memory while the server runs.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
    public partial class SocketIo
    {
        const int ChatHistory = 50;
        const string GlobalRoom = "global";

        static readonly Dictionary<string, List<JsonObject>> chatRooms = new Dictionary<string, List<JsonObject>>();

        async Task OnChat(string name, JsonObject data)
        {
            string room = data?["room"]?.ToString() ?? "";
            List<string> members = null;
            if (room != GlobalRoom)
            {
                lock (world.Sync)
                {
                    members = world.Clans.Select(c => c.Value).FirstOrDefault(c => c["ct"]?.ToString() == room)?["roster"]
                        .AsArray().Select(m => m["pid"].ToString()).ToList();
                }
                if (members == null || !members.Contains(player.Id))
                {
                    return;
                }
            }
            // The sender is the signed-in player, whatever id the message names.
            JsonObject message = data.DeepClone().AsObject();
            message["CPID"] = player.Id;
            JsonArray last;
            lock (chatRooms)
            {
                List<JsonObject> kept;
                if (!chatRooms.TryGetValue(room, out kept))
                {
                    chatRooms[room] = kept = new List<JsonObject>();
                }
                if (name == "ChatMessage")
                {
                    kept.Add(message);
                    kept.RemoveRange(0, System.Math.Max(0, kept.Count - ChatHistory));
                    last = null;
                }
                else
                {
                    last = new JsonArray(Enumerable.Reverse(kept).Select(m => (JsonNode)m.DeepClone()).ToArray());
                }
            }
            if (last != null)
            {
                await Emit("ChatConnection:" + room, new JsonObject { ["msgs"] = last });
                return;
            }
            EmitTo(members, "ChatMessage:" + room, message);
        }
    }
}
