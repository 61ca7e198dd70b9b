/*
 * Declares the enums naming the doodle's action states and the game's phases.
 */
namespace DoodleDash
{
    public enum DoodleState { Running, Jumping, DoubleJumping, Sliding, Falling, Rolling, Hurting, Sitting };
    public enum GameState { Start, Playing, Pause, Gameover };
}
