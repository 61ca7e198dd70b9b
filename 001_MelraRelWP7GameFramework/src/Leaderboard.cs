namespace MelraRel.WP7.GameFramework
{
    using System;
    using System.Collections.Generic;
    using System.IO.IsolatedStorage;
    using System.Linq;

    /// <summary>
    /// Represents the local leadorboard.
    /// </summary>
    public sealed class Leaderboard
    {             
        /// <summary>
        /// Private so that the only instance is the one created in Nested and returned by Current.
        /// </summary>
        private Leaderboard()
        {
        }

        /// <summary>
        /// Gets current leaderboard instance.
        /// </summary>
        public static Leaderboard Current
        {
            get
            {
                return Nested.instance;
            }
        }

        /// <summary>
        /// Saves the game data.
        /// </summary>
        /// <param name="gameData">Game data.</param>
        public void Save(GameData gameData)
        {
            if (gameData == null)
            {
                return;
            }

            var settings = IsolatedStorageSettings.ApplicationSettings;
            // Keys are the storage prefix plus the mode name, so each mode has its own list; mode
            // "Arcade" gives "LatestNickname_Arcade" and "GameData_Arcade".
            var latestNicknameKey = string.Format("{0}_{1}", LATEST_NICKNAME_STORAGE_PATH, gameData.Mode.ModeName);
            var gameDataKey = string.Format("{0}_{1}", GAME_DATA_STORAGE_PATH, gameData.Mode.ModeName);

            // Get the list if one exists
            List<GameData> list = this.GetList(gameData.Mode);
            // GetList returns the list sorted best-first, so the last entry is the worst kept
            // score. Once ten entries are kept, a new score replaces it only when strictly better.
            // On a tie the old entry stays and the new score is dropped.
            if (list.Count >= 10)
            {
                switch (gameData.Mode.Order)
                {
                    case Order.ASC:
                        if (list[list.Count - 1].Score > gameData.Score)
                        {
                            list.RemoveAt(list.Count - 1);
                            // The list is stored unsorted after this append; GetList sorts and
                            // ranks it again on every read.
                            list.Add(gameData);
                        }

                        break;
                    case Order.DESC:
                        if (list[list.Count - 1].Score < gameData.Score)
                        {
                            list.RemoveAt(list.Count - 1);
                            list.Add(gameData);
                        }

                        break;
                }
            }
            else
            {
                // Below ten entries every score is kept, whatever its value.
                list.Add(gameData);
            }

            // The nickname is stored even when the score did not make the list.
            settings[latestNicknameKey] = gameData.Nickname;
            settings[gameDataKey] = list;
            settings.Save();
        }

        /// <summary>
        /// Unlike Save, this never adds or drops entries and skips the top-ten check.
        /// </summary>
        public void Update(GameData gameData)
        {
            if (gameData == null)
            {
                return;
            }

            var settings = IsolatedStorageSettings.ApplicationSettings;
            var latestNicknameKey = string.Format("{0}_{1}", LATEST_NICKNAME_STORAGE_PATH, gameData.Mode.ModeName);
            var gameDataKey = string.Format("{0}_{1}", GAME_DATA_STORAGE_PATH, gameData.Mode.ModeName);

            // Get the list if one exists
            List<GameData> list = this.GetList(gameData.Mode);
            // Entries are matched by Timestamp, and every entry with that timestamp is replaced.
            // With no match the list is saved unchanged and only the nickname is written.
            for (int i = 0; i < list.Count; i++)
            {
                if (gameData.Timestamp == list[i].Timestamp)
                {
                    list[i] = gameData;
                }
            }

            settings[latestNicknameKey] = gameData.Nickname;
            settings[gameDataKey] = list;
            settings.Save();
        }

        /// <summary>
        /// Gets a list of game data.
        /// </summary>
        /// <param name="mode">Designate the mode of the game.</param>
        /// <returns>A list of game data.</returns>
        public List<GameData> GetList(GameMode mode)
        {
            var gameDataKey = string.Format("{0}_{1}", GAME_DATA_STORAGE_PATH, mode.ModeName);
            var gameDataList = new List<GameData>();
            var settings = IsolatedStorageSettings.ApplicationSettings;

            // A mode with no stored key yields an empty list.
            if (settings.Contains(gameDataKey))
            {
                settings.TryGetValue<List<GameData>>(gameDataKey, out gameDataList);
            }

            if (gameDataList.Count > 0)
            {
                switch (mode.Order)
                {
                    case Order.ASC:
                        gameDataList = gameDataList.OrderBy(p => p.Score).ToList();
                        break;
                    case Order.DESC:
                        gameDataList = gameDataList.OrderByDescending(p => p.Score).ToList();
                        break;
                }
            }


            // Rank is 1-based and follows the sort above, so it is rewritten on every read rather
            // than taken from storage.
            for (int i=0;i < gameDataList.Count;i++ )
            {
                gameDataList[i].Rank = (i + 1);
            }

            return gameDataList;
        }

        /// <summary>
        /// Gets the list of latest game data.
        /// </summary>
        /// <returns>A list of game data.</returns>
        public List<GameData> GetList()
        {
            return this.GetList(GameMode.Default);
        }

        /// <summary>
        /// Gets the latest nickname of the specified mode.
        /// </summary>
        /// <param name="mode">Designate the mode of the game.</param>
        /// <returns>The latest nickname.</returns>
        public string GetLatestNickname(GameMode mode)
        {
            string result = string.Empty;
            var latestNicknameKey = string.Format("{0}_{1}", LATEST_NICKNAME_STORAGE_PATH, mode.ModeName);
            var settings = IsolatedStorageSettings.ApplicationSettings;

            if (settings.Contains(latestNicknameKey))
            {
                settings.TryGetValue<string>(latestNicknameKey, out result);
            }

            return result;
        }

        /// <summary>
        /// Gets the latest nickname.
        /// </summary>
        /// <returns>The latest nickname.</returns>
        public string GetLatestNickname()
        {
            return this.GetLatestNickname(GameMode.Default);
        }

        /// <summary>
        /// Gets the latest game data.
        /// </summary>
        /// <param name="mode">Designate the mode of the game.</param>
        /// <returns>The latest game daat.</returns>
        public GameData GetLatest(GameMode mode)
        {
            // Newest by Timestamp, not best score; null when the mode has no entries.
            var list = this.GetList(mode).OrderByDescending(p => p.Timestamp);
            if (list.Count() > 0)
            {
                return list.First();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the latest game data.
        /// </summary>
        /// <returns>The latest game daat.</returns>
        public GameData GetLatest()
        {
            return this.GetLatest(GameMode.Default);
        }

        /// <summary>
        /// Gets the highest game data.
        /// </summary>
        /// <param name="mode">Designate the mode of the game.</param>
        /// <returns>The highest game data.</returns>
        public GameData GetHighest(GameMode mode)
        {
            IOrderedEnumerable<GameData> list;
            // The best entry depends on the mode's order: the lowest score for ASC and the highest
            // for DESC. Any other order is treated as ascending. Null when the list is empty.
            switch (mode.Order)
            {
                case Order.ASC:
                    list = this.GetList(mode).OrderBy(p => p.Score);
                    break;
                case Order.DESC:
                    list = this.GetList(mode).OrderByDescending(p => p.Score);
                    break;
                default:
                    list = this.GetList(mode).OrderBy(p => p.Score);
                    break;
            }

            if (list.Count() > 0)
            {
                return list.First();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the highest game data.
        /// </summary>
        /// <returns>The highest game data.</returns>
        public GameData GetHighest()
        {
            return this.GetHighest(GameMode.Default);
        }

        /// <summary>
        /// Clears the data in the leaderboard.
        /// </summary>
        /// <param name="mode">Designate the mode of the game.</param>
        public void Clear(GameMode mode)
        {
            // Only the score list is removed; the latest nickname for the mode stays.
            var gameDataKey = string.Format("{0}_{1}", GAME_DATA_STORAGE_PATH, mode.ModeName);
            var settings = IsolatedStorageSettings.ApplicationSettings;
            if (settings.Contains(gameDataKey))
            {
                settings.Remove(gameDataKey);
                settings.Save();
            }
        }

        /// <summary>
        /// Clears the data in the leaderboard.
        /// </summary>
        public void Clear()
        {
            this.Clear(GameMode.Default);
        }

        /// <summary>
        /// Clears all the data in the leaderboard.
        /// </summary>
        public void ClearAll()
        {
            var matchedKeys = new List<string>();
            var settings = IsolatedStorageSettings.ApplicationSettings;

            // Keys are collected first because removing from settings while enumerating its Keys
            // would break the enumeration. The prefix match clears the lists of every mode.
            foreach (string key in settings.Keys)
            {
                if (key.StartsWith(GAME_DATA_STORAGE_PATH))
                {
                    matchedKeys.Add(key);
                }
            }

            foreach (var key in matchedKeys)
            {
                settings.Remove(key);
            }
            settings.Save();
        }

        /// <summary>
        /// Conversion is by casting, which truncates toward zero, so 9.9 shows as "9" for INT and
        /// LONG. Unknown formats fall back to INT.
        /// </summary>
        public string FormatScore(GameMode mode, double score)
        {
            string result;
            switch (mode.ScoreFormat)
            {
                case ScoreFormat.INT:
                    result = ((int)score).ToString();
                    break;
                case ScoreFormat.LONG:
                    result = ((long)score).ToString();
                    break;
                case ScoreFormat.FLOAT:
                    result = ((float)score).ToString();
                    break;
                case ScoreFormat.DOUBLE:
                    result = score.ToString();
                    break;
                case ScoreFormat.TIME:
                    // TIME treats the score as seconds and keeps one decimal: 125.3 gives
                    // "02:05.3" and 3725.5 gives "01:02:05.5".
                    if (score < 3600)
                    {
                        result = string.Format("{0:D2}:{1:00.0}", (int)score / 60, score % 60);
                    }
                    else
                    {
                        result = string.Format("{0:D2}:{1:D2}:{2:00.0}", (int)score / 3600, ((int)score % 3600) / 60, ((score % 3600) % 60));
                    }
                    break;
                default:
                    result = ((int)score).ToString();
                    break;
            }

            return result;
        }
        
        /// <summary>
        /// A class containing the singleton instance. It doesn't need
        /// locking, because it doesn't do anything in its static
        /// constructor.
        /// </summary>
        private static class Nested
        {
            /// <summary>
            /// The current instance of the leaderboard.
            /// </summary>
            internal static Leaderboard instance = new Leaderboard();
        }
        #region Fields

        private const string LATEST_NICKNAME_STORAGE_PATH = "LatestNickname";
        private const string GAME_DATA_STORAGE_PATH = "GameData";
        private const string CURRENT_GAME_DATA_FILE = "CurrentGameData";

        #endregion
    }
}
