/*
 * Drives the player sprite: each Update picks a branch by DoodleState, swaps its texture and
 * animation frames and, while jumping, computes the vertical arc in closed form from
 * referencePosition, referenceSpeed and elapsed time t. Jump starts an arc from Running, Rolling
 * or Hurting. On the way down the arc ends by snapping onto a ground height read from StateManager
 * and handing off to Running, or to Rolling when Gun set the WillGun flag during the jump. Change
 * reconfigures the sprite sheet for a new state and publishes it under StateKeys.DoodleState.
 * Falling and Sitting run game-over animations that set GameState.Gameover, and JumpGap consults
 * the GamePlayScreen's terrain lists to decide how a landing is handled.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MelraRel.WP7.GameFramework.Sprite;
using Microsoft.Xna.Framework.Input.Touch;
using DoodleDash.Screens;
using MelraRel.WP7.GameFramework;

namespace DoodleDash
{
    public class Doodle : UserSprite
    {
        #region --Private fields
        /// <summary>
        /// Source of every texture swap, each looked up with a two-element key starting with
        /// "Shared". The Jumping, Rolling and Running branches of Update repeat the lookup on every
        /// update.
        /// </summary>
        BackgroundContentManager BgContentManager;
        /// <summary>
        /// float.MinValue marks G as not yet computed. The G getter fills this field on first read
        /// and caches it, so G does not follow any later change to JumpUp_Time.
        /// </summary>
        float g = float.MinValue;
        /// <summary>
        /// Milliseconds the rise from ground to apex takes. G and MaxSpeed are both derived from it
        /// and from DOODLE_JUMP_HEIGHT.
        /// </summary>
        int JumpUp_Time = 350;
        /// <summary>
        /// Change writes the state fields together with the sprite-sheet settings and the shared
        /// StateKeys.DoodleState value, so state should normally move through Change.
        /// </summary>
        DoodleState state;
        DoodleState lastState;

        /// <summary>
        /// Jump animation counter. Change(Jumping) zeroes it, the first jumping update raises it to
        /// 1, and near the apex it steps through 2 to 9 as the frame index.
        /// </summary>
        int jumpFrame;

        /// <summary>
        /// Screen that owns the terrain pieces. JumpGap reads its terrian fields, and the landing
        /// code calls its FindNextTerrain.
        /// </summary>
        GamePlayScreen Gps;
        /// <summary>
        /// First element of FindNextTerrain(), captured by JumpGap. Jump resets it to 0 so each new
        /// jump captures a fresh value.
        /// </summary>
        int JumpGapTerrianHigh;
        /// <summary>
        /// Seconds spent in the Falling state. It raises the fall speed in the non-DeayOfFall death
        /// animation.
        /// </summary>
        float gameOver_t;
        /// <summary>
        /// Frame counter for the roll; reaching 9 ends it.
        /// </summary>
        int rollFrame;
        #endregion

        #region --Public fields

        /// <summary>
        /// Downward acceleration in position units per second squared, from h = g·T²/2 solved for
        /// g, with h = DOODLE_JUMP_HEIGHT and T = JumpUp_Time in seconds: 2·60 / 0.35² ≈ 979.6. The
        /// integer 120 is divided by a float, so nothing is truncated.
        /// </summary>
        public float G
        {
            get
            {
                if (g.Equals(float.MinValue))
                {
                    g = 2 * Config.DOODLE_JUMP_HEIGHT / ((JumpUp_Time * 0.001f) * (JumpUp_Time * 0.001f));
                }
                return g;
            }
        }
        /// <summary>
        /// Seconds since the current half of the arc began. Jump, the apex and landing each reset
        /// it to 0, because the position formulas measure time from referencePosition.
        /// </summary>
        public float t;

        /// <summary>
        /// Launch speed that reaches exactly DOODLE_JUMP_HEIGHT at the apex: G·0.35 ≈ 342.9 per
        /// second, and 342.9² / (2·979.6) ≈ 60. Only Y is set; Jump copies it into Speed and
        /// referenceSpeed.Y.
        /// </summary>
        public Vector2 MaxSpeed
        {
            get
            {
                return new Vector2(0, G * JumpUp_Time * 0.001f);
            }
        }

        public Vector2 MinSpeed
        {
            get
            {
                return Vector2.Zero;
            }
        }

        /// <summary>
        /// Plain accessor. Assigning State skips Change, so the texture size, frame timing and
        /// shared StateKeys.DoodleState value stay as the previous state left them.
        /// </summary>
        public DoodleState State
        {
            get
            {
                return state;
            }

            set
            {
                state = value;
            }
        }

        /// <summary>
        /// Change stores the replaced state here, and the jumping branch of Update then overwrites
        /// it with Jumping on every update.
        /// </summary>
        public DoodleState LastState
        {
            get
            {
                return lastState;
            }

            set
            {
                lastState = value;
            }
        }

        /// <summary>
        /// Start point of the current arc half. The jumping branch computes Position from it
        /// instead of accumulating per-frame steps. It moves to the apex point at the top and to
        /// the snapped surface on landing. Jump reuses whatever it holds, so a jump before any
        /// landing starts from (DOODLE_X, DOODLE_MAX_Y).
        /// </summary>
        public Vector2 referencePosition = Vector2.Zero;
        /// <summary>
        /// Speed at the start of the current arc half. Only Y is assigned in this class: MaxSpeed.Y
        /// at take-off, and 0 at the apex and on landing.
        /// </summary>
        public Vector2 referenceSpeed;

        /// <summary>
        /// Terrain heights copied from StateManager on each jumping update. needTerrianHigh is
        /// whichever of the two the NowTerrian flag selects, and it decides the landing height.
        /// </summary>
        int nextTerrianHigh;
        int nowTerrianHigh;
        int needTerrianHigh;
        #endregion

        /// <summary>
        /// Sets up the running sheet: 7 frames of 50×70 in one row. referencePosition is the
        /// standing point (133, 350), while Position starts at x = -width on the same line, so the
        /// drawn position and the point a jump measures from differ until the first landing.
        /// </summary>
        public Doodle(BackgroundContentManager backgroundContent, GamePlayScreen gps)
            : base(true)
        {
            Name = "Doodle";
            Gps = gps;
            BgContentManager = backgroundContent;
            Texture = backgroundContent.Get<Texture2D>(new string[2] { "Shared", "Running_DoodleDash" });
            // 33333333 / 40 = 833333 ticks, about 83.3 ms per frame, the same value
            // Change(Running) uses.
            TimeSpanPerFrame = TimeSpan.FromTicks(33333333 / 40);
            FrameSize = new Point(50, 70);
            CurrentFrame = new Point(0, 0);
            SheetSize = new Point(7, 1);
            referencePosition = new Vector2(Config.DOODLE_X, Config.DOODLE_MAX_Y);
            Position = new Vector2(-width, Config.DOODLE_MAX_Y);
            Speed = 0;
            Direction = Vector2.Zero;
        }
        public float record_t;
        /// <summary>
        /// Runs one branch per state and then base.Update, which advances the frames configured by
        /// Change. The Jumping/DoubleJumping and Rolling branches act only while GameState is
        /// Playing. Falling, Running and Sitting act in any game state.
        /// </summary>
        public override void Update(TimeSpan elapsedTime, TimeSpan totalTime)
        {
            //如果是跳跃中
            if (state == DoodleState.Jumping || state == DoodleState.DoubleJumping)
            {
                if (StateManager.Current.GetState<GameState>(StateKeys.GameState) == GameState.Playing)
                {
                    //图片切换
                    if (StateManager.Current.GetState<bool>("DoodleWudi"))
                    {
                        // The jump, roll and run branches share this texture rule. With DoodleWudi
                        // set, HasHandObs picks the Hurting sheet and otherwise the Wudi sheet.
                        // Without DoodleWudi the plain sheet is used.
                        if (StateManager.Current.GetState<bool>(StateKeys.HasHandObs))
                        {
                            Texture = BgContentManager.Get<Texture2D>(new string[2] { "Shared", "Hurting_Jumping_DoodleDash" });
                        }
                        else
                        {
                            Texture = BgContentManager.Get<Texture2D>(new string[2] { "Shared", "Wudi_Jumping_DoodleDash" });
                        }
                    }
                    else
                    {
                        Texture = BgContentManager.Get<Texture2D>(new string[2] { "Shared","Jumping_DoodleDash" });
                    }

                    // Set on every jumping update, DoubleJumping included, so LastState reads
                    // Jumping whatever Change recorded.
                    LastState = DoodleState.Jumping;
                    // Accumulates hundredths of a second from the Milliseconds component of
                    // elapsedTime. The slow-phase branch below resets it to 0 when it advances the
                    // frame.
                    record_t += elapsedTime.Milliseconds * 0.01f;
                    //起跳或者退出眨眼
                    if (state == DoodleState.Jumping && jumpFrame == 0)
                    {
                        // Runs once per jump, while jumpFrame is still 0. A descending sprite
                        // showing frame 4 is moved to frame 9, the frame the falling branch below
                        // uses. jumpFrame then becomes 1.
                        if (CurrentFrame.X == 0 && Direction.Y == -1)
                            CurrentFrame = new Point(0, 0);
                        if (CurrentFrame.X == 4 && Direction.Y == 1)
                            CurrentFrame = new Point(9, 0);

                        jumpFrame++;
                    }
                    //匀速切换
                    if (state == DoodleState.Jumping)
                    {
                        // While vertical speed exceeds 100, direction fixes the frame: rising
                        // shows 0 and falling shows 9. With DoodleWudi set, each update alternates
                        // 0/1 when rising or 10/11 when falling.
                        if (Speed > 100 && Direction.Y == -1)
                        {
                            if (StateManager.Current.GetState<bool>("DoodleWudi"))
                            {
                                if (CurrentFrame.X == 1)
                                    CurrentFrame = new Point(0, 0);
                                else
                                    CurrentFrame = new Point(1, 0);
                            }
                            else
                            {
                                CurrentFrame = new Point(0, 0);
                            }
                        }
                        else if (Speed > 100 && Direction.Y == 1)
                        {
                            if (StateManager.Current.GetState<bool>("DoodleWudi"))
                            {
                                if (CurrentFrame.X == 11)
                                    CurrentFrame = new Point(10, 0);
                                else
                                    CurrentFrame = new Point(11, 0);
                            }
                            else
                            {
                                CurrentFrame = new Point(9, 0);
                            }
                        }
                        else if (record_t >= elapsedTime.Milliseconds * 0.01f)
                        {
                            // Near the apex, where Speed is 100 or less, jumpFrame steps 2, 3 … 9
                            // and wraps from 10 back to 2, and that value becomes the frame. On
                            // the 12-frame jump sheet, frames 10 and 11 are reached only through
                            // the DoodleWudi alternation above.
                            record_t = 0;
                            jumpFrame++;
                            if (jumpFrame == 10)
                            {
                                jumpFrame = 2;
                            }
                            CurrentFrame = new Point(jumpFrame, 0);
                        }
                    }

                    // TimeSpan.Milliseconds is the 0–999 component, so this equals the step length
                    // in seconds only for steps under one second.
                    t += elapsedTime.Milliseconds * 0.001f;

                    // With "Pressed" clear, the arc follows constant acceleration. With it set,
                    // Speed is left unchanged and Position moves in a straight line at
                    // referenceSpeed along Direction, so the apex test below fires only after the
                    // flag clears, or if Speed was already 0.
                    if (!StateManager.Current.GetState<bool>("Pressed"))
                    {
                        // Speed is a magnitude and Direction.Y carries the sign. Rising
                        // (Direction.Y = -1) from 342.9, at t = 0.2 Speed = 342.9 - 979.6·0.2 ≈
                        // 147.0. Falling from the apex, Speed = G·t grows.
                        Speed = referenceSpeed.Y + G * t * Direction.Y;
                        // Displacement is average speed times time, (v0 + v)/2·t. At t = 0.35
                        // while rising this is -(342.9 + 0)/2·0.35 ≈ -60, putting the apex 60
                        // above referencePosition, e.g. y = 290 from a start of 350.
                        Position = referencePosition + new Vector2(0, Direction.Y * (referenceSpeed.Y + Speed) / 2 * t);
                    }
                    else
                    {
                        Position = referencePosition + Direction * referenceSpeed * t;
                    }
                    // Apex. Speed drops to 0 only while rising, so this restarts the arc as a fall
                    // from rest at the current point, which is why t and referencePosition are
                    // rebased here.
                    if (Speed <= 0)
                    {
                        referenceSpeed.Y = Speed = 0;
                        t = 0;
                        Direction = new Vector2(0, 1);
                        referencePosition = Position;
                    }
                    #region 降落
                    nextTerrianHigh = StateManager.Current.GetState<int>(StateKeys.NextTerrianHigh);
                    nowTerrianHigh = StateManager.Current.GetState<int>(StateKeys.DoodleTerrianHigh);

                    if (StateManager.Current.GetState<bool>(StateKeys.NowTerrian))
                    {
                        needTerrianHigh = nowTerrianHigh;
                    }
                    else
                    {
                        needTerrianHigh = nextTerrianHigh;
                    }


                    // Terrain of height 101 lands at y = 350 - 101 = 249. The Direction.Y == 1
                    // test below is needed: a normal jump from the 350 line stays at y ≥ 290,
                    // which already satisfies y ≥ 249, so without it the sprite would snap onto
                    // this terrain as soon as it left the ground.
                    if (needTerrianHigh.Equals(Config.TERRIAN2OR4_HIGH))
                    {
                        if (Direction.Y == 1 && Position.Y >= Config.DOODLE_MAX_Y - Config.TERRIAN2OR4_HIGH)
                        {
                            // JumpGap chooses the path. False lands at once. True also requires
                            // FindNextTerrain()[1] to be below 163; otherwise it only sets
                            // DeayOfJump.
                            if (JumpGap())
                            {
                                if (Gps.FindNextTerrain()[1] < 163)
                                {

                                    // Snap onto the surface. Position, speed, direction and t are
                                    // all reset so the next Jump starts from here.
                                    referencePosition = Position = new Vector2(Config.DOODLE_X, Config.DOODLE_MAX_Y - Config.TERRIAN2OR4_HIGH);
                                    referenceSpeed.Y = Speed = 0;
                                    Direction = Vector2.Zero;
                                    t = 0;
                                    // While DeayOfJump is set, the sprite is snapped but keeps the
                                    // Jumping state, because no Change happens. Running or Rolling
                                    // is entered by a later landing after the flag clears.
                                    if (!StateManager.Current.GetState<bool>(StateKeys.DeayOfJump))
                                    {
                                        // WillGun comes from a Gun call made after Jump. Landing
                                        // consumes it by clearing both WillGun and NextTerrianHigh
                                        // and entering Rolling instead of Running.
                                        if (!StateManager.Current.GetState<bool>(StateKeys.WillGun))
                                        {
                                            Change(DoodleState.Running);
                                        }
                                        else
                                        {
                                            StateManager.Current.SetState(StateKeys.NextTerrianHigh, 0);
                                            StateManager.Current.SetState(StateKeys.WillGun, false);
                                            Change(DoodleState.Rolling);
                                        }
                                    }
                                }
                                else
                                {
                                    // No landing here. DeayOfJump is raised and the arc keeps
                                    // moving down.
                                    StateManager.Current.SetState(StateKeys.DeayOfJump, true);
                                }
                            }
                            else
                            {
                                referencePosition = Position = new Vector2(Config.DOODLE_X, Config.DOODLE_MAX_Y - Config.TERRIAN2OR4_HIGH);
                                referenceSpeed.Y = Speed = 0;
                                Direction = Vector2.Zero;
                                t = 0;
                                if (!StateManager.Current.GetState<bool>(StateKeys.DeayOfJump))
                                {
                                    if (!StateManager.Current.GetState<bool>(StateKeys.WillGun))
                                    {
                                        Change(DoodleState.Running);
                                    }
                                    else
                                    {
                                        StateManager.Current.SetState(StateKeys.NextTerrianHigh, 0);
                                        StateManager.Current.SetState(StateKeys.WillGun, false);
                                        Change(DoodleState.Rolling);
                                    }
                                }
                            }
                        }
                    }
                    else if (needTerrianHigh.Equals(Config.TERRIAN5OR6_HIGH))
                    {
                        // Same sequence as the 101 branch, for the 87-high terrain, landing at y =
                        // 350 - 87 = 263.
                        if (Direction.Y == 1 && Position.Y >= Config.DOODLE_MAX_Y - Config.TERRIAN5OR6_HIGH)
                        {
                            if (JumpGap())
                            {
                                if (Gps.FindNextTerrain()[1] < 163)
                                {

                                    referencePosition = Position = new Vector2(Config.DOODLE_X, Config.DOODLE_MAX_Y - Config.TERRIAN5OR6_HIGH);
                                    referenceSpeed.Y = Speed = 0;
                                    Direction = Vector2.Zero;
                                    t = 0;
                                    if (!StateManager.Current.GetState<bool>(StateKeys.DeayOfJump))
                                    {
                                        if (!StateManager.Current.GetState<bool>(StateKeys.WillGun))
                                        {
                                            Change(DoodleState.Running);
                                        }
                                        else
                                        {
                                            StateManager.Current.SetState(StateKeys.NextTerrianHigh, 0);
                                            StateManager.Current.SetState(StateKeys.WillGun, false);
                                            Change(DoodleState.Rolling);
                                        }
                                    }
                                }
                                else
                                {
                                    StateManager.Current.SetState(StateKeys.DeayOfJump, true);
                                }
                            }
                            else
                            {
                                referencePosition = Position = new Vector2(Config.DOODLE_X, Config.DOODLE_MAX_Y - Config.TERRIAN5OR6_HIGH);
                                referenceSpeed.Y = Speed = 0;
                                Direction = Vector2.Zero;
                                t = 0;
                                if (!StateManager.Current.GetState<bool>(StateKeys.DeayOfJump))
                                {
                                    if (!StateManager.Current.GetState<bool>(StateKeys.WillGun))
                                    {
                                        Change(DoodleState.Running);
                                    }
                                    else
                                    {
                                        StateManager.Current.SetState(StateKeys.NextTerrianHigh, 0);
                                        StateManager.Current.SetState(StateKeys.WillGun, false);
                                        Change(DoodleState.Rolling);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any other height, including 0 and TERRIAN1OR3_HIGH (74), lands on the
                        // DOODLE_MAX_Y line at 350. No Direction test is needed, since rising
                        // keeps y under the starting point.
                        if (Position.Y >= Config.DOODLE_MAX_Y)
                        {
                            if (JumpGap())
                            {
                                if (Gps.FindNextTerrain()[1] < 163)
                                {
                                    referencePosition = Position = new Vector2(Config.DOODLE_X, Config.DOODLE_MAX_Y);
                                    referenceSpeed.Y = Speed = 0;
                                    Direction = Vector2.Zero;
                                    t = 0;
                                    if (!StateManager.Current.GetState<bool>(StateKeys.DeayOfJump))
                                    {
                                        if (!StateManager.Current.GetState<bool>(StateKeys.WillGun))
                                        {
                                            Change(DoodleState.Running);
                                        }
                                        else
                                        {
                                            StateManager.Current.SetState(StateKeys.NextTerrianHigh, 0);
                                            StateManager.Current.SetState(StateKeys.WillGun, false);
                                            Change(DoodleState.Rolling);
                                        }
                                    }
                                }
                                else
                                {
                                    StateManager.Current.SetState(StateKeys.DeayOfJump, true);
                                }
                            }
                            else
                            {
                                referencePosition = Position = new Vector2(Config.DOODLE_X, Config.DOODLE_MAX_Y);
                                referenceSpeed.Y = Speed = 0;
                                Direction = Vector2.Zero;
                                t = 0;
                                if (!StateManager.Current.GetState<bool>(StateKeys.DeayOfJump))
                                {
                                    if (!StateManager.Current.GetState<bool>(StateKeys.WillGun))
                                    {
                                        Change(DoodleState.Running);
                                    }
                                    else
                                    {
                                        StateManager.Current.SetState(StateKeys.NextTerrianHigh, 0);
                                        StateManager.Current.SetState(StateKeys.WillGun, false);
                                        Change(DoodleState.Rolling);
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }
            }
            //如果是下落
            else if (state == DoodleState.Falling)
            {
                // Grows on every Falling update, paused or not; only the position steps below
                // check Pause.
                gameOver_t += elapsedTime.Milliseconds * 0.001f;

                // Two death animations, chosen by the "DeayOfFall" flag; Change(Falling) picked
                // the 9- or 3-frame sheet by StateKeys.DeayOfFall. In this one the sprite slides
                // down 3 units per unpaused update and stops looping on frame 8, the sheet's last.
                if (StateManager.Current.GetState<bool>("DeayOfFall"))
                {
                    if (!StateManager.Current.GetState<bool>(StateKeys.Pause))
                        Position += new Vector2(0, 3);

                    if (CurrentFrame == new Point(8, 0))
                    {
                        IsFrameLoop = false;
                    }
                    // Game over is declared once y reaches 480. Until then the Falling state keeps
                    // updating.
                    if (Position.Y >= 480)
                        StateManager.Current.SetState(StateKeys.GameState, GameState.Gameover);
                }
                else
                {
                    // Holds on the last of the three frames instead of looping.
                    if (CurrentFrame.X == 2)
                        IsFrameLoop = false;

                    // X is pinned to DOODLE_X, and the fall velocity Speed + G·gameOver_t grows
                    // linearly. From Speed 0, after 0.5 s the step is about 979.6·0.5 ≈ 490 times
                    // the step's seconds.
                    if (!StateManager.Current.GetState<bool>(StateKeys.Pause))
                        Position = new Vector2(Config.DOODLE_X, Position.Y + (Speed + G * gameOver_t) * elapsedTime.Milliseconds * 0.001f);
                    if (Position.Y >= 480)
                        StateManager.Current.SetState(StateKeys.GameState, GameState.Gameover);
                }
            }
            //如果是在滚动
            else if (state == DoodleState.Rolling)
            {
                // The rollFrame logic and the switch back to Running run only while Playing,
                // though base.Update still advances frames.
                if (StateManager.Current.GetState<GameState>(StateKeys.GameState) == GameState.Playing)
                {
                    if (StateManager.Current.GetState<bool>("DoodleWudi"))
                    {
                        if (StateManager.Current.GetState<bool>(StateKeys.HasHandObs))
                        {
                            Texture = BgContentManager.Get<Texture2D>(new string[2] { "Shared", "Hurting_Rolling_DoodleDash" });
                        }
                        else
                        {
                            Texture = BgContentManager.Get<Texture2D>(new string[2] { "Shared", "Wudi_Rolling_DoodleDash" });
                        }
                    }
                    else
                    {
                        Texture = BgContentManager.Get<Texture2D>(new string[2] { "Shared", "Rolling_DoodleDash" });
                    }

                    // Frame 1 is where Change(Rolling) starts. Once CurrentFrame leaves it,
                    // rollFrame advances one frame per update and overrides the frame.
                    if (CurrentFrame.X == 1)
                    {
                        rollFrame = CurrentFrame.X;
                    }
                    else
                    {
                        rollFrame++;
                        CurrentFrame = new Point(rollFrame, 0);
                    }
                    // After frame 1, rollFrame climbs 2 … 9 once per update. The roll therefore
                    // ends eight updates later regardless of the 200 ms frame time Change set, and
                    // Change(Running) restarts the run sheet.
                    if (rollFrame == 9)
                    {
                        Change(DoodleState.Running);
                    }
                }
            }
            //如果在跑步
            else if (state == DoodleState.Running)
            {
                // SpeedUpTimes is subtracted in 100 ns ticks from the 833333-tick run frame. A
                // value of 100000 gives 733333 ticks ≈ 73.3 ms per frame.
                int addSpeedValue = StateManager.Current.GetState<int>(StateKeys.SpeedUpTimes);

                TimeSpanPerFrame = TimeSpan.FromTicks(833333 - addSpeedValue);
                if (StateManager.Current.GetState<bool>("DoodleWudi"))
                {
                    if (StateManager.Current.GetState<bool>(StateKeys.HasHandObs))
                    {
                        Texture = BgContentManager.Get<Texture2D>(new string[2] { "Shared", "Hurting_Running_DoodleDash" });
                    }
                    else
                    {
                        Texture = BgContentManager.Get<Texture2D>(new string[2] { "Shared", "Wudi_Running_DoodleDash" });
                    }
                }
                else
                {
                    Texture = BgContentManager.Get<Texture2D>(new string[2] { "Shared", "Running_DoodleDash" });
                }
            }
            else if (state == DoodleState.Sitting)
            {
                // Sitting reasserts GameState.Gameover on every update and holds the 8-frame sheet
                // on frame 7, its last.
                StateManager.Current.SetState(StateKeys.GameState, GameState.Gameover);

                if (CurrentFrame == new Point(7, 0))
                {
                    IsFrameLoop = false;
                }
            }
            // Always reached, so frame animation advances in every state, including states that
            // did nothing above.
            base.Update(elapsedTime, totalTime);
        }
       
        public override void Draw(SpriteBatch spriteBatch, TimeSpan elapsedTime, TimeSpan totalTime)
        {
            base.Draw(spriteBatch, elapsedTime, totalTime);
        }

        /// <summary>
        /// Does nothing beyond Change.
        /// </summary>
        public void GameoverAnimation(DoodleState state)
        {
            Change(state);
        }
        /// <summary>
        /// Records the outgoing state in lastState, then reconfigures frame time, sheet layout and
        /// looping for the new state and publishes it under StateKeys.DoodleState. DoubleJumping,
        /// Sliding and Hurting only update the two state fields, leaving the previous sheet
        /// settings and shared value in place.
        /// </summary>
        public void Change(DoodleState state)
        {
            lastState = this.state;
            this.state = state;
            switch (state)
            {
                case DoodleState.Running:
                    TimeSpanPerFrame = TimeSpan.FromTicks(833333);
                    StateManager.Current.SetState(StateKeys.DoodleState, DoodleState.Running);
                    FrameSize = new Point(50, 70);
                    SheetSize = new Point(7, 1);
                    Origin = new Vector2(0, 5);
                    CollisionOffsetLeft = 3;
                    CollisionOffsetRight = 3;
                    IsFrameLoop = true;
                    CurrentFrame = new Point(0, 0);
                    break;
                case DoodleState.Jumping:
                    // 250000 ticks = 25 ms per frame over a 12-frame row without looping. Update
                    // mostly picks the frames itself through jumpFrame.
                    TimeSpanPerFrame = TimeSpan.FromTicks(250000);
                    StateManager.Current.SetState(StateKeys.DoodleState, DoodleState.Jumping);
                    FrameSize = new Point(50, 70);
                    SheetSize = new Point(12, 1);
                    // Texture is still the sheet active before the jump, since the jump texture is
                    // assigned only by the next Update, so the origin is half that sheet's height.
                    Origin = new Vector2(0, Texture.Height * 0.5f);
                    CollisionOffsetLeft = 3;
                    CollisionOffsetRight = 3;
                    CurrentFrame = new Point(0, 0);
                    IsFrameLoop = false;
                    jumpFrame = 0;
                    break;
                case DoodleState.Falling:
                    StateManager.Current.SetState(StateKeys.DoodleState, DoodleState.Falling);
                    TimeSpanPerFrame = TimeSpan.FromTicks(33333333 / 40);
                    // Chooses between the 9-frame 50×60 sheet and the 3-frame 50×70 sheet. Both
                    // start looping, and Update stops the loop on each sheet's last frame.
                    if (StateManager.Current.GetState<bool>(StateKeys.DeayOfFall))
                    {
                         Texture = BgContentManager.Get<Texture2D>(new string[2] { "Shared", "ZhuangSi_1" });
                        FrameSize = new Point(50, 60);
                        SheetSize = new Point(9, 1);
                        IsFrameLoop = true;
                        CurrentFrame = new Point(0, 0);
                    }
                    else
                    {
                         Texture = BgContentManager.Get<Texture2D>(new string[2] { "Shared", "ZhuangSi_3" });
                        FrameSize = new Point(50, 70);
                        SheetSize = new Point(3, 1);
                        IsFrameLoop = true;
                        CurrentFrame = new Point(0, 0);
                    }
                    break;
                case DoodleState.Sitting:
                    StateManager.Current.SetState(StateKeys.DoodleState, DoodleState.Sitting);
                    // 33333333 / 50 = 666666 ticks ≈ 66.7 ms per frame over eight 70×70 frames.
                    TimeSpanPerFrame = TimeSpan.FromTicks(33333333 / 50);
                    Texture = BgContentManager.Get<Texture2D>(new string[2] { "Shared", "ZhuangSi_2" });
                    FrameSize = new Point(70, 70);
                    SheetSize = new Point(8, 1);
                    IsFrameLoop = true;
                    CurrentFrame = new Point(0, 0);
                    break;
                case DoodleState.Rolling:
                    StateManager.Current.SetState(StateKeys.DoodleState, DoodleState.Rolling);
                    // 2000000 ticks = 200 ms per frame. Starting on frame 1 with rollFrame 0 is
                    // what the Rolling branch of Update tests for.
                    TimeSpanPerFrame = TimeSpan.FromTicks(2000000);
                    rollFrame = 0;
                    FrameSize = new Point(50, 70);
                    CollisionOffsetLeft = 3;
                    CollisionOffsetRight = 3;
                    Origin = new Vector2(0, 3);
                    SheetSize = new Point(10, 1);
                    IsFrameLoop = true;
                    CurrentFrame = new Point(1, 0);
                    break;
                case DoodleState.DoubleJumping:
                    break;
                case DoodleState.Sliding:
                    break;
                case DoodleState.Hurting:
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Starts an arc only while Playing and only from Running, Rolling or Hurting, so a second
        /// call during a jump does nothing. It resets t and JumpGapTerrianHigh, points Direction
        /// up, loads MaxSpeed.Y into Speed and referenceSpeed.Y, then calls Change(Jumping).
        /// </summary>
        public void Jump()
        {
            // Cleared before the checks, so any call, even a refused one, cancels a pending Gun.
            // Gun must therefore follow Jump to turn the next landing into a roll.
            StateManager.Current.SetState(StateKeys.WillGun, false);
            if (StateManager.Current.GetState<GameState>(StateKeys.GameState) == GameState.Playing)
           {
                if (state == DoodleState.Running || state == DoodleState.Rolling||state==DoodleState.Hurting)
                {
                    t = 0;
                    Direction = new Vector2(0, -1);
                    JumpGapTerrianHigh = 0;
                    switch (state)
                    {
                        case DoodleState.Running:
                        case DoodleState.Rolling:
                        case DoodleState.Hurting:
                            Speed = referenceSpeed.Y = MaxSpeed.Y;
                            Change(DoodleState.Jumping);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Only raises WillGun. Nothing happens until the next landing in Update, which enters
        /// Rolling and clears the flag.
        /// </summary>
        public void Gun()
        {
            StateManager.Current.SetState(StateKeys.WillGun, true);
        }
        /// <summary>
        /// Reports whether the sprite has cleared the terrain named by WillLeaveTerrianName. It
        /// returns true when that terrain has no pieces, when Position.X is at or past the right
        /// edge of its first piece (X + Width), or when that piece's X is 0 or more. It returns
        /// false for "terrian8", any other name, or null, since a switch on a null string goes to
        /// default.
        /// </summary>
        private bool JumpGap()
        {
            switch (StateManager.Current.GetState<string>(StateKeys.WillLeaveTerrianName))
            {
                case "terrian1":
                    if (Gps.terrian1.Positions.Count > 0)
                    {
                        // Example: a first piece at X = -200 with Width 300 ends at 100; with the
                        // sprite at X = 133, 133 ≥ 100, so this returns true.
                        if ((Position.X >= Gps.terrian1.Positions[0].X + Gps.terrian1.Width) || (Gps.terrian1.Positions[0].X >= 0))
                        {
                            // Captured only while 0, so the first true result within a jump fixes
                            // the value. A FindNextTerrain()[0] of 0 leaves it open to be read
                            // again.
                            if (JumpGapTerrianHigh == 0)
                            {
                                JumpGapTerrianHigh = Gps.FindNextTerrain()[0];
                            }
                            return true;
                        }
                        else
                            return false;
                    }
                    else
                        return true;
                 
                // terrian2 to terrian6 and terrian9 apply the same rule as terrian1 to their own
                // lists.
                case "terrian2":
                    if (Gps.terrian2.Positions.Count > 0)
                    {
                        if ((Position.X >= Gps.terrian2.Positions[0].X + Gps.terrian2.Width) || (Gps.terrian2.Positions[0].X >= 0))
                        {
                            if (JumpGapTerrianHigh == 0)
                            {
                                JumpGapTerrianHigh = Gps.FindNextTerrain()[0];
                            }
                            return true;
                        }
                        else
                            return false;
                    }
                    else
                        return true;
                    
                case "terrian3":
                    if (Gps.terrian3.Positions.Count > 0)
                    {
                        if ((Position.X >= (Gps.terrian3.Positions[0].X + Gps.terrian3.Width)) || (Gps.terrian3.Positions[0].X >= 0))
                        {
                            if (JumpGapTerrianHigh == 0)
                            {
                                JumpGapTerrianHigh = Gps.FindNextTerrain()[0];
                            }
                            return true;
                        }
                        else
                            return false;
                    }
                    else
                        return true;
                    
                case "terrian4":
                    if (Gps.terrian4.Positions.Count > 0)
                    {
                        if ((Position.X >= (Gps.terrian4.Positions[0].X + Gps.terrian4.Width)) || (Gps.terrian4.Positions[0].X >= 0))
                        {
                            if (JumpGapTerrianHigh == 0)
                            {
                                JumpGapTerrianHigh = Gps.FindNextTerrain()[0];
                            }
                            return true;
                        }
                        else
                            return false;
                    }
                    else
                        return true;
                   
                case "terrian5":
                    if (Gps.terrian5.Positions.Count > 0)
                    {
                        if ((Position.X >= (Gps.terrian5.Positions[0].X + Gps.terrian5.Width)) || (Gps.terrian5.Positions[0].X >= 0))
                        {
                            if (JumpGapTerrianHigh == 0)
                            {
                                JumpGapTerrianHigh = Gps.FindNextTerrain()[0];
                            }
                            return true;
                        }
                        else
                            return false;
                    }
                    else
                        return true;
                   
                case "terrian6":
                    if (Gps.terrian6.Positions.Count > 0)
                    {
                        if ((Position.X >= (Gps.terrian6.Positions[0].X + Gps.terrian6.Width)) || (Gps.terrian6.Positions[0].X >= 0))
                        {
                            if (JumpGapTerrianHigh == 0)
                            {
                                JumpGapTerrianHigh = Gps.FindNextTerrain()[0];
                            }
                            return true;
                        }
                        else
                            return false;
                    }
                    else
                        return true;
                   
                // Never reported as cleared, so landings while leaving terrian8 take the
                // land-at-once path in Update.
                case "terrian8":
                    return false;
                case "terrian9":
                    if (Gps.terrian9.Positions.Count > 0)
                    {
                        if ((Position.X >= (Gps.terrian9.Positions[0].X + Gps.terrian9.Width)) || Gps.terrian9.Positions[0].X >= 0)
                        {
                            if (JumpGapTerrianHigh == 0)
                            {
                                JumpGapTerrianHigh = Gps.FindNextTerrain()[0];
                            }
                            return true;
                        }
                        else
                            return false;
                    }
                    else
                        return true;
                  
                // Unrecognized names fall through to return false.
                default:
                    break;
            }
            return false;
        }
    }
}
