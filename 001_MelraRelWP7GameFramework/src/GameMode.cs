using System.Runtime.Serialization;

namespace MelraRel.WP7.GameFramework
{
    /// <summary>
    /// The order in which a mode ranks its scores.
    /// </summary>
    public enum Order { ASC, DESC }

    /// <summary>
    /// How a mode shows its scores.
    /// </summary>
    public enum ScoreFormat { INT, LONG, FLOAT, DOUBLE, TIME }

    /// <summary>
    /// A game mode, with its own leaderboard. It is kept in the settings store.
    /// </summary>
    [DataContract]
    public class GameMode
    {
        public static readonly GameMode Default = new GameMode(0, "Default", Order.DESC, ScoreFormat.INT);

        [DataMember]
        public int ModeNo { get; set; }
        [DataMember]
        public string ModeName { get; set; }
        [DataMember]
        public Order Order { get; set; }
        [DataMember]
        public ScoreFormat ScoreFormat { get; set; }

        public GameMode(int modeNo, string modeName, Order order, ScoreFormat scoreFormat)
        {
            ModeNo = modeNo;
            ModeName = modeName;
            Order = order;
            ScoreFormat = scoreFormat;
        }
    }
}
