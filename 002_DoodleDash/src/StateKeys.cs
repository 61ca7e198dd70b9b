/*
 * Holds the keys under which the sprites and GamePlayScreen read and write shared state values.
 * The two sides match only by the string value, not by the constant.
 */
namespace DoodleDash
{
    /// <summary>
    /// The state keys the sprites share with GamePlayScreen; each value is its own name.
    /// </summary>
    public static class StateKeys
    {
        /// <summary>
        /// Editing one of these values changes the key for every user of the constant at once, but
        /// any other code that spells the string out directly would then stop matching it.
        /// </summary>
        public const string DeayOfFall = "DeayOfFall";
        public const string DeayOfJump = "DeayOfJump";
        public const string Direction = "Direction";
        public const string DoodleState = "DoodleState";
        public const string DoodleTerrianHigh = "DoodleTerrianHigh";
        public const string GameState = "GameState";
        public const string HasHandObs = "HasHandObs";
        public const string NextTerrianHigh = "NextTerrianHigh";
        public const string NowTerrian = "NowTerrian";
        public const string Pause = "Pause";
        public const string Speed = "Speed";
        public const string SpeedUpTimes = "SpeedUpTimes";
        public const string WillGun = "WillGun";
        public const string WillLeaveTerrianName = "WillLeaveTerrianName";
    }
}
