// Stand-in for Unity's 5.3 matchmaker service (UnityEngine.Networking.Match/.Types): an in-process list of matches, no network.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { }
}

namespace UnityEngine.Networking.Match
{
    public delegate void ResponseDelegate<T>(T response);

    public class BasicResponse
    {
        public bool success { get; set; }
        public string extendedInfo { get; set; } = "";
        public override string ToString() { return "[" + GetType().Name + "]-success:" + success + "-extendedInfo:" + extendedInfo; }
    }

    public class CreateMatchResponse : BasicResponse
    {
        public NetworkID networkId { get; set; }
    }

    public class JoinMatchResponse : BasicResponse { }

    public class ListMatchResponse : BasicResponse
    {
        public List<MatchDesc> matches { get; set; } = new List<MatchDesc>();
    }

    public class MatchDirectConnectInfo
    {
        public string privateAddress { get; set; }
    }

    public class MatchDesc
    {
        public NetworkID networkId { get; set; }
        public string name { get; set; }
        public int currentSize { get; set; }
        public int maxSize { get; set; }
        public List<MatchDirectConnectInfo> directConnectInfos { get; set; } = new List<MatchDirectConnectInfo>();
    }

    public class CreateMatchRequest
    {
        public string name { get; set; }
        public uint size { get; set; }
    }

    public class JoinMatchRequest
    {
        public NetworkID networkId { get; set; }
    }

    public class ListMatchRequest
    {
        public string nameFilter { get; set; }
        public bool includePasswordMatches { get; set; }
        public int eloScore { get; set; }
    }

    public class MatchInfo
    {
        /// <summary>
        /// Keeps nothing from the response, unlike Unity's MatchInfo, which takes the match's
        /// address, port and network id from it.
        /// </summary>
        public MatchInfo(JoinMatchResponse r) { }
    }

    /// <summary>The matchmaker client; every instance in the process shares one list of matches. Callbacks run at once.</summary>
    public class NetworkMatch : MonoBehaviour
    {
        const string Address = "127.0.0.1";
        static readonly List<MatchDesc> s_Matches = new List<MatchDesc>();
        static ulong s_NextId;

        /// <summary>
        /// matchAdvertise and matchPassword are dropped, so every match is listed by ListMatches
        /// and none needs a password to join.
        /// </summary>
        public void CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, ResponseDelegate<CreateMatchResponse> callback)
        {
            CreateMatch(new CreateMatchRequest { name = matchName, size = matchSize }, callback);
        }

        public void CreateMatch(CreateMatchRequest req, ResponseDelegate<CreateMatchResponse> callback)
        {
            var host = new MatchDirectConnectInfo { privateAddress = Address };
            var match = new MatchDesc
            {
                networkId = (NetworkID)(++s_NextId), name = req.name, currentSize = 1, maxSize = (int)req.size,
                directConnectInfos = new List<MatchDirectConnectInfo> { host }
            };
            s_Matches.Add(match);
            callback(new CreateMatchResponse
            {
                success = true, networkId = match.networkId
            });
        }

        public void ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, ResponseDelegate<ListMatchResponse> callback)
        {
            List<MatchDesc> found = s_Matches.Where(m => (m.name ?? "").Contains(matchNameFilter ?? ""))
                .Skip(startPageNumber * resultPageSize).Take(resultPageSize).ToList();
            callback(new ListMatchResponse { success = true, matches = found });
        }

        public void JoinMatch(JoinMatchRequest req, ResponseDelegate<JoinMatchResponse> callback)
        {
            MatchDesc match = s_Matches.FirstOrDefault(m => m.networkId == req.networkId);
            if (match == null) { callback(new JoinMatchResponse { success = false, extendedInfo = "Match not found" }); return; }
            callback(new JoinMatchResponse { success = true });
        }

        public void DestroyMatch(NetworkID netId, ResponseDelegate<BasicResponse> callback)
        {
            bool removed = s_Matches.RemoveAll(m => m.networkId == netId) > 0;
            callback(new BasicResponse { success = removed, extendedInfo = removed ? "" : "Match not found" });
        }
    }
}
