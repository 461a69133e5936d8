/*
 * Plays sound effects and music through one lazily created instance. Init builds a fixed effect
 * table once, and a sound ID is an index into that table. The volume setters push new values to
 * the loaded effects and to the current song. Changing songs is a handshake with Tick: PlayMusic
 * stops the current song and queues the new name, and Tick starts the queued song once the old one
 * reports stopped. Editor mode suppresses the playback calls.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Paris.Engine.Context;
using Paris.System.Utilities;

namespace Paris.Engine.Audio
{
    public class AudioManager
    {
        /// <summary>
        /// Name passed to the last PlayMusic that got past the queueing step. A repeat call with
        /// this name resumes the song instead of reloading it.
        /// </summary>
        string m_songFilename = "";
        /// <summary>
        /// Song waiting behind a stopping song; empty means nothing is queued.
        /// </summary>
        string m_nextSongFilename = "";
        float m_fSFXVolume = .8f;
        float m_fMusicVolume = .8f;

        private static AudioManager ms_instance;
        private Song m_currentSong;
        private bool m_bLoopSong;
        private bool m_bEditorMode = false;

        private SFX[] m_sfx;

        private bool m_bInitialized = false;

        public AudioManager()
        {
        }

        /// <summary>
        /// Created on first access, with no locking.
        /// </summary>
        public static AudioManager Singleton
        {
            get
            {
                if (ms_instance == null)
                {
                    ms_instance = new AudioManager();
                }
                return ms_instance;
            }
        }

        public bool EditorMode
        {
            get { return m_bEditorMode; }
            set { m_bEditorMode = value; }
        }

        public float MusicVolume
        {
            get { return m_fMusicVolume; }
            set
            {
                // Stored even when no song exists, so the next song started picks it up.
                m_fMusicVolume = value;
                if (m_currentSong != null)
                {
                    m_currentSong.Volume = value;
                }
            }
        }

        public float MusicDimVolume
        {
            // Returns 1.0 when there is no current song. A value set at that time is dropped, not
            // kept for the next song.
            get
            {
                if (m_currentSong != null)
                {
                    return m_currentSong.DimVolume;
                }
                return 1.0f;
            }
            set
            {
                if (m_currentSong != null)
                {
                    m_currentSong.DimVolume = value;
                }
            }
        }

        public float SoundVolume
        {
            get { return m_fSFXVolume; }
            set
            {
                m_fSFXVolume = value;
                // The table is null before Init, so setting the volume early only stores it.
                // PlaySound applies the stored value again after each Play.
                if (m_sfx != null)
                {
                    for (int i = 0; i < m_sfx.Length; i++)
                    {
                        m_sfx[i].Volume = value;
                    }
                }
            }
        }

        public bool IsMusicPlaying
        {
            get
            {
                if (m_currentSong == null)
                {
                    return false;
                }
                return m_currentSong.IsPlaying;
            }
        }

        public virtual void Init(string[] i_sounds)
        {
            // Only the first call has any effect, and later calls are ignored even with a
            // different list. Sound IDs are positions in i_sounds.
            if (m_bInitialized == false)
            {
                m_songFilename = "";
                m_sfx = new SFX[i_sounds.Length];
                for (int i = 0; i < i_sounds.Length; ++i)
                {
                    m_sfx[i] = new SFX(i_sounds[i], 1);
                }

                m_bInitialized = true;
            }
        }

        public virtual void Tick(GameTime i_gameTime)
        {
            if (m_sfx != null)
            {
                for (int i = 0; i < m_sfx.Length; ++i)
                {
                    if (m_sfx[i] != null)
                    {
                        m_sfx[i].Tick();
                    }
                }
            }

            if (m_currentSong != null)
            {
                // Example: while "A" plays, PlayMusic("B") stops A and queues B; once A reports
                // stopped, this clears A and starts B with the saved loop flag. No intro is
                // carried over, so a queued song starts without one.
                if ((m_nextSongFilename != "") && (m_currentSong.IsStopped))
                {
                    m_currentSong = null;
                    PlayMusic(m_nextSongFilename, m_bLoopSong);
                }
                else
                {
                    m_currentSong.Tick(i_gameTime);
                }
            }
        }

        public virtual void Uninit()
        {
        }

        public bool IsSoundPlaying(int i_soundID)
        {
            if (m_sfx != null)
            {
                // Returns false before Init, or for an ID at or past the end of the table.
                if (i_soundID < m_sfx.Length)
                {
                    return m_sfx[i_soundID].IsPlaying;
                }
            }
            return false;
        }

        public void SetSoundLooped(int i_soundID)
        {
            if ((EditorMode == false) && (m_bInitialized))
            {
                if (m_sfx != null)
                {
                    // An out-of-range ID is ignored silently here, while PlaySound and StopSound
                    // assert.
                    if (i_soundID < m_sfx.Length)
                    {
                        m_sfx[i_soundID].SetLooped();
                    }
                }
            }
        }

        public void PlaySound(int i_soundID)
        {
            if ((EditorMode == false) && (m_bInitialized))
            {
                if (m_sfx != null)
                {
                    if (i_soundID < m_sfx.Length)
                    {
                        m_sfx[i_soundID].Play(true);
                        // The current SoundVolume is applied after Play.
                        m_sfx[i_soundID].Volume = SoundVolume;
                    }
                    else
                    {
                        Assert.Throw(false, string.Format("Sound ID[{0}] Is out of range.", i_soundID));
                    }
                }
            }
        }

        public void StopSound(int i_soundID)
        {
            if ((EditorMode == false) && (m_bInitialized))
            {
                if (m_sfx != null)
                {
                    if (i_soundID < m_sfx.Length)
                    {
                        m_sfx[i_soundID].Stop();
                    }
                    else
                    {
                        Assert.Throw(false, string.Format("Sound ID[{0}] Is out of range.", i_soundID));
                    }
                }
            }
        }

        public void StopAllSounds(bool i_bOnlyStopPausedSounds)
        {
            if (EditorMode == false)
            {
                if (m_sfx != null)
                {
                    for (int i = 0; i < m_sfx.Length; ++i)
                    {
                        // With true, only paused effects are stopped and playing effects continue.
                        if (i_bOnlyStopPausedSounds == false || m_sfx[i].IsPaused)
                        {
                            m_sfx[i].Stop(true);
                        }
                    }
                }
            }
        }

        public void PauseAllSounds()
        {
            if (EditorMode == false)
            {
                if (m_sfx != null)
                {
                    for (int i = 0; i < m_sfx.Length; ++i)
                    {
                        m_sfx[i].Pause();
                    }
                }
            }
        }
        public void ResumeAllSounds()
        {
            if (EditorMode == false)
            {
                if (m_sfx != null)
                {
                    for (int i = 0; i < m_sfx.Length; ++i)
                    {
                        m_sfx[i].Resume();
                    }
                }
            }
        }

        public void PlayMusic(string i_songName, string i_sIntroName, bool i_bLoop)
        {
            if (EditorMode == false)
            {
                // A different name goes through the stop-and-queue handshake. The same name only
                // restarts a song that has stopped playing or is stopping.
                if (i_songName != m_songFilename)
                {
                    m_bLoopSong = i_bLoop;
                    if (m_currentSong != null) // Stop the music playing and don't play the new song (song will be played when current is stopped).
                    {
                        m_currentSong.Stop();
                        // m_songFilename keeps the old name until Tick starts this song. An empty
                        // name stops the song without queuing anything, since Tick ignores an
                        // empty queue.
                        m_nextSongFilename = i_songName;
                        return;
                    }

                    if (i_songName != "")
                    {
                        m_nextSongFilename = "";
                        if (i_sIntroName == "")
                        {
                            m_currentSong = new Song(i_songName);
                        }
                        else
                        {
                            m_currentSong = new Song(i_songName, i_sIntroName);
                        }
                        m_currentSong.Volume = MusicVolume;
                        m_currentSong.Play(i_bLoop);
                    }
                    // Recorded even when the name is empty and nothing is played.
                    m_songFilename = i_songName;
                }
                else if (m_currentSong != null)
                {
                    // A song that is still playing is left untouched rather than restarted.
                    if ((m_currentSong.IsPlaying == false) || m_currentSong.IsStopping)
                    {
                        // The song asked for again replaces one queued behind it.
                        m_nextSongFilename = "";
                        m_currentSong.Play(i_bLoop);
                        m_currentSong.Volume = MusicVolume;
                    }
                }
            }
        }

        public void PlayMusic(string i_songName, bool i_bLoop)
        {
            PlayMusic(i_songName, "", i_bLoop);
        }

    }
}
