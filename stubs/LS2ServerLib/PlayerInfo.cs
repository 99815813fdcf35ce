// Stand-in for the game server's shared library (LS2Server.PlayerInfo), written for this build.
using System;

namespace LS2Server
{
    public class PlayerInfo
    {
        public string Name { get; set; }
        public bool Online { get; set; }
        public float Money { get; set; }
        public int Day { get; set; }
        public int Gold { get; set; }
        public float TotalScore { get; set; }
        public string JobID { get; set; }
        public int JobLevel { get; set; }
        public string Country { get; set; }
        public DateTime LastLoginTime { get; set; }
        /// <summary>Seconds played.</summary>
        public long PlayedTime { get; set; }
    }
}
