/*
 * Collects the game's tuning values as constants (jump height and timing, the sprite's standing
 * point, speed and distance thresholds, terrain heights) and defines TimeContrl, a small
 * accumulator that reports when a set number of seconds has passed. Doodle reads
 * DOODLE_JUMP_HEIGHT, DOODLE_X, DOODLE_MAX_Y and the terrain heights directly, and Star drives its
 * blinking with a TimeContrl.
 */
using System;
using System.Collections.Generic;

namespace DoodleDash
{
    /// <summary>
    /// The const values are compiled into each place that uses them. The two static readonly arrays
    /// are not constant: readonly only fixes the array reference, so any code can overwrite their
    /// elements.
    /// </summary>
    class Config
    {
        /// <summary>
        /// Pairs a dotted version string with an integer. KeyValuePair is a struct, so the field
        /// holds both values directly.
        /// </summary>
        public static readonly KeyValuePair<string, int> Version = new KeyValuePair<string,int>("1.0.0.0", 1);

        //跳跃最大高度
        public const int DOODLE_JUMP_HEIGHT = 60;

        //卡通狗跳起和下落时间
        public const int DOODLE_HALF_HANG_TIME = 700;

        //卡通狗距离地面的距离
        public const int DOODLE_MAX_Y = 350;

        //卡通狗初始位置
        public const int DOODLE_X = 133;

        public const string APPLICATION_ID = "YOUR_APPLICATION_ID";

        public const string AD_UNIT_ID = "YOUR_AD_UNIT_ID";

        public const int AD_WIDTH = 480;

        public const int AD_HEIGHT = 80;

        /// <summary>
        /// A flat array of 27 values. The row breaks are layout only, so code that indexes it sees
        /// one sequence with no grouping.
        /// </summary>
        public static readonly int[] GAME_DIFFICULTY = new int[]{80, 20, 0, 
                                                                50, 30, 20,
                                                                40, 40, 20, 

                                                                30, 50, 20, 
                                                                20, 60, 20,  
                                                                
                                                                20, 50, 30, 20, 
                                                                40, 40, 20, 

                                                                30, 50, 20, 
                                                                20, 60 };


        public const int No_ObstructionDistance = 150;
        public const int Between_ObstructionDistance = 200;

        /// <summary>
        /// 卡通狗开始跑后的出现时间
        /// </summary>
        public const int DOODLE_APPEARING_TIME = 500;

        /// <summary>
        /// 最大游戏难度
        /// </summary>
        public const int MAX_GAME_DIFFICULTY = 9;

        /// <summary>
        /// 每升一级游戏难度移动距离
        /// </summary>
        public const int DISTANCE_PER_GAME_DIFFICULTY = 3000;

        /// <summary>
        /// 每八公里增加一条命
        /// </summary>
        public const int DISTANCE_PER_LIFE = 8000;

        /// <summary>
        /// 每5公里增加1颗星星
        /// </summary>
        public const int DISTANCE_PER_STAR = 5000;

        /// <summary>
        /// 地面速度最大值
        /// </summary>
        public const float GROUND_SPEED_MAX = 660f;

        /// <summary>
        /// 每2公里加速一次
        /// </summary>
        public const int DISTANCE_PER_ACCELERATION = 2000;

        /// <summary>
        /// 每次加速度增加值
        /// </summary>
        public const float GROUND_SPEED_INCREMENT = 20;


        /// <summary>
        /// 开始速度
        /// </summary>
        public const float INITIAL_GROUND_SPEED = 360f;

        /// <summary>
        /// 障碍物基线高初始位置
        /// </summary>
        public const int OBSTRUCTION_BASELINE_X = 100;


        /// <summary>
        /// 游戏开始的超级障碍物长度
        /// </summary>
        public const int START_NONE_OBSTRUCTION_DISTANCE = 800;

        /// <summary>
        /// 每没走6400米出现1个超级障碍物
        /// </summary>   
        public const int NONE_SUPER_OBSTRUCTION_DISTANCE = 6400;

        /// <summary>
        /// 超级障碍物长度
        /// </summary>
        public const int DISTANCE_PER_SUPER_OBSTRUCTION = 3000;

        public const int SUPER_OBSTRUCTION_COMBINATION_LENGTH = 3;

        /// <summary>
        /// 超级障碍物地形共五个，表示的是五个地形的高度
        /// </summary>
        public const int TER_COUNT = 5;

        /// <summary>
        /// 地形1和地形3高度
        /// </summary>
        public const int TERRIAN1OR3_HIGH = 74;

        /// <summary>
        /// 地形2和地形4高度
        /// </summary>
        public const int TERRIAN2OR4_HIGH = 101;

        /// <summary>
        /// 地形5和地形6高度
        /// </summary>
        public const int TERRIAN5OR6_HIGH = 87;

        /// <summary>
        /// Holds three entries, the same count as SUPER_OBSTRUCTION_COMBINATION_LENGTH. The two are
        /// separate values, so changing the array length does not update the constant.
        /// </summary>
        public static readonly int[] SUPER_OBSTRUCTION_COMBINATION = new int[]{1, 1, 1};

        public const int TERRIAN3OR5_OBS_DISTANCE = 1500;

        /// <summary>
        /// 游戏评分界面出现的次数
        /// </summary>
        public const int SHOWRATESCREENAFTERLAUNCHCOUNT = 5;

        
    }

    /// <summary>
    /// Works as a periodic trigger: Run adds each step's seconds to t and returns true once t
    /// reaches ContrlTime, then starts counting again from 0.
    /// </summary>
    class TimeContrl
    {
        public float ContrlTime;
        /// <summary>
        /// Seconds accumulated since the last trigger.
        /// </summary>
        float t;
        /// <summary>
        /// When false, Run neither counts nor fires, and t keeps its partial value for when
        /// counting resumes.
        /// </summary>
        public bool Enabled = true;
        public TimeContrl(float contrlTime)
        {
            ContrlTime = contrlTime;
        }
        public bool Run(TimeSpan elapsedTime)
        {
            if (Enabled)
            {
                t += (float)elapsedTime.TotalSeconds;
                if (t >= ContrlTime)
                {
                    // Resetting to 0 instead of subtracting ContrlTime drops the overshoot. With
                    // ContrlTime 0.1 and 0.033 s steps, the fourth step reaches 0.132 and fires,
                    // and the 0.032 excess is lost, so firings come every 0.132 s rather than
                    // every 0.1 s. A ContrlTime of 0 or less fires on every enabled call.
                    t = 0;
                    return true;
                }
            }
            return false;
        }
    }
}
