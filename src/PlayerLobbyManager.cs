/*
 * Collects PlayerInfo values in the order AddPlayersInfo receives them, and PlayersInfo exposes
 * the whole list, which a caller can also replace.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class PlayerLobbyManager : NetworkBehaviour
{
    List<PlayerLobby.PlayerInfo> playersInfo = new List<PlayerLobby.PlayerInfo>();

    public List<PlayerLobby.PlayerInfo> PlayersInfo
    {
        get { return playersInfo; }
        set { playersInfo = value; }
    }

    public void Start()
    {
        
    }

    public void AddPlayersInfo(PlayerLobby.PlayerInfo info)
    {
        playersInfo.Add(info);
    }
}
