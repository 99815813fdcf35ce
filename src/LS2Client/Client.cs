/*
 * Start creates the socket and hands it to a background thread that connects and reads. That
 * thread and main-thread calls share m_tcp, m_writer and m_queue. Each connection is known by its
 * TcpClient instance: the reading thread and Lost act only while m_tcp still holds that same
 * instance, so a closed or replaced connection cannot queue more work or report a second loss.
 * Queued actions run in order in Update on the main thread, where LoginController is told first
 * and the public events are raised after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LS2ServerLib;
using Newtonsoft.Json;
using UnityEngine;

namespace LS2Client
{
    /// <summary>
    /// The link to the game server: one JSON message per line over TCP. A background thread
    /// connects and reads; everything it gets is queued and raised on the main thread in Update.
    /// </summary>
    public class Client : MonoBehaviourSingleton<Client>
    {
        [SerializeField]
        private string m_address = "127.0.0.1";
        [SerializeField]
        private int m_port = 7777;

        public static event Action<Message> OnServerMessage;
        public static event Action OnConnectedEvent;
        public static event Action OnConnectionLostEvent;

        // Guards m_tcp, m_writer and m_queue; writes to the socket lock the writer itself.
        private readonly object m_lock = new object();
        private readonly Queue<Action> m_queue = new Queue<Action>();
        private TcpClient m_tcp;
        private StreamWriter m_writer;

        void Start()
        {
            var tcp = new TcpClient();
            // Stored before the thread starts, so Run's identity checks see this socket as the
            // current one.
            lock (m_lock)
                m_tcp = tcp;
            // A background thread does not keep the process alive at quit.
            new Thread(Run) { IsBackground = true, Name = "LS2Client" }.Start(tcp);
        }

        void Update()
        {
            while (true)
            {
                Action action;
                lock (m_lock)
                {
                    // The lock is held only to dequeue, so the reading thread can keep queuing
                    // while an action runs.
                    if (m_queue.Count == 0)
                        return;
                    action = m_queue.Dequeue();
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // A throwing action is logged, and the loop goes on with the next one.
                    Debug.LogException(e);
                }
            }
        }

        void OnDestroy()
        {
            Close();
        }

        void OnApplicationQuit()
        {
            Close();
        }

        /// <summary>Writes one message; while not connected it is dropped.</summary>
        public void SendServerMessage(Message message)
        {
            TcpClient tcp;
            StreamWriter writer;
            lock (m_lock)
            {
                tcp = m_tcp;
                writer = m_writer;
            }
            // m_writer is set only after a successful connect and cleared on loss, so null covers
            // both not yet connected and lost.
            if (writer == null)
            {
                Debug.Log("Client: not connected, " + message.Type + " message dropped");
                return;
            }
            string line = JsonConvert.SerializeObject(message);
            try
            {
                // Locking the writer keeps sends from several threads from interleaving within one
                // line.
                lock (writer)
                    writer.WriteLine(line);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // Passes the socket read together with the writer, so a failure on an older
                // connection cannot close a newer one.
                Lost(tcp, "connection lost: " + e.Message);
            }
        }

        public void Disconnect()
        {
            // Close returns false when there is no connection, so a repeated Disconnect raises no
            // second loss. Here the loss is raised at once, not queued.
            if (!Close())
                return;
            Debug.Log("Client: disconnected");
            RaiseConnectionLost();
        }

        /// <summary>Closes the connection, if any, and forgets what it queued. The reading thread ends with the socket.</summary>
        private bool Close()
        {
            TcpClient tcp;
            lock (m_lock)
            {
                tcp = m_tcp;
                if (tcp == null)
                    return false;
                m_tcp = null;
                m_writer = null;
                // Drops everything queued but not yet run, including messages already read from
                // this connection.
                m_queue.Clear();
            }
            // Closed outside the lock. The blocked ReadLine then fails, and Run's call to Lost is
            // ignored because m_tcp no longer holds this socket.
            tcp.Close();
            return true;
        }

        /// <summary>The reading thread: connects, then queues each line read until the socket closes.</summary>
        private void Run(object state)
        {
            var tcp = (TcpClient)state;
            string where = m_address + ":" + m_port;
            bool connected = false;
            try
            {
                // Connect blocks only this thread, not the main thread.
                tcp.Connect(m_address, m_port);
                NetworkStream stream = tcp.GetStream();
                var reader = new StreamReader(stream, new UTF8Encoding(false));
                lock (m_lock)
                {
                    // Close may have run during the connect; in that case this thread ends without
                    // creating a writer.
                    if (m_tcp != tcp)
                        return;
                    // With AutoFlush and a "\n" newline, each WriteLine goes out as one complete
                    // message line.
                    m_writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                    m_queue.Enqueue(() =>
                    {
                        Debug.Log("Client: connected to " + where);
                        LoginController.OnConnected(this);
                        if (OnConnectedEvent != null)
                            OnConnectedEvent();
                    });
                }
                connected = true;
                string line;
                // ReadLine returns null when the server closes the stream cleanly.
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                        continue;
                    // Copied into a local so each queued lambda keeps its own line rather than the
                    // loop variable.
                    string text = line;
                    Action action;
                    try
                    {
                        Message msg = JsonConvert.DeserializeObject<Message>(text);
                        // Parsing happens on the reading thread; only raising the message is
                        // queued.
                        action = () => RaiseMessage(msg);
                    }
                    catch (JsonException e)
                    {
                        // A line that is not valid JSON is logged on the main thread, and reading
                        // continues.
                        action = () => Debug.LogWarning("Client: bad message (" + e.Message + "): " + text);
                    }
                    lock (m_lock)
                    {
                        // Stops reading as soon as this connection has been closed or replaced.
                        if (m_tcp != tcp)
                            return;
                        m_queue.Enqueue(action);
                    }
                }
                Lost(tcp, "connection lost: closed by the server");
            }
            catch (Exception e)
            {
                // connected separates a failed connect from a drop after connecting, for the log
                // text.
                Lost(tcp, (connected ? "connection lost: " : "could not connect to " + where + ": ") + e.Message);
            }
        }

        /// <summary>Any thread: the connection ended without Disconnect; raised once, in Update.</summary>
        private void Lost(TcpClient tcp, string reason)
        {
            lock (m_lock)
            {
                // Only the first report for the current socket gets through; later ones from
                // either thread return here.
                if (tcp == null || m_tcp != tcp)
                    return;
                m_tcp = null;
                m_writer = null;
                m_queue.Enqueue(() =>
                {
                    Debug.Log("Client: " + reason);
                    RaiseConnectionLost();
                });
            }
            tcp.Close();
        }

        private void RaiseMessage(Message msg)
        {
            LoginController.OnMessage(this, msg);
            if (OnServerMessage != null)
                OnServerMessage(msg);
        }

        private void RaiseConnectionLost()
        {
            LoginController.OnConnectionLost();
            if (OnConnectionLostEvent != null)
                OnConnectionLostEvent();
        }
    }
}
