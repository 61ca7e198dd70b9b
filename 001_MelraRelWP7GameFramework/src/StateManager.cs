using System;
using System.IO.IsolatedStorage;
using System.Windows;

namespace MelraRel.WP7.GameFramework
{
    /// <summary>
    /// Manages all states that can override across session.
    /// </summary>
    public sealed class StateManager
    {
        private StateManager() { }
        /// <summary>
        /// All reads and writes go to the application's settings store, and changes stay in memory
        /// until Save is called.
        /// </summary>
        IsolatedStorageSettings states = IsolatedStorageSettings.ApplicationSettings;
        /// <summary>
        /// The single instance is created by this class's static initializer, which the runtime
        /// runs once and thread-safely.
        /// </summary>
        static class Nested
        {
            internal static StateManager instance = new StateManager();
        }
        public static StateManager Current { get { return Nested.instance; } }

        /// <summary>
        /// Check if a key exists.
        /// </summary>
        /// <param name="key">Key to finds.</param>
        /// <returns><value>True</value> if key found, otherwise <value>false</value>.</returns>
        public Boolean HasState(String key)
        {
            return states.Contains(key);
        }

        /// <summary>
        /// Gets a value of state by key.
        /// </summary>
        /// <typeparam name="T">Type of object that overrided.</typeparam>
        /// <param name="key">Key to finds.</param>
        /// <returns>Object that overrided; If not found then returns <value>null</value>.</returns>
        public T GetState<T>(String key)
        {
            T value;
            if (states.TryGetValue(key, out value))
            {
                return value;
            }
            // A missing key yields default(T), so a missing key looks the same as a stored
            // default; use HasState to tell them apart.
            return default(T);
        }

        /// <summary>
        /// Addes or overrides a value of state.
        /// </summary>
        public void SetState<T>(String key, T value)
        {
            states[key] = value;
        }

        /// <summary>
        /// Occurs when new state has been saved.
        /// </summary>
        public event EventHandler<EventArgs> Saved;

        /// <summary>
        /// Occurs when an exception was thrown while saving.
        /// </summary>
        public event EventHandler<IsolatedStorageExceptionEventArgs> SaveFailed;

        /// <summary>
        /// Saves all states to IsolatedStorage to share across sessions.
        /// </summary>
        public void Save()
        {
            try
            {
                // Saved fires only after the store is written without error. An
                // IsolatedStorageException goes to SaveFailed and is swallowed even with no
                // listener; other exceptions propagate.
                states.Save();

                if (Saved != null)
                {
                    Saved(this, EventArgs.Empty);
                }
            }
            catch (IsolatedStorageException ex)
            {
                if (SaveFailed != null)
                {
                    SaveFailed(this, new IsolatedStorageExceptionEventArgs(ex));
                }
            }
        }
    }
}
