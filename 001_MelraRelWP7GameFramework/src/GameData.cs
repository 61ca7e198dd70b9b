using System;
using System.Runtime.Serialization;

namespace MelraRel.WP7.GameFramework
{
    /// <summary>
    /// A local leaderboard entry. Timestamp is the time it was made; it is kept in the settings store.
    /// </summary>
    [DataContract]
    public class GameData
    {
        [DataMember]
        public GameMode Mode { get; set; }
        [DataMember]
        public string Nickname { get; set; }
        [DataMember]
        public double Score { get; set; }
        [DataMember]
        public DateTime Timestamp { get; set; } = DateTime.Now;
        [DataMember]
        public int Rank { get; set; }
    }
}
