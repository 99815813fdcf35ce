using CodeStage.AntiCheat.ObscuredTypes;
using LS2ServerLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace LS2Client
{
    /// <summary>
    /// Logs this device in on each connection and keeps the player's name and privileges. Client
    /// hands it the connection and every message before raising its own events.
    /// </summary>
    public static class LoginController
    {
        private static string m_name = "";
        private static int m_privileges = 0;

        /// <summary>The player's name on the server; "" until logged in.</summary>
        public static string GetName()
        {
            return m_name;
        }

        /// <summary>0 until logged in; 1 or more lets the player see non-public channels and others' gold.</summary>
        public static int GetPrivilegies()
        {
            return m_privileges;
        }

        /// <summary>Sends the player's progress for the profile that other players see.</summary>
        public static void UpdateAllPlayerInfoOnServer()
        {
            Player player = Player.Instance;
            Job job = player.CurrentJob;
            var info = new LS2Server.PlayerInfo
            {
                Money = (float)player.GetPlayerState("money").Value,
                Day = (int)(float)player.GetPlayerState("day").Value,
                Gold = (int)(float)player.GetPlayerState("gold").Value,
                TotalScore = (float)player.GetPlayerState("total_score").Value,
                JobID = job != null ? job.ID : null,
                JobLevel = job != null ? job.Level() : 0,
                PlayedTime = ObscuredPrefs.GetInt("played_time", 0)
            };
            Client.Instance.SendServerMessage(new Message(MessageType.UpdatePlayerInfo, JsonConvert.SerializeObject(info)));
        }

        internal static void OnConnected(Client client)
        {
            Reset();
            var login = new JObject { { "DeviceID", SystemInfo.deviceUniqueIdentifier } };
            client.SendServerMessage(new Message(MessageType.Login, login.ToString(Formatting.None)));
        }

        internal static void OnConnectionLost()
        {
            Reset();
        }

        internal static void OnMessage(Client client, Message msg)
        {
            if (msg.Type != MessageType.LoginResponse || !msg.HasData)
                return;
            JObject data = JObject.Parse(msg.DataAsString);
            m_name = (string)data["Name"] ?? "";
            m_privileges = (int?)data["Privileges"] ?? 0;
            Debug.Log("LoginController: logged in as " + m_name + " (player " + data["PlayerID"] + ")");
            // The replies go to GameVersionController (version check) and OfflineIncome.
            client.SendServerMessage(new Message(MessageType.GetClientStatus));
            client.SendServerMessage(new Message(MessageType.RequestServerTime));
        }

        private static void Reset()
        {
            m_name = "";
            m_privileges = 0;
        }
    }
}
