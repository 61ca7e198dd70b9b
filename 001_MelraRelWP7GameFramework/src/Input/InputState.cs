/*
 * Gathers one frame of input per Update call: game pad and keyboard snapshots, touch state, queued
 * gestures and accelerometer readings. Each pad and keyboard snapshot is kept next to the one
 * before it, so IsNewButtonPress can find the frame on which a button went down. The accelerometer
 * is created on the first Update that enables it and stopped when a later call disables it. If
 * starting it throws, support is switched off for the life of the object. Readings arrive through
 * an event, so Accelerometer holds the latest one received, not one sampled in Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Devices.Sensors;

namespace MelraRel.WP7.GameFramework.Input
{
    /// <summary>
    /// 输入
    /// </summary>
    public sealed class InputState
    {
        /// <summary>
        /// 当前对象
        /// </summary>
        public static InputState Current
        {
            get
            {
                return current;
            }
        }

        /// <summary>
        /// Current always returns this one static instance, but the public constructor still lets
        /// other code build separate instances with their own state.
        /// </summary>
        private static InputState current = new InputState();

        /// <summary>
        /// 触摸数据
        /// </summary>
        public TouchCollection TouchState
        {
            get;
            private set;
        }

        /// <summary>
        /// 加速度数据
        /// </summary>
        public AccelerometerReadingEventArgs Accelerometer
        {
            get;
            private set;
        }

        /// <summary>
        /// 游戏手柄
        /// </summary>
        GamePadState currentGamePadState;

        GamePadState lastGamePadState;

        KeyboardState currentKeyboardState, lastKeyboardState;

        bool isAccelerometerSupported = true;

        Accelerometer accelerometer;

        #region Gestures

        /// <summary>
        /// 触摸手势
        /// </summary>
        public readonly List<GestureSample> Gestures = new List<GestureSample>();

        #endregion

        #region 构造

        public InputState()
        {
        }

        #endregion

        #region Update

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="enabledGestures"></param>
        /// <param name="accelerometerEnabled"></param>
        public void Update(GestureType enabledGestures, bool accelerometerEnabled)
        {
            // Set on every Update, so the gesture types the caller passes this frame replace those
            // from the previous call.
            TouchPanel.EnabledGestures = enabledGestures;

            #region 游戏手柄

            // Read the current state of the game pad.
            lastGamePadState = currentGamePadState;
            // The old snapshot must move to lastGamePadState before the new read; in the other
            // order both would match and no new press would ever be seen.
            currentGamePadState = GamePad.GetState(PlayerIndex.One);
            // The desktop has no Back button: Escape stands for it.
            lastKeyboardState = currentKeyboardState;
            currentKeyboardState = Keyboard.GetState();

            #endregion

            #region 触摸

            // Read the current state of the touch screen.
            TouchState = TouchPanel.GetState();

            // Read any available gestures.
            Gestures.Clear();
            // The whole gesture queue is drained, and the list was cleared first, so Gestures
            // holds only this frame's gestures.
            while (TouchPanel.IsGestureAvailable)
            {
                Gestures.Add(TouchPanel.ReadGesture());
            }

            #endregion

            #region 加速度

            if (isAccelerometerSupported)
            {
                if (accelerometerEnabled)
                {
                    // Created and subscribed once; making it again on a later frame would attach
                    // another handler to a new sensor.
                    if (accelerometer == null)
                    {
                        accelerometer = new Accelerometer();
                        accelerometer.ReadingChanged += new EventHandler<AccelerometerReadingEventArgs>(accelerometer_ReadingChanged);
                    }

                    try
                    {
                        // Start is called on every Update while enabled, not only on the first.
                        accelerometer.Start();
                    }
                    // If an error occurs while trying to start the accelerometer, store 
                    // the state. 
                    catch (AccelerometerFailedException)
                    {
                        // Once false, this whole block is skipped on every later Update, Stop
                        // included.
                        isAccelerometerSupported = false;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        isAccelerometerSupported = false;
                    }
                }
                else
                {
                    if (accelerometer != null)
                    {
                        try
                        {
                            // A failure while stopping is ignored and support stays switched on.
                            accelerometer.Stop();
                        }
                        catch (AccelerometerFailedException)
                        {
                        }
                    }
                }
            }

            #endregion
        }

        void accelerometer_ReadingChanged(object sender, AccelerometerReadingEventArgs e)
        {
            // Stores the event arguments as they come, so Accelerometer stays null until the first
            // reading.
            Accelerometer = e;
        }

        #endregion

        /// <summary>
        /// 判断 游戏手柄 按钮是否被按下
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        public bool IsNewButtonPress(Buttons button)
        {
            // True only on the first frame a button is down: held for frames 1 to 3, it returns
            // true on frame 1 alone. Escape follows the same rule, but only when Back is asked
            // for.
            return (currentGamePadState.IsButtonDown(button) &&
                lastGamePadState.IsButtonUp(button)) ||
                (button == Buttons.Back && currentKeyboardState.IsKeyDown(Keys.Escape) && lastKeyboardState.IsKeyUp(Keys.Escape));
        }

        public void Clear()
        {
            // Pad and keyboard snapshots are left as they are, so press detection still works
            // after Clear.
            TouchState = new TouchCollection();
            Gestures.Clear();
            Accelerometer = null;
        }
    }
}
