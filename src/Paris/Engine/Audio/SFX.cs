/*
 * Plays one loaded sound effect through a fixed pool of instances so several copies can overlap.
 * The pool is kept ordered newest first: Play starts a stopped instance and rotates it to index 0,
 * so the last index holds the oldest. When none is free, a forced Play stops the oldest and sets a
 * pending-play flag, and Tick then retries Play until an instance is free. Volume, looping, pause
 * and resume apply to every instance in the pool.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Paris.Engine.Context;

namespace Paris.Engine.Audio
{
    public class SFX
    {
        private SoundEffect m_soundEffect;
        private SoundEffectInstance[] m_soundEffectInstance;
        /// <summary>
        /// Set when a forced Play found no stopped instance; cleared by a successful Play or by
        /// Stop.
        /// </summary>
        private bool m_bRequestedPlay;

        public SFX(String i_sFilename, int i_poolSize)
        {
            m_soundEffectInstance = new SoundEffectInstance[i_poolSize];
            m_soundEffect = ContextManager.Singleton().LoadContent<SoundEffect>(i_sFilename, true);
            for (int i = 0; i < i_poolSize; i++)
            {
                // One instance per pool slot, all made from the single loaded effect.
                m_soundEffectInstance[i] = m_soundEffect.CreateInstance();
            }
        }

        public float Volume
        {
            set
            {
                for (int i = 0; i < m_soundEffectInstance.Length; i++)
                {
                    m_soundEffectInstance[i].Volume = value;
                }
            }
        }

        public bool IsPlaying
        {
            get
            {
                for (int i = 0; i < m_soundEffectInstance.Length; i++)
                {
                    if (m_soundEffectInstance[i].State == SoundState.Playing)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsPaused
        {
            get
            {
                for (int i = 0; i < m_soundEffectInstance.Length; i++)
                {
                    if (m_soundEffectInstance[i].State == SoundState.Paused)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void SetLooped()
        {
            for (int i = 0; i < m_soundEffectInstance.Length; i++)
            {
                m_soundEffectInstance[i].IsLooped = true;
            }
        }

        public void Tick()
        {
            if (m_bRequestedPlay)
            {
                // Retries a forced play once the oldest instance has stopped.
                Play(false);
            }
        }

        public void Play(bool i_bForcePlay)
        {
            // Scanned from the end, so among stopped instances the oldest is reused first; for
            // example, pool [A, B, C] with C stopped plays C and reorders the pool to [C, A, B].
            for (int i = m_soundEffectInstance.Length - 1; i >= 0; i--)
            {
                if (m_soundEffectInstance[i].State == SoundState.Stopped)
                {
                    m_soundEffectInstance[i].Play();
                    if (m_soundEffectInstance.Length > 1)
                    {
                        SoundEffectInstance instance = m_soundEffectInstance[i];
                        for (int j = i - 1; j >= 0; j--)
                        {
                            m_soundEffectInstance[j + 1] = m_soundEffectInstance[j];
                        }

                        m_soundEffectInstance[0] = instance;
                    }

                    m_bRequestedPlay = false;
                    return;
                }
            }

            if (i_bForcePlay && m_bRequestedPlay == false)
            {
                // Stops the oldest instance; the sound then starts on a later Tick once that
                // instance reports Stopped. Checking m_bRequestedPlay keeps repeated forced calls
                // from stopping it again while a play is pending.
                m_soundEffectInstance[m_soundEffectInstance.Length - 1].Stop();
                m_bRequestedPlay = true;
            }
        }

        public void Stop()
        {
            Stop(false);
        }

        public void Stop(bool i_bImmediate)
        {
            for (int i = 0; i < m_soundEffectInstance.Length; i++)
            {
                // Looped instances are always stopped immediately; the others follow i_bImmediate.
                m_soundEffectInstance[i].Stop(m_soundEffectInstance[i].IsLooped ? true : i_bImmediate);
            }
            m_bRequestedPlay = false;
        }

        public void Pause()
        {
            for (int i = 0; i < m_soundEffectInstance.Length; i++)
            {
                // Only playing instances are paused, so Resume restarts just those and leaves
                // stopped ones alone.
                if (m_soundEffectInstance[i].State == SoundState.Playing)
                {
                    m_soundEffectInstance[i].Pause();
                }
            }
        }

        public void Resume()
        {
            for (int i = 0; i < m_soundEffectInstance.Length; i++)
            {
                if (m_soundEffectInstance[i].State == SoundState.Paused)
                {
                    m_soundEffectInstance[i].Play();
                }
            }
        }
    }
}
