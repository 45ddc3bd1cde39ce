/*
 * Extends the UNET network manager to log server and client lifecycle callbacks, spawn a
 * persistent player object per added player, and pass disconnects and errors on to
 * Kernel.Multiplayers and MultiplayerManager. On the client, a successful connect readies the
 * connection, requests player controller 0, and only then raises OnConnect, so subscribers run
 * after the add-player request has been sent.
 */
using UnityEngine;
using System;
using Quavetro.Game;
using Engine;


using UnityEngine.Networking;

namespace Quavetro.Game.Utils
{
  public class NetworkManagerWrapper : NetworkManager
  {
    public delegate void OnConnectHandler( NetworkConnection connection );

    private OnConnectHandler onConnect;
    public event OnConnectHandler OnConnect
    {
      // Removing before adding keeps each handler subscribed at most once, so adding the same
      // handler twice still fires it once per connect.
      add
      {
        onConnect -= value;
        onConnect += value;
      }
      remove { onConnect -= value; }
    }

    public string ExternalIP { get { return "NA"; } }

    public string IP { get { return "NA"; } }

    public override void OnServerConnect( NetworkConnection conn )
    {
      Debug.Log( "OnServerConnect " + conn.address + " " + conn.connectionId );
    }

    public override void OnServerDisconnect( NetworkConnection conn )
    {
      Debug.Log( "OnServerDisconnect" );
      // The updater is told about the departing connection id before the player objects owned by
      // that connection are destroyed.
      Kernel.Multiplayers.updater.OnPlayerDisconnected( conn.connectionId );
      NetworkServer.DestroyPlayersForConnection( conn );
    }

    public override void OnServerReady( NetworkConnection conn )
    {
      NetworkServer.SetClientReady( conn );
      Debug.Log( "OnServerReady " + networkAddress + ":" + networkPort + " IP " + IP + " external IP " + ExternalIP );
    }

    public override void OnServerAddPlayer( NetworkConnection conn, short playerControllerId )
    {
      Debug.Log( "OnServerAddPlayer " + conn.connectionId );
      GameObject player = UnityEngine.Object.Instantiate( playerPrefab, Vector3.zero, Quaternion.identity );
      player.name = "[MP_Player]";
      // Keeps the spawned player alive across scene loads; it is created at the origin and then
      // registered to the connection under the requested controller id.
      UnityEngine.Object.DontDestroyOnLoad( player );

      NetworkServer.AddPlayerForConnection( conn, player, playerControllerId );
    }

    public override void OnServerRemovePlayer( NetworkConnection conn, PlayerController player )
    {
      Debug.Log( "OnServerRemovePlayer" );
      base.OnServerRemovePlayer( conn, player );
    }

    public override void OnServerError( NetworkConnection conn, int errorCode )
    {
      Debug.Log( "OnServerError" );
      MultiplayerManager.ShowError( "SERVER_NOTAVAILABLE" );
    }

    public override void OnClientConnect( NetworkConnection conn )
    {
      Debug.Log( "OnClientConnect " + conn.connectionId );

      ClientScene.Ready( conn );
      ClientScene.AddPlayer( 0 );

      if ( onConnect != null )
        onConnect( conn );
    }

    public override void OnClientDisconnect( NetworkConnection conn )
    {
      Debug.Log( "OnClientDisconnect" );
      // Stops the client first, then resets the updater's server state to NONE.
      StopClient();
      Kernel.Multiplayers.updater.ServerState = MultiplayerUpdater.ServerStateID.NONE;
    }

    public override void OnClientError( NetworkConnection conn, int errorCode )
    {
      Debug.Log( "OnClientError" );
      base.OnClientError( conn, errorCode );

      MultiplayerManager.ShowError( "SERVER_NOTAVAILABLE" );
    }

    public override void OnClientNotReady( NetworkConnection conn )
    {
      Debug.Log( "OnClientNotReady" );
      base.OnClientNotReady( conn );
    }

  }
}
