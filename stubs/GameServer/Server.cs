// Stand-in for the game's server, written for this build.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LS2Server;
using LS2ServerLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// The game server on 127.0.0.1: one JSON message per line each way, a thread per connection,
    /// everything in memory. All shared state, and every write to a connection, is under one lock.
    /// </summary>
    public class Server
    {
        class Connection
        {
            public int Number;
            public TcpClient Client;
            public StreamWriter Writer;
            public int PlayerId; // 0 until logged in
        }

        static readonly ChatChannelInfo[] Channels =
        {
            new ChatChannelInfo { ID = 1, Name = "General", IsPublic = true },
            new ChatChannelInfo { ID = 2, Name = "Moderators", IsPublic = false },
        };

        readonly int m_port;
        readonly string m_version;
        readonly int m_privileges;
        readonly object m_lock = new object();
        readonly Dictionary<string, int> m_playerByDevice = new Dictionary<string, int>();
        readonly Dictionary<int, PlayerInfo> m_players = new Dictionary<int, PlayerInfo>();
        readonly List<Connection> m_connections = new List<Connection>();
        int m_nextMessageId = 1;
        int m_nextConnection = 1;
        TcpListener m_listener;

        public Server(int port, string version, int privileges)
        {
            m_port = port;
            m_version = version;
            m_privileges = privileges;
        }

        /// <summary>Starts listening; returns the actual port.</summary>
        public int Start()
        {
            m_listener = new TcpListener(IPAddress.Loopback, m_port);
            m_listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
            return ((IPEndPoint)m_listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            m_listener.Stop();
            lock (m_lock)
                foreach (Connection c in m_connections)
                    c.Client.Close();
        }

        /// <summary>An operator command: ban PLAYER_ID REASON..., remove MESSAGE_ID, say TEXT...</summary>
        public void Command(string line)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            string rest = words.Length > 1 ? words[1].Trim() : "";
            lock (m_lock)
            {
                switch (words[0])
                {
                    case "ban":
                        string[] ban = rest.Split(' ', 2);
                        if (!int.TryParse(ban[0], out int playerId))
                            break;
                        string reason = ban.Length > 1 ? ban[1].Trim() : "";
                        var banned = m_connections.Where(c => c.PlayerId == playerId).ToList();
                        foreach (Connection c in banned)
                            Send(c, new Message(MessageType.BanPlayer, JsonConvert.SerializeObject(new { Reason = reason })));
                        Log($"banned player {playerId} ({banned.Count} connection(s)): {reason}");
                        return;
                    case "remove":
                        if (!int.TryParse(rest, out int messageId))
                            break;
                        Broadcast(new Message(MessageType.RemoveChatMessage, JsonConvert.SerializeObject(new { ID = messageId })));
                        Log($"removed chat message {messageId}");
                        return;
                    case "say":
                        if (rest.Length == 0)
                            break;
                        int id = m_nextMessageId++;
                        BroadcastChat(new ChatMessage { ID = id, PlayerID = 0, PlayerName = "System", Text = rest, Channel = 0 });
                        Log($"said chat message {id}");
                        return;
                }
            }
            Log("commands: ban PLAYER_ID REASON | remove MESSAGE_ID | say TEXT");
        }

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = m_listener.AcceptTcpClient(); }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { return; }
                var c = new Connection
                {
                    Client = client,
                    Writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" },
                };
                lock (m_lock)
                {
                    c.Number = m_nextConnection++;
                    m_connections.Add(c);
                }
                Log($"connection {c.Number} connected from {client.Client.RemoteEndPoint}");
                new Thread(() => Serve(c)) { IsBackground = true }.Start();
            }
        }

        void Serve(Connection c)
        {
            try
            {
                var reader = new StreamReader(c.Client.GetStream(), new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                        continue;
                    try { Handle(c, JsonConvert.DeserializeObject<Message>(line)); }
                    catch (Exception e) { Log($"connection {c.Number}: bad message ({e.Message}): {line}"); }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
            finally
            {
                lock (m_lock)
                {
                    m_connections.Remove(c);
                    UpdateOnline(c.PlayerId);
                }
                c.Client.Close();
                Log($"connection {c.Number} disconnected");
            }
        }

        void Handle(Connection c, Message msg)
        {
            lock (m_lock)
            {
                Log($"connection {c.Number}" + (c.PlayerId != 0 ? $" (player {c.PlayerId})" : "") + $": {msg.Type}");
                switch (msg.Type)
                {
                    case MessageType.Login:
                        string device = (string)JObject.Parse(msg.Data)["DeviceID"];
                        if (string.IsNullOrEmpty(device))
                            throw new InvalidDataException("Login without DeviceID");
                        if (!m_playerByDevice.TryGetValue(device, out int id))
                        {
                            id = m_playerByDevice.Count + 1;
                            m_playerByDevice[device] = id;
                            m_players[id] = new PlayerInfo { Name = "Player" + id, Country = "Unknown" };
                        }
                        int previous = c.PlayerId;
                        c.PlayerId = id;
                        UpdateOnline(previous);
                        PlayerInfo player = m_players[id];
                        player.Online = true;
                        player.LastLoginTime = DateTime.UtcNow;
                        Send(c, new Message(MessageType.LoginResponse,
                            JsonConvert.SerializeObject(new { PlayerID = id, Name = player.Name, Privileges = m_privileges })));
                        Log($"connection {c.Number} logged in as player {id} ({player.Name})");
                        break;
                    case MessageType.UpdatePlayerInfo:
                        if (!LoggedIn(c))
                            break;
                        PlayerInfo update = JsonConvert.DeserializeObject<PlayerInfo>(msg.Data);
                        PlayerInfo stored = m_players[c.PlayerId];
                        stored.Money = update.Money;
                        stored.Day = update.Day;
                        stored.Gold = update.Gold;
                        stored.TotalScore = update.TotalScore;
                        stored.JobID = update.JobID;
                        stored.JobLevel = update.JobLevel;
                        stored.PlayedTime = update.PlayedTime;
                        break;
                    case MessageType.PLAYER_INFO:
                        int wanted = (int)JObject.Parse(msg.Data)["Player_id"];
                        Send(c, new Message(MessageType.PLAYER_INFO_SCORE,
                            m_players.TryGetValue(wanted, out PlayerInfo info) ? JsonConvert.SerializeObject(info) : null));
                        break;
                    case MessageType.RequestServerTime:
                        Send(c, new Message(msg.Type, JsonConvert.SerializeObject(new { server_time = DateTime.UtcNow.ToString("o") })));
                        break;
                    case MessageType.GetClientStatus:
                        Send(c, new Message(msg.Type, JsonConvert.SerializeObject(new { version = m_version })));
                        break;
                    case MessageType.RequestChannelsList:
                        Send(c, new Message(MessageType.ChannelsListResponse, JsonConvert.SerializeObject(Channels)));
                        break;
                    case MessageType.Chat:
                        if (!LoggedIn(c))
                            break;
                        JObject chat = JObject.Parse(msg.Data);
                        BroadcastChat(new ChatMessage
                        {
                            ID = m_nextMessageId++,
                            PlayerID = c.PlayerId,
                            PlayerName = m_players[c.PlayerId].Name,
                            Text = (string)chat["text"],
                            Channel = (int)chat["channel"],
                        });
                        break;
                    case MessageType.CHEAT_DETECT:
                        Log($"CHEAT_DETECT from player {c.PlayerId}");
                        break;
                }
            }
        }

        bool LoggedIn(Connection c)
        {
            if (c.PlayerId == 0)
                Log($"connection {c.Number}: not logged in, ignored");
            return c.PlayerId != 0;
        }

        void UpdateOnline(int playerId)
        {
            if (playerId != 0)
                m_players[playerId].Online = m_connections.Any(o => o.PlayerId == playerId);
        }

        void BroadcastChat(ChatMessage chat)
        {
            Broadcast(new Message(MessageType.ChatResponse, JsonConvert.SerializeObject(chat)));
        }

        void Broadcast(Message msg)
        {
            foreach (Connection c in m_connections)
                if (c.PlayerId != 0)
                    Send(c, msg);
        }

        static void Send(Connection c, Message msg)
        {
            try { c.Writer.WriteLine(JsonConvert.SerializeObject(msg)); }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException) { } // its reader sees the close
        }

        static void Log(string line)
        {
            Console.WriteLine(line);
        }
    }
}
