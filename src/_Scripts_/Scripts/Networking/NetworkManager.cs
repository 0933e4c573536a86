/*
 * The constructor subscribes to the listener and starts the LiteNetLib client, throwing if it
 * cannot start. Init must then connect, reading address and port from PlayerPrefs with
 * localhost:9050 as fallback. Received packets and disconnects reach the handlers through
 * PollEvents, so the caller must poll regularly. Send records a PendingCommand in a queue before
 * sending; each incoming reply takes the oldest entry, and a disconnect fails every entry still
 * queued.
 */
using System;
using System.Collections.Generic;
using LiteNetLib;
using SharedLogic;
using UnityEngine;

namespace Networking
{
    /// <summary>
    /// Клиент сервера на LiteNetLib. Команды уходят надёжно и по порядку, сервер отвечает на них в том же порядке,
    /// поэтому ответ отдаётся самой ранней команде, которая его ждёт.
    /// Адрес и порт сервера берутся из PlayerPrefs (ServerAddressKey, ServerPortKey).
    /// </summary>
    public class NetworkManager
    {
        public const string ServerAddressKey = "ServerAddress";
        public const string ServerPortKey = "ServerPort";
        private const string DefaultServerAddress = "localhost";
        private const int DefaultServerPort = 9050;
        /// <summary>
        /// Sent with the connection request; the server matches it to accept the peer.
        /// </summary>
        private const string ConnectionKey = "Networking";

        public static readonly bool IsLittleEndian = BitConverter.IsLittleEndian;

        private readonly EventBasedNetListener _listener = new EventBasedNetListener();
        private readonly NetManager _client;
        /// <summary>
        /// FIFO pairing of replies with requests, valid only because delivery is reliable-ordered
        /// and the server answers in order.
        /// </summary>
        private readonly Queue<PendingCommand> _pendingCommands = new Queue<PendingCommand>();
        private NetPeer _server;

        public NetworkManager()
        {
            _listener.NetworkReceiveEvent += OnNetworkReceive;
            _listener.PeerDisconnectedEvent += OnPeerDisconnected;
            _client = new NetManager(_listener);
            if (!_client.Start())
            {
                throw new InvalidOperationException("Failed to start network client");
            }
        }

        public void Init()
        {
            var address = PlayerPrefs.GetString(ServerAddressKey, DefaultServerAddress);
            var port = PlayerPrefs.GetInt(ServerPortKey, DefaultServerPort);
            // Connect returns the peer at once while the connection is still being set up.
            _server = _client.Connect(address, port, ConnectionKey);
        }

        public ConnectionState GetConnectionState()
        {
            // Before Init there is no peer, so the state reads as Disconnected.
            return _server?.ConnectionState ?? ConnectionState.Disconnected;
        }

        public void PollEvents()
        {
            _client.PollEvents();
        }

        public void Send(CmdRequest request, Action<byte[]> onResult, Action<CommandResponseException> onError = null)
        {
            var state = GetConnectionState();
            // Fails at once only here; onResult is then never called.
            if (state == ConnectionState.Disconnected || state == ConnectionState.ShutdownRequested)
            {
                onError?.Invoke(new CommandResponseException(request.Command, ResponseStatus.Error));
                return;
            }

            _pendingCommands.Enqueue(new PendingCommand(request.Command, onResult, onError));
            _server.Send(Serializer.Serialize(request), DeliveryMethod.ReliableOrdered);
        }

        private void OnNetworkReceive(NetPeer peer, NetPacketReader reader, byte channel, DeliveryMethod deliveryMethod)
        {
            var response = Serializer.Deserialize<CmdResponse>(reader.GetRemainingBytes());
            reader.Recycle();
            // A reply with no waiting command is dropped.
            if (_pendingCommands.Count == 0)
            {
                return;
            }

            var command = _pendingCommands.Dequeue();
            if (response.Status == ResponseStatus.Ok)
            {
                // Only Data is passed on; the reply's Command is not checked against the queued
                // one.
                command.OnResult(response.Data);
            }
            else
            {
                // This error carries the reply's command code, while a disconnect uses the queued
                // one.
                command.OnError?.Invoke(new CommandResponseException(response.Command, response.Status));
            }
        }

        /// <summary>
        /// Без соединения ответов не будет: ждущие команды завершаются ошибкой.
        /// </summary>
        private void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
        {
            Debug.LogWarning("Disconnected from server: " + disconnectInfo.Reason);
            // Drains the whole queue so no callback is left waiting.
            while (_pendingCommands.Count > 0)
            {
                var command = _pendingCommands.Dequeue();
                command.OnError?.Invoke(new CommandResponseException(command.Command, ResponseStatus.Error));
            }
        }

        private class PendingCommand
        {
            public readonly CommandsCodes Command;
            public readonly Action<byte[]> OnResult;
            public readonly Action<CommandResponseException> OnError;

            public PendingCommand(CommandsCodes command, Action<byte[]> onResult, Action<CommandResponseException> onError)
            {
                Command = command;
                OnResult = onResult;
                OnError = onError;
            }
        }
    }
}
