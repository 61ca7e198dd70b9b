using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace MelraRel.WP7.GameFramework
{
    /// <summary>
    /// Class which manage all sound and music effect in the application
    /// </summary>
    public sealed class AudioManager : GameComponent
    {
        /// <summary>
        /// Capacity of sound effect instance pool
        /// </summary>
        private const int SoundEffectInstancePoolCapacity = 10;

        /// <summary>
        /// Current instance of the AudioManager
        /// </summary>
        private static AudioManager instance = null;
        public static AudioManager Current
        {
            // This is null until an AudioManager is constructed, and the most recently constructed
            // one replaces any earlier one.
            get { return instance; }
        }

        /// <summary>
        /// Dictionary of sound effects
        /// </summary>
        private Dictionary<string, SoundEffect> soundEffects = new Dictionary<string, SoundEffect>();

        /// <summary>
        /// Dictionary of sound effect instance pools
        /// </summary>
        private Dictionary<string, SoundEffectInstance> soundEffectInstancePool = new Dictionary<string, SoundEffectInstance>();

        /// <summary>
        /// Dictionary of sound effect instance pool weights
        /// </summary>
        private Dictionary<string, int> soundEffectInstanceWeight = new Dictionary<string, int>();

        /// <summary>
        /// Dictionary of sound effect instance pool speical play duration
        /// </summary>
        private Dictionary<string, long> soundEffectInstancePlayDuration = new Dictionary<string, long>();

        /// <summary>
        /// Dictionary of played (playing) duration of sound effect instance pool which has speical play duration
        /// </summary>
        private Dictionary<string, long> soundEffectInstancePlayedDuration = new Dictionary<string, long>();

        /// <summary>
        /// Dictionary of sound effect instance pool play end delegate
        /// </summary>
        private Dictionary<string, PlayEndCallback> soundEffectInstancePlayEndCallback = new Dictionary<string, PlayEndCallback>();

        /// <summary>
        /// Value indicate whether to play sounds
        /// </summary>
        private bool isPlaySounds = true;
        public bool IsPlaySounds
        {
            get { return isPlaySounds; }
            set
            { 
                // Turning sounds off stops every pooled instance and clears repeat timers without
                // calling their callbacks. Turning them back on restarts nothing.
                isPlaySounds = value;
                if (!value)
                {
                    StopSoundEffect();
                }
            }
        }

        #region Life Cycle

        /// <summary>
        /// Initialize an instance of AudioManager class
        /// </summary>
        /// <param name="context">The game context to which this component will attach</param>
        internal AudioManager(Game context)
            : base(context)
        {
            // The static accessor points at whichever instance was built last.
            instance = this;
        }

        /// <summary>
        /// Called when the game component needs to be updated
        /// </summary>
        /// <param name="gameTime">A snapshot of the game timing state</param>
        public override void Update(GameTime gameTime)
        {
            // The keys are copied first because StopSoundEffect(key) below removes entries from
            // these dictionaries, and changing a Dictionary while enumerating it throws.
            var values = soundEffectInstancePlayedDuration.Keys.ToArray();
            foreach (var key in values)
            {
                // Time only counts while the pooled instance is playing, so paused time does not
                // use up the repeat budget. If no pooled instance exists for the key, GetState
                // reports Stopped and the entry never advances.
                if (GetState(key) == SoundState.Playing)
                {
                    soundEffectInstancePlayedDuration[key] += gameTime.ElapsedGameTime.Ticks;
                    // The played and play-duration dictionaries are always added and removed
                    // together, so a key present in one is present in the other.
                    if (soundEffectInstancePlayedDuration[key] >= soundEffectInstancePlayDuration[key])
                    {
                        // The callback runs after the stop, so it may start a new repeated play
                        // of the same key.
                        PlayEndCallback callback;
                        soundEffectInstancePlayEndCallback.TryGetValue(key, out callback);
                        this.StopSoundEffect(key);
                        if (callback != null)
                        {
                            callback(key);
                        }
                    }
                }
            }
            base.Update(gameTime);
        }
        #endregion

        #region Public Methods - AddSoundEffect, RemoveSoundEffect, PlaySoundEffect, PauseSoundEffect, ResumeSoundEffect, and StopSoundEffect

        /// <summary>
        /// Add a sound effect to the manager
        /// </summary>
        /// <param name="key">Key of the sound effect</param>
        /// <param name="soundEffect">SoundEffect instance</param>
        public void AddSoundEffect(string key, SoundEffect soundEffect)
        {
            // An existing key is overwritten. A pooled instance already created for it stays tied
            // to the earlier SoundEffect until that key is removed from the pool.
            this.soundEffects[key] = soundEffect;
        }

        /// <summary>
        /// Remove a sound effect from the manager
        /// </summary>
        /// <param name="key">Key of the sound effect</param>
        public void RemoveSoundEffect(string key)
        {
            if (soundEffectInstancePool.ContainsKey(key))
            {
                // The instance is stopped before it leaves the pool, because afterwards nothing
                // here can reach it to stop it.
                if (soundEffectInstancePool[key].State != SoundState.Stopped)
                {
                    soundEffectInstancePool[key].Stop();
                }
                soundEffectInstancePool[key].Dispose();
                soundEffectInstancePool.Remove(key);
                soundEffectInstanceWeight.Remove(key);
            }
            if (soundEffects.ContainsKey(key))
            {
                soundEffects.Remove(key);
            }
        }

        /// <summary>
        /// Played the sound effect with the key.
        /// </summary>
        /// <param name="key">Key of the sound effect</param>
        /// <exception cref="System.Exception">Sound effect is not exists.</exception>
        public void PlaySoundEffect(string key)
        {
            // Defaults are full volume, no pitch shift, centre pan and no loop. Non-looped sounds
            // are fire-and-forget and never enter the pool.
            this.PlaySoundEffect(key, 1.0f, 0.0f, 0.0f, false);
        }

        /// <summary>
        /// Played the sound effect with the key.
        /// </summary>
        /// <param name="key">Key of the sound effect</param>
        /// <param name="count">Count of repeated play</param>
        /// <param name="callback">Delegate called when the playing end</param>
        /// <exception cref="System.Exception">Sound effect is not exists.</exception>
        public void PlaySoundEffect(string key, int count, PlayEndCallback callback)
        {
            this.PlaySoundEffect(key, 1.0f, 0.0f, 0.0f, count, callback);
        }

        /// <summary>
        /// Played the sound effect with the key.
        /// </summary>
        /// <param name="key">Key of the sound effect</param>
        /// <param name="loop">Value indicating whether the sound will be always playing</param>
        /// <exception cref="System.Exception">Sound effect is not exists.</exception>
        public void PlaySoundEffect(string key, bool loop)
        {
            this.PlaySoundEffect(key, 1.0f, 0.0f, 0.0f, loop);
        }

        /// <summary>
        /// Played the sound effect with the key.
        /// </summary>
        /// <param name="key">Key of the sound effect</param>
        /// <param name="volume">Volume, ranging from 0.0 (silence) to 1.0 (full volume)</param>
        /// <exception cref="System.Exception">Sound effect is not exists.</exception>
        public void PlaySoundEffect(string key, float volume)
        {
            this.PlaySoundEffect(key, volume, 0.0f, 0.0f, false);
        }

        /// <summary>
        /// Played the sound effect with the key.
        /// </summary>
        /// <param name="key">Key of the sound effect</param>
        /// <param name="volume">Volume, ranging from 0.0 (silence) to 1.0 (full volume)</param>
        /// <param name="count">Count of repeated play</param>
        /// <param name="callback">Delegate called when the playing end</param>
        /// <exception cref="System.Exception">Sound effect is not exists.</exception>
        public void PlaySoundEffect(string key, float volume, int count, PlayEndCallback callback)
        {
            this.PlaySoundEffect(key, volume, 0.0f, 0.0f, count, callback);
        }

        /// <summary>
        /// Played the sound effect with the key.
        /// </summary>
        /// <param name="key">Key of the sound effect</param>
        /// <param name="volume">Volume, ranging from 0.0 (silence) to 1.0 (full volume)</param>
        /// <param name="loop">Value indicating whether the sound will be always playing</param>
        /// <exception cref="System.Exception">Sound effect is not exists.</exception>
        public void PlaySoundEffect(string key, float volume, bool loop)
        {
            this.PlaySoundEffect(key, volume, 0.0f, 0.0f, loop);
        }

        /// <summary>
        /// Played the sound effect with the key.
        /// </summary>
        /// <param name="key">Key of the sound effect</param>
        /// <param name="volume">Volume, ranging from 0.0 (silence) to 1.0 (full volume)</param>
        /// <param name="pan">Panning, ranging from -1.0 (left speaker) to 1.0 (right speaker)</param>
        /// <param name="pitch">Pitch adjustment, ranging from -1.0 (down one octave) to 1.0 (up one octave)</param>
        /// <exception cref="System.Exception">Sound effect is not exists.</exception>
        public void PlaySoundEffect(string key, float volume, float pitch, float pan)
        {
            this.PlaySoundEffect(key, volume, pitch, pan, false);
        }

        /// <summary>
        /// Played the sound effect with the key.
        /// </summary>
        /// <param name="key">Key of the sound effect</param>
        /// <param name="volume">Volume, ranging from 0.0 (silence) to 1.0 (full volume)</param>
        /// <param name="pan">Panning, ranging from -1.0 (left speaker) to 1.0 (right speaker)</param>
        /// <param name="pitch">Pitch adjustment, ranging from -1.0 (down one octave) to 1.0 (up one octave)</param>
        /// <param name="count">Count of repeated play</param>
        /// <param name="callback">Delegate called when the playing end</param>
        /// <exception cref="System.Exception">Sound effect is not exists.</exception>
        public void PlaySoundEffect(string key, float volume, float pitch, float pan, int count, PlayEndCallback callback)
        {
            // Repeats are a looped pooled instance that Update stops once the budget is spent. The
            // entries below are recorded even when isPlaySounds is false and nothing started.
            this.PlaySoundEffect(key, volume, pitch, pan, true);
            soundEffectInstancePlayEndCallback[key] = callback;
            // The repeat budget is the clip length times count, in 100 ns ticks. For example, a
            // 0.5 s clip is 5,000,000 ticks, and with count 3 it stops after 15,000,000 ticks of
            // playing. A count of 0 stops the sound on the first Update in which it is playing.
            // The key is known to be registered here, because the call above throws otherwise.
            soundEffectInstancePlayDuration[key] = soundEffects[key].Duration.Ticks * count;
            soundEffectInstancePlayedDuration[key] = 0;
        }

        /// <summary>
        /// Played the sound effect with the key.
        /// </summary>
        /// <param name="key">Key of the sound effect</param>
        /// <param name="volume">Volume, ranging from 0.0 (silence) to 1.0 (full volume)</param>
        /// <param name="pan">Panning, ranging from -1.0 (left speaker) to 1.0 (right speaker)</param>
        /// <param name="pitch">Pitch adjustment, ranging from -1.0 (down one octave) to 1.0 (up one octave)</param>
        /// <param name="loop">Value indicating whether the sound will be always playing</param>
        /// <exception cref="System.Exception">Sound effect is not exists.</exception>
        public void PlaySoundEffect(string key, float volume, float pitch, float pan, bool loop)
        {
            // Check sound effect is exists
            // If is not exists then throw exception
            // Else play it
            if (soundEffects.ContainsKey(key))
            {
                // Ensure play sounds is allowed.
                if (isPlaySounds)
                {
                    // Ensure the value is valid
                    volume = MathHelper.Clamp(volume, 0.0f, 1.0f);
                    pitch = MathHelper.Clamp(pitch, -1.0f, 1.0f);
                    pan = MathHelper.Clamp(pan, -1.0f, 1.0f);
                    // Check the sound effect need loop
                    // If need loop then add it to sound effect instance pool, if the instance is not added.
                    // And change the weight of the sound effect instance in the pool
                    if (loop)
                    {
                        // Add instance to pool if not added
                        if (!soundEffectInstancePool.ContainsKey(key))
                        {
                            // If pool is full, remove a sound effect instance which is not playing and use less than other playing instances
                            if (soundEffectInstancePool.Count >= SoundEffectInstancePoolCapacity)
                            {
                                // An empty key2 means no stopped candidate was found. Then nothing
                                // is evicted and the pool grows past its capacity.
                                string key2 = string.Empty;
                                int weight2 = int.MaxValue;
                                // Calculate the not playing sound effect which use less
                                foreach (var pair in soundEffectInstanceWeight.ToArray())
                                {
                                    // If it is stopped and never used, take it and break
                                    // Else check the weight and remember the least used one
                                    if (soundEffectInstancePool[pair.Key].State == SoundState.Stopped)
                                    {
                                        if (pair.Value == 0)
                                        {
                                            key2 = pair.Key;
                                            break;
                                        }
                                        else if (pair.Value < weight2)
                                        {
                                            // A strict less-than keeps the first one enumerated on
                                            // ties. With stopped weights A:3, B:1 and C:1, B or C
                                            // goes, depending on enumeration order.
                                            weight2 = pair.Value;
                                            key2 = pair.Key;
                                        }
                                    }
                                }
                                // If a instance not playing and use less
                                // Remove it from the pool
                                if (!string.IsNullOrEmpty(key2))
                                {
                                    // The instance is already stopped, so dropping it from the
                                    // pool does not cut off audible sound.
                                    soundEffectInstancePool[key2].Dispose();
                                    soundEffectInstancePool.Remove(key2);
                                    soundEffectInstanceWeight.Remove(key2);
                                }
                            }
                            // Add instance to pool and initialize some value
                            soundEffectInstancePool.Add(key, soundEffects[key].CreateInstance());
                            // IsLooped is set once at creation, before the instance is first
                            // played. Here loop is always true.
                            soundEffectInstancePool[key].IsLooped = loop;
                            soundEffectInstanceWeight.Add(key, 0);
                        }
                        // Set instance volume, pitch and pan
                        soundEffectInstancePool[key].Volume = volume;
                        soundEffectInstancePool[key].Pitch = pitch;
                        soundEffectInstancePool[key].Pan = pan;
                        // Play instance
                        soundEffectInstancePool[key].Play();
                        // Change the weight of sound effect instance.
                        soundEffectInstanceWeight[key]++;
                    }
                    else
                    {
                        // Play sound effect directly
                        soundEffects[key].Play(volume, pitch, pan);
                    }
                }
            }
            else
            {
                // Only an unregistered key throws. This happens even when isPlaySounds is false,
                // because the existence check comes first.
                throw new System.Exception("Sound effect is not exists.");
            }
        }

        /// <summary>
        /// Pause all sound effect instances in the pool if they are playing.
        /// </summary>
        public void PauseSoundEffect()
        {
            // Only pooled instances are paused. Sounds started through SoundEffect.Play are out of
            // reach here.
            foreach (var instance in soundEffectInstancePool.Values.ToArray())
            {
                if (instance.State == SoundState.Playing)
                {
                    instance.Pause();
                }
            }
        }

        /// <summary>
        /// Pause sound effect instance with the key
        /// </summary>
        /// <param name="key">Key of the sound effect</param>
        public void PauseSoundEffect(string key)
        {
            // If the instance is exists and in playing state, pause it.
            if (soundEffectInstancePool.ContainsKey(key) && soundEffectInstancePool[key].State == SoundState.Playing)
            {
                soundEffectInstancePool[key].Pause();
            }
        }

        /// <summary>
        /// Resume paused sound effect instances.
        /// </summary>
        public void ResumeSoundEffect()
        {
            if (isPlaySounds)
            {
                foreach (var instance in soundEffectInstancePool.Values.ToArray())
                {
                    // Only paused instances go on. Stopped ones, including those whose repeat
                    // budget ran out, stay stopped.
                    if (instance.State == SoundState.Paused)
                    {
                        instance.Resume();
                    }
                }
            }
        }

        /// <summary>
        /// Resume paused sound effect.
        /// </summary>
        /// <param name="key">Key of the sound effect</param>
        public void ResumeSoundEffect(string key)
        {
            // Nothing resumes while sounds are turned off. Unknown keys are ignored.
            if (isPlaySounds && soundEffectInstancePool.ContainsKey(key))
            {
                if (soundEffectInstancePool[key].State == SoundState.Paused)
                {
                    soundEffectInstancePool[key].Resume();
                }
                else
                {
                    soundEffectInstancePool[key].Play();
                }
            }
        }

        /// <summary>
        /// Stop all sound effect instances and reset it.
        /// </summary>
        public void StopSoundEffect()
        {
            foreach (var key in soundEffectInstancePool.Keys.ToArray())
            {
                // Stopping all clears the repeat timers, so no end callbacks fire for sounds
                // stopped this way.
                soundEffectInstancePool[key].Stop();
                if (soundEffectInstancePlayedDuration.ContainsKey(key))
                {
                    soundEffectInstancePlayDuration.Remove(key);
                    soundEffectInstancePlayedDuration.Remove(key);
                    soundEffectInstancePlayEndCallback.Remove(key);
                }
            }
        }

        /// <summary>
        /// Stop the sound effect with the key.
        /// </summary>
        /// <param name="key">Key of the sound effect</param>
        public void StopSoundEffect(string key)
        {
            if (soundEffectInstancePool.ContainsKey(key))
            {
                soundEffectInstancePool[key].Stop();
            }
            // Timing entries are removed even if no pooled instance exists for the key.
            if (soundEffectInstancePlayedDuration.ContainsKey(key))
            {
                soundEffectInstancePlayDuration.Remove(key);
                soundEffectInstancePlayedDuration.Remove(key);
                soundEffectInstancePlayEndCallback.Remove(key);
            }
        }

        /// <summary>
        /// Get the sound effect status with the key.
        /// </summary>
        /// <param name="key">Key of the sound effect</param>
        public SoundState GetState(string key)
        {
            // Unknown keys and non-looped sounds, which are never pooled, always report Stopped.
            if (soundEffectInstancePool.ContainsKey(key))
            {
                return soundEffectInstancePool[key].State;
            }
            else
            {
                return SoundState.Stopped;
            }
        }
        #endregion
    }
}
