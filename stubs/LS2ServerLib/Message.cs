// Stand-in for the game server's shared library (LS2ServerLib), written for this build.
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LS2ServerLib
{
    public enum MessageType
    {
        Login, LoginResponse, UpdatePlayerInfo,
        CHEAT_DETECT, Chat, ChatResponse, RequestChannelsList, ChannelsListResponse, RemoveChatMessage,
        PLAYER_INFO, PLAYER_INFO_SCORE, RequestServerTime, GetClientStatus, BanPlayer
    }

    /// <summary>One message on the wire: its JSON on one line, then "\n".</summary>
    public class Message
    {
        public Message() { }

        public Message(MessageType type, string data = null)
        {
            Type = type;
            Data = data;
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public MessageType Type { get; set; }

        public string Data { get; set; }

        [JsonIgnore]
        public string DataAsString => Data;

        [JsonIgnore]
        public bool HasData => !string.IsNullOrEmpty(Data);
    }
}
