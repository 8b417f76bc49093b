/*
 * Fetches the player and clan leaderboards with HTTP GET and turns each answer into fixed-size
 * LBEntry arrays. reqLeaderBoard or reqClanLeaderBoard sends a GetLeaderBoard action. Its callback
 * stores the response (null on failure), sets the shared reqArrived flag and raises the matching
 * event. The caller then has to call the matching load*Sync. That call clears and refills the
 * arrays that the getters and the rank lookups read. Both lists share one arrival flag and one
 * payout time.
 */
using SimpleJSON;
using GarnoVik.Game;

namespace GarnoVik.LeaderBoard
{
    // Top players and top clans, asked of the game server. A request arrives asynchronously
    // (OnReqArrived / OnClanReqArrived); load*Sync then copies it into the entry arrays.
    // Server answer: { "l": [entries, best first], "t": [last week's top three], "ct": next honor payout time (sec) }.
    public class LeaderBoard
    {
        public delegate void ReqArrived();

        public event ReqArrived OnReqArrived;
        public event ReqArrived OnClanReqArrived;

        /// <summary>
        /// Size of both last-week arrays; load never copies more than this many rows from "t".
        /// </summary>
        private const int TOP_THREE = 3;

        private LBEntry[] players;
        private LBEntry[] clans;
        private LBEntry[] lastTopThreePlayers;
        private LBEntry[] lastTopThreeClans;
        /// <summary>
        /// Shared by both lists, so it holds the "ct" of whichever load last succeeded; a load with
        /// a null response keeps the old value.
        /// </summary>
        private double nextHonorPayoutCt;

        private JSONNode playersRes;
        private JSONNode clansRes;
        /// <summary>
        /// One flag for both requests, so it turns true on whichever answer comes first after the
        /// latest req* call.
        /// </summary>
        private bool reqArrived;

        /// <summary>
        /// capacity caps how many rows are kept; with capacity 50, a server list of 80 rows keeps
        /// only the first 50.
        /// </summary>
        public LeaderBoard(int capacity)
        {
            players = new LBEntry[capacity];
            clans = new LBEntry[capacity];
            lastTopThreePlayers = new LBEntry[TOP_THREE];
            lastTopThreeClans = new LBEntry[TOP_THREE];
        }

        public void reqLeaderBoard()
        {
            // Reset before sending so doesReqArrived reports only answers to this round of
            // requests.
            reqArrived = false;
            GameClient client = Client.getClientSingleton();
            client.sendAction(new GetLeaderBoard(client, "/leaderboard/players", onPlayersArrived));
        }

        public void reqClanLeaderBoard()
        {
            reqArrived = false;
            GameClient client = Client.getClientSingleton();
            client.sendAction(new GetLeaderBoard(client, "/leaderboard/clans", onClansArrived));
        }

        public bool doesReqArrived()
        {
            return reqArrived;
        }

        public void loadLeaderBoardSync()
        {
            // The current payout time is passed in so that a failed request leaves it unchanged.
            nextHonorPayoutCt = load(playersRes, players, lastTopThreePlayers, nextHonorPayoutCt);
        }

        public void loadClanLeaderBoardSync()
        {
            nextHonorPayoutCt = load(clansRes, clans, lastTopThreeClans, nextHonorPayoutCt);
        }

        public LBEntry[] getPlayers()
        {
            return players;
        }

        public LBEntry[] getClans()
        {
            return clans;
        }

        public LBEntry[] getLastTopThreePlayers()
        {
            return lastTopThreePlayers;
        }

        public LBEntry[] getLastTopThreeClans()
        {
            return lastTopThreeClans;
        }

        public double getNextHonorPayoutCt()
        {
            return nextHonorPayoutCt;
        }

        // Index of the main player in the loaded list, -1 when he is not in it.
        public int getPlayerRank()
        {
            string playerId = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
            // The rank is zero-based: the best player gives 0, and -1 means no match among the
            // loaded rows.
            for (int i = 0; i < players.Length; i++)
            {
                // Empty slots hold default entries with a null playerId, which the IsNullOrEmpty
                // test skips before the comparison.
                if (!string.IsNullOrEmpty(players[i].playerId) && players[i].playerId == playerId)
                {
                    return i;
                }
            }
            return -1;
        }

        // Index of the main player's clan in the loaded list, -1 when he has no clan or it is not in it.
        public int getClanRank()
        {
            ClanSys clanSys = Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys();
            if (clanSys == null || !clanSys.hasClan())
            {
                return -1;
            }
            string clanId = clanSys.getClanInfo().id;
            for (int i = 0; i < clans.Length; i++)
            {
                if (!string.IsNullOrEmpty(clans[i].clanId) && clans[i].clanId == clanId)
                {
                    return i;
                }
            }
            return -1;
        }

        private void onPlayersArrived(ClientAction action)
        {
            // A failed action stores null, and the next loadLeaderBoardSync then clears the arrays
            // instead of reading stale data.
            playersRes = action.success() ? action.getResponse() : null;
            reqArrived = true;
            if (OnReqArrived != null)
            {
                OnReqArrived();
            }
        }

        private void onClansArrived(ClientAction action)
        {
            clansRes = action.success() ? action.getResponse() : null;
            reqArrived = true;
            if (OnClanReqArrived != null)
            {
                OnClanReqArrived();
            }
        }

        private static double load(JSONNode res, LBEntry[] entries, LBEntry[] topThree, double payoutCt)
        {
            // Both arrays are cleared first so rows from an earlier, longer answer don't linger.
            // For example, with capacity 50, an earlier 50 rows and now 30, slots 30 to 49 become
            // default entries.
            System.Array.Clear(entries, 0, entries.Length);
            System.Array.Clear(topThree, 0, topThree.Length);
            if (res == null)
            {
                return payoutCt;
            }

            JSONArray list = res["l"].AsArray;
            // Copying stops at the shorter of the JSON list and the array.
            for (int i = 0; i < list.Count && i < entries.Length; i++)
            {
                entries[i] = LBEntry.fromJson(list[i]);
            }

            JSONArray top = res["t"].AsArray;
            for (int i = 0; i < top.Count && i < topThree.Length; i++)
            {
                topThree[i] = LBEntry.fromJson(top[i]);
            }

            // On success the payout time is always replaced by "ct", read as a double.
            return res["ct"].AsDouble;
        }

        private class GetLeaderBoard : ClientAction
        {
            private string path;

            public GetLeaderBoard(GameClient client, string path, ActionComplete onCmdComplete) : base(client, onCmdComplete)
            {
                this.path = path;
            }

            public override void send()
            {
                // The request goes to GameClient.URI plus the leaderboard path, with the client's
                // headers.
                client.GET(GameClient.URI + path, client.headers, onRequestCompleteHandler);
            }

            private void onRequestCompleteHandler(string resStatus, string responseStr)
            {
                // The response is stored before onCmdComplete is called, so it is in place by the
                // time completion is reported.
                setResponseWWW(resStatus, responseStr);
                onCmdComplete();
            }
        }
    }
}
