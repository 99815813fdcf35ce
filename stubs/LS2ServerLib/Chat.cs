// Stand-in for the game server's shared library (LS2ServerLib), written for this build.
namespace LS2ServerLib
{
    /// <summary>A chat line; two are equal when their IDs are.</summary>
    public class ChatMessage
    {
        public int ID { get; set; }
        public int PlayerID { get; set; }
        public string PlayerName { get; set; }
        public string Text { get; set; }
        public int Channel { get; set; }

        public override bool Equals(object obj) => obj is ChatMessage m && m.ID == ID;

        public override int GetHashCode() => ID;
    }

    public class ChatChannelInfo
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool IsPublic { get; set; }
    }
}
