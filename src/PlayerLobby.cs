/*
 * Represents one player in the networked lobby and keeps the lobby window's player lines in step
 * with its name, slot and ping. When the local client gains authority, it builds its name from the
 * player count and stores it in the profile and the window. It then sends its info through a
 * command that the server relays by RPC to every client, where each copy fills the line for its
 * slot. The same command-then-RPC pairing moves a player between slots, shows the loading screen
 * and keeps the lobby canvas across scene loads.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PlayerLobby : NetworkLobbyPlayer
{
    /// <summary>
    /// SyncVar fields are written on the server and pushed to clients, while the RPCs below also
    /// write them on each client directly.
    /// </summary>
    [SyncVar]
    private string nickname;

    [SyncVar]
    private byte slotId;

    [SyncVar]
    private int ping;

    public string Nickname
    {
        get { return nickname; }
        set { nickname = value; }
    }

    public byte SlotID
    {
        get { return slotId; }
        set { slotId = value; }
    }

    public int Ping
    {
        get { return ping; }
        set { ping = value; }
    }

    public override void OnStartAuthority()
    {
        base.OnStartAuthority();

        SetDataLobbyPlayer_Local();

        Debug.Log("Authorited id=" + SlotID);
    }

    public struct PlayerInfo
    {
        public string nickname;
        public byte slotId;
        public int ping;
    }

    /// <summary>
    /// Copies the three synced fields into or out of one PlayerInfo value so they travel as a
    /// single command or RPC argument.
    /// </summary>
    PlayerInfo Info
    {
        get
        {
            PlayerInfo inf;
            inf.nickname = nickname;
            inf.slotId = slotId;
            inf.ping = ping;
            return inf;
        }
        set
        {
            nickname = value.nickname;
            slotId = value.slotId;
            ping = value.ping;
        }
    }

    private enum Numbers { One, Two, Three, Four, Five, Six, Seven, Eight, Nine, Ten }

    public override void OnStartClient()
    {
        base.OnStartClient();

        Debug.Log("Client started id=" + SlotID);
    }

    public override void OnClientEnterLobby()
    {
        base.OnClientEnterLobby();

        MultiplayerWindow.instance.mpLobby.GetPlayerLine(Info.slotId).SetInfo(Info);
        MultiplayerWindow.instance.mpLobby.AddPlayer(this);

        Debug.Log($"On client enter: Nickname = {nickname}, slotID={slotId}");
    }

    private void SetDataLobbyPlayer_Local()
    {
        MultiplayerWindow.instance.LocalLobbyPlayer = this;
        // The name is "Player_" plus the enum name for the player count minus one, so a count of 3
        // gives (Numbers)2 and "Player_Two".
        Profile.GetInstance().Data.GetField("Player").GetField("Network_ID").str = "Player_" + (Numbers)(MultiplayerWindow.instance.PlayersCount - 1);
        MultiplayerWindow.instance.NicknameValue = Profile.GetInstance().Data.GetField("Player").GetField("Network_ID").str;
        nickname = MultiplayerWindow.instance.NicknameValue;
        
        // Sends the info to the server, which relays it to all clients, and also fills the local
        // line at once.
        CmdSetPlayerInfo(Info);
        MultiplayerWindow.instance.mpLobby.GetPlayerLine(slotId).SetInfo(Info);

        Debug.Log($"Local client: Nickname = {Info.nickname}, slotID={Info.slotId}");
    }

    [Command]
    public void Cmd_CallLoadingScreen()
    {
        Rpc_CallLoadingScreen();
    }

    [ClientRpc]
    void Rpc_CallLoadingScreen()
    {
        // Skipped on the host, where isServer is true, while other clients replace
        // loadingController with a cloned instance of it.
        if(!isServer)
        {
            MultiplayerWindow.instance.loadingController = Instantiate(MultiplayerWindow.instance.loadingController);
        }
    }

    [Command]
    public void Cmd_SetDontDestroy()
    {
        Rpc_SetDontDestroy();

    }

    [ClientRpc]
    public void Rpc_SetDontDestroy()
    {
        DontDestroyOnLoad(MultiplayerWindow.instance.canvassoul.gameObject);
    }

    [Command]
    public void CmdCallChangePosition(byte newSlotID)
    {
        RpcChangePos(newSlotID);
    }

    [ClientRpc]
    public void RpcChangePos(byte newSlotID)
    {
        MultiplayerWindow.instance.mpLobby.GetPlayerLine(newSlotID).SetInfo(Info);

        Debug.Log($"RpcChangePos: Nickname = {Info.nickname}, slotID={Info.slotId}");

        MultiplayerWindow.instance.mpLobby.GetPlayerLine(slotId).LeaveLine();
        slotId = newSlotID;
    }

    [Command]
    public void CmdSetPlayerInfo(PlayerInfo info)
    {
        RpcSetPlayerInfo(info);
    }

    [ClientRpc]
    public void RpcSetPlayerInfo(PlayerInfo info)
    {
        // Writing Info overwrites all three fields on this client, so the line chosen next uses
        // the incoming slot.
        Info = info;
     

        MultiplayerWindow.instance.mpLobby.GetPlayerLine(Info.slotId).SetInfo(Info);
        Debug.Log($"RpcSetInfo: Nickname = {Info.nickname}, slotID={Info.slotId}");
    }

    public void OnClickReady(bool ready)
    {
        if (ready)
        {
            SendReadyToBeginMessage();
        }
        else
        {
            SendNotReadyToBeginMessage();
        }
    }
    public override void OnClientReady(bool readyState)
    {
        MultiplayerWindow.instance.mpLobby.GetPlayerLine(Info.slotId).Ready(readyState);
    }

    public void OnDestroy()
    {
        MultiplayerWindow.instance.mpLobby.GetPlayerLine(slotId).LeaveLine();
        MultiplayerWindow.instance.mpLobby.RemovePlayer(this);
    }

    // The senders that the network code generator writes for each command; in a one-process host session they run the body.
    public void CallCmd_CallLoadingScreen() { Cmd_CallLoadingScreen(); }
    public void CallCmd_SetDontDestroy() { Cmd_SetDontDestroy(); }
}
