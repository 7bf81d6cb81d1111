using SocketUtilities;
using System;
using System.Collections.Concurrent;
using UnityEngine;
using TalteTix;

/// <summary>
/// Class ManagerRemote.
/// </summary>
/// <seealso cref="Manager" />
public class ManagerRemote : Manager
{
    #region Attributes

    /// <summary>
    /// Is the remote server running.
    /// </summary>
    public bool Started;

    #endregion

    #region Accessors

    /// <summary>
    /// Gets or sets the buffer.
    /// </summary>
    /// <value>The buffer.</value>
    public ConcurrentQueue<(Guid, string)> Buffer { get; set; }

    #endregion

    #region Variables

    /// <summary>
    /// The TCP server.
    /// </summary>
    private TcpServer tcpServer;

    #endregion

    #region Methods

    /// <summary>
    /// Initializes the remote manager.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        Buffer = new ConcurrentQueue<(Guid, string)>();
        tcpServer = new TcpServer();
        tcpServer.TcpServerEvent += OnTcpServerEvent;
        ManagerApplication.DataApplication.GetSettingRemoteInterface().Values = HostInfos.AdaptaterList;
        ManagerApplication.DataApplication.GetSettingRemoteInterface().ValueChanged += OnRemoteInterfaceValueChanged;
        ManagerApplication.DataApplication.GetSettingRemotePort().ValueChanged += OnRemotePortValueChanged;
        StartRemoteServer();
    }

    /// <summary>
    /// Starts the remote server.
    /// </summary>
    private void StartRemoteServer()
    {
        StopRemoteServer();
        if (tcpServer != null)
        {
            try
            {
                tcpServer.StartServer(ManagerApplication.DataApplication.GetRemoteInterfaceIndex(), ManagerApplication.DataApplication.GetRemotePort(), ProcessData, 100000);
            }
            catch (Exception exception)
            {
                ManagerUI.ModalBox("Remote server error", exception.ToString(), true);
            }
        }
    }

    /// <summary>
    /// Stops the remote server.
    /// </summary>
    private void StopRemoteServer()
    {
        if (tcpServer != null)
        {
            tcpServer.StopServer();
        }
        Started = false;
    }

    /// <summary>
    /// Processes the received data.
    /// </summary>
    /// <param name="clientId">The client ID.</param>
    /// <param name="data">Received data.</param>
    private void ProcessData(Guid clientId, string data)
    {
        // the sent data is different from the reply
        if (data != "ack")
        {
            Reply(clientId, "ack");
            // enqueue the data
            Buffer.Enqueue((clientId, data));
            ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Enqueued: " + data);
        }
    }

    /// <summary>
    /// Sends the specified data to the given client.
    /// </summary>
    /// <param name="clientId">Client ID.</param>
    /// <param name="data">Data.</param>
    public void Send(Guid clientId, string data)
    {
        tcpServer.Send(clientId, data);
    }

    /// <summary>
    /// Replies the specified data to the given client.
    /// </summary>
    /// <param name="clientId">Client ID.</param>
    /// <param name="data">Data.</param>
    public void Reply(Guid clientId, string data)
    {
        tcpServer.Reply(clientId, data);
    }

    /// <summary>
    /// Called when [remote interface value changed].
    /// </summary>
    private void OnRemoteInterfaceValueChanged(object obj, EventArgs args)
    {
        StartRemoteServer();
    }

    /// <summary>
    /// Called when [remote port value changed].
    /// </summary>
    private void OnRemotePortValueChanged(object obj, EventArgs args)
    {
        StartRemoteServer();
    }

    /// <summary>
    /// Called when [TCP server event].
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="args">Arguments.</param>
    private void OnTcpServerEvent(object obj, TcpServer.TcpServerEventArgs args)
    {
        switch (args.TcpServerEventType)
        {
            case TcpServer.TcpServerEventArgs.TcpServerEventTypes.StateChanged:
                {
                    if (tcpServer.ServerState == TcpServer.ServerStates.Launched)
                    {
                        Started = true;
                    }
                    else
                    {
                        Started = false;
                    }
                    ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Server State: " + tcpServer.ServerState.ToString());
                    break;
                }
            case TcpServer.TcpServerEventArgs.TcpServerEventTypes.Error:
                {
                    ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Server Error:  - " + args.Message, true);
                    break;
                }
            case TcpServer.TcpServerEventArgs.TcpServerEventTypes.Info:
                {
                    ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Server Info:  - " + args.Message);
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Close this manager.
    /// </summary>
    public void Close()
    {
        Initialized = false;
        ManagerApplication.DataApplication.GetSettingRemoteInterface().ValueChanged -= OnRemoteInterfaceValueChanged;
        ManagerApplication.DataApplication.GetSettingRemotePort().ValueChanged -= OnRemotePortValueChanged;
        StopRemoteServer();
    }

    #endregion

    #region Behaviors

    /// <summary>
    /// Built-in Unity method called every frame.
    /// </summary>
    private void Update()
    {
        if (Started && Buffer.TryDequeue(out var data))
        {
            ManagerCommands.ProcessCommandLine(data.Item2);
        }
    }

    /// <summary>
    /// Built-in Unity method called when the gameObject will be destroyed.
    /// </summary>
    private void OnDestroy()
    {
        Close();
    }

    #endregion
}
