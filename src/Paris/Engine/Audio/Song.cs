/*
 * Streams a PCM .wav song, with an optional intro, into an XNA DynamicSoundEffectInstance one
 * buffer of about a second at a time. Each file is parsed once by StreamInfo, which keeps its open
 * stream, data offset and read position. FillBuffer runs on a worker thread, reading into the
 * single shared m_buffer and advancing stream positions. The filled buffer is submitted by
 * FillBuffer itself when the queue is low, or later by the BufferNeeded handler; Tick starts a
 * fill when the queue runs low. The intro plays once, followed by the main song, which loops if
 * asked. Stop fades to silence, and DimVolume fades a second volume factor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Paris.Engine.Context;
using Paris.System.Helper;

namespace Paris.Engine.Audio
{
    public class Song
    {
        /// <summary>
        /// One opened .wav file: its stream, where the sample data starts, its size in bytes and
        /// how far into it playback has read.
        /// </summary>
        private class StreamInfo
        {
            private FileStream m_fileStream;
            private int m_iStartPos;
            private int m_iCurrentPos;
            private int m_iDataSize;
            private int m_iSampleRate;
            private int m_iChannels;

            public StreamInfo(String i_sFilename)
            {
                // With a RawDataPath set the file is opened beneath it, otherwise beneath
                // Content/.
                if (ContextManager.RawDataPath != "")
                {
                    m_fileStream = new FileStream(ContextManager.RawDataPath + @"\" + i_sFilename + ".wav", FileMode.Open, FileAccess.Read);
                }
                else
                {
                    m_fileStream = new FileStream(PathManager.NormalizePath(@"Content/" + i_sFilename + ".wav"), FileMode.Open, FileAccess.Read);
                }

                BinaryReader reader = new BinaryReader(m_fileStream);

                // Skips the RIFF header: chunk id, file size, the WAVE id and the fmt chunk id.
                reader.ReadChars(4);
                reader.ReadInt32();
                reader.ReadChars(4);
                reader.ReadChars(4);

                Int32 sizeOfFormatChunk = reader.ReadInt32();

                // Within the fmt chunk only the channel count and sample rate are kept; format
                // tag, byte rate, block align and bits per sample are skipped.
                reader.ReadInt16();
                m_iChannels = reader.ReadInt16();
                m_iSampleRate = reader.ReadInt32();
                reader.ReadInt32();
                reader.ReadInt16();
                reader.ReadInt16();

                // Skips any fmt bytes past the 16 standard ones, then skips whole chunks until the
                // data chunk, matched case-insensitively.
                reader.ReadChars(sizeOfFormatChunk - 16);
                string chunkId = new string(reader.ReadChars(4));

                while (chunkId.ToLower() != "data")
                {
                    reader.ReadChars(reader.ReadInt32());
                    chunkId = new string(reader.ReadChars(4));
                }

                m_iDataSize = reader.ReadInt32();
                // StartPos is the file offset of the first sample; CurrentPos counts bytes from
                // there.
                m_iStartPos = (int)reader.BaseStream.Position;

                m_iCurrentPos = 0;
            }

            public FileStream Stream
            {
                get { return m_fileStream; }
                set { m_fileStream = value; }
            }

            public int StartPos
            {
                get { return m_iStartPos; }
            }

            public int DataSize
            {
                get { return m_iDataSize; }
            }

            public int CurrentPos
            {
                get { return m_iCurrentPos; }
                set { m_iCurrentPos = value; }
            }

            public int SampleRate
            {
                get { return m_iSampleRate; }
            }

            public int Channels
            {
                get { return m_iChannels; }
            }

            public void Close()
            {
                m_fileStream.Close();
            }
        }

        /// <summary>
        /// Largest single Stream.Read request; ReadFile splits bigger reads into pieces of this
        /// size.
        /// </summary>
        private const int SONG_MAX_READ_SIZE = 32767;
        /// <summary>
        /// Milliseconds of audio per buffer; at 44100 Hz stereo this gives 176400 bytes.
        /// </summary>
        private const int SONG_BUFFER_DURATION = 1000;
        /// <summary>
        /// A new buffer is prepared once no more than this many are queued.
        /// </summary>
        private const int SONG_MIN_PREBUFFER_COUNT = 1;
        /// <summary>
        /// Seconds for Stop to fade Volume from its current value to zero.
        /// </summary>
        private const float SONG_FADE_OUT_DURATION = 0.5f;
        /// <summary>
        /// Seconds for a DimVolume change to reach its target.
        /// </summary>
        private const float SONG_DIM_DURATION = 0.2f;

        private DynamicSoundEffectInstance m_soundEffect;
        private float m_fVolume = 1.0f;
        private float m_fDimVolume = 1.0f;
        /// <summary>
        /// DimVolume is the target; this is the value currently fading toward it.
        /// </summary>
        private float m_fCurrentDimVolume = 1.0f;
        private List<StreamInfo> m_streams = new List<StreamInfo>();

        private byte[] m_buffer;
        private int m_iBufferSize;
        /// <summary>
        /// Bytes of m_buffer filled and not yet submitted; zero means a new fill may start.
        /// </summary>
        private int m_iBufferFillSize;

        private bool m_bLoop;
        private bool m_bStopping;
        private float m_fFadeIncrement;
        /// <summary>
        /// Index into m_streams; with an intro, 0 is the intro and 1 the main song.
        /// </summary>
        private int m_iCurrentStream;
        private float m_fDimFadeIncrement;

        private Thread m_fillBufferThread;

        public Song(String i_sFilename, String i_sIntroFilename)
        {
            // The intro goes in first so playback reaches it before the main song.
            m_streams.Add(new StreamInfo(i_sIntroFilename));
            LoadMainSong(i_sFilename);
        }

        public Song(String i_sFilename)
        {
            LoadMainSong(i_sFilename);
        }

        ~Song()
        {
            foreach (StreamInfo stream in m_streams)
            {
                stream.Close();
            }
        }

        public bool IsPlaying
        {
            // A song faded to volume zero counts as not playing, so Tick stops refilling it.
            get { return m_soundEffect.State == SoundState.Playing && m_soundEffect.Volume > 0; }
        }

        public bool IsStopping
        {
            get { return m_bStopping; }
        }

        public bool IsStopped
        {
            get { return m_soundEffect.State == SoundState.Stopped; }
        }

        public float Volume
        {
            get { return m_fVolume; }
            set { m_fVolume = value; }
        }

        public float DimVolume
        {
            get { return m_fDimVolume; }
            // Example: going from a current 1.0 to 0.4 gives an increment of -3 per second,
            // reaching 0.4 in 0.2 s.
            set { m_fDimFadeIncrement = (value - m_fCurrentDimVolume) / SONG_DIM_DURATION; m_fDimVolume = value; }
        }

        private void LoadMainSong(String i_sFilename)
        {
            m_streams.Add(new StreamInfo(i_sFilename));

            // The instance takes the main song's rate and channel count, and the intro's bytes are
            // fed into it as they are.
            m_soundEffect = new DynamicSoundEffectInstance(m_streams[m_streams.Count - 1].SampleRate, (AudioChannels)m_streams[m_streams.Count - 1].Channels);
            // Buffer size in bytes comes from one second of audio in that format.
            m_iBufferSize = m_soundEffect.GetSampleSizeInBytes(TimeSpan.FromMilliseconds(SONG_BUFFER_DURATION));
            m_buffer = new byte[m_iBufferSize];

            // The instance raises this event as it drains, which is how prepared buffers get
            // submitted.
            m_soundEffect.BufferNeeded += new EventHandler<EventArgs>(BufferNeededEvent);
        }

        public void Tick(GameTime i_gameTime)
        {
            // Only acts when the queue is nearly empty and the song is audible.
            if (IsPlaying && m_soundEffect.PendingBufferCount <= SONG_MIN_PREBUFFER_COUNT)
            {
                int readSize = m_streams[m_iCurrentStream].DataSize - m_streams[m_iCurrentStream].CurrentPos;

                // Ends playback once a non-looping song has read everything from its last stream
                // and nothing is queued.
                if (m_bLoop == false && m_iCurrentStream >= m_streams.Count - 1 && m_soundEffect.PendingBufferCount == 0 && readSize == 0)
                {
                    m_soundEffect.Stop();
                }
                else if (m_iBufferFillSize == 0)
                {
                    // A new fill starts only when no filled buffer is waiting and no fill thread
                    // is still running.
                    if (m_fillBufferThread == null || m_fillBufferThread.ThreadState == ThreadState.Stopped)
                    {
                        m_fillBufferThread = new Thread(FillBuffer);
                        m_fillBufferThread.Start();
                    }
                }
            }

            // Runs every tick even when no buffer work is done, so fades keep moving.
            UpdateVolume(i_gameTime);
        }

        public void Play(bool i_bLoop)
        {
            m_bLoop = i_bLoop;
            // A paused song, or one played again during its fade-out, resumes where it is;
            // otherwise every stream and the pending fill are rewound.
            if (m_soundEffect.State != SoundState.Paused && m_bStopping == false)
            {
                m_iCurrentStream = 0;
                foreach(StreamInfo stream in m_streams)
                {
                    stream.CurrentPos = 0;
                }
                m_iBufferFillSize = 0;
            }

            // Playing again cancels a fade-out in progress.
            m_bStopping = false;

            // Null game time applies the combined volume without advancing any fade.
            UpdateVolume(null);

            m_soundEffect.Play();
        }

        public void Stop()
        {
            m_bStopping = true;
            // Example: Volume 0.8 gives 1.6 per second, reaching zero after 0.5 s.
            m_fFadeIncrement = Volume / SONG_FADE_OUT_DURATION;
        }

        public void UpdateVolume(GameTime i_gameTime)
        {
            if (i_gameTime != null)
            {
                if (m_bStopping)
                {
                    // Volume can only fall, clamped at zero; at zero the song stops and every
                    // stream is rewound for the next Play.
                    Volume = ParisMath.ClampValue(Volume - (m_fFadeIncrement) * (float)i_gameTime.ElapsedGameTime.TotalSeconds, 0, Volume);

                    if (Volume <= 0)
                    {
                        m_bStopping = false;
                        m_soundEffect.Stop();
                        foreach (StreamInfo stream in m_streams)
                        {
                            stream.CurrentPos = 0;
                        }
                        m_iBufferFillSize = 0;
                    }
                }

                if (DimVolume != m_fCurrentDimVolume)
                {
                    // The clamp keeps the fade from overshooting: a rising fade is capped at
                    // DimVolume, and a falling one is held at or above it.
                    m_fCurrentDimVolume = ParisMath.ClampValue(m_fCurrentDimVolume + m_fDimFadeIncrement * (float)i_gameTime.ElapsedGameTime.TotalSeconds, Math.Sign(m_fDimFadeIncrement) >= 0 ? 0 : DimVolume, Math.Sign(m_fDimFadeIncrement) >= 0 ? DimVolume : 1);
                }
            }

            // The instance volume is the product of both factors.
            m_soundEffect.Volume = Volume * m_fCurrentDimVolume;
        }

        private void FillBuffer()
        {
            int readSize = m_streams[m_iCurrentStream].DataSize - m_streams[m_iCurrentStream].CurrentPos;
            // At most one buffer's worth, less near the end of the stream.
            readSize = Math.Min(m_iBufferSize, readSize);

            int streamPosIncrement = readSize;

            ReadFile(0, readSize, m_streams[m_iCurrentStream].CurrentPos + m_streams[m_iCurrentStream].StartPos);

            // A short read means the current stream ran out; the rest of the buffer comes from the
            // next stream if there is one, otherwise from the start of the same stream when
            // looping.
            if (readSize < m_iBufferSize)
            {
                bool loop = m_bLoop;
                bool nextstream = false;
                if (m_iCurrentStream < m_streams.Count - 1)
                {
                    m_iCurrentStream++;
                    loop = true;
                    nextstream = true;
                }
                if (loop)
                {
                    int newReadSize = m_iBufferSize - readSize;
                    ReadFile(readSize, newReadSize, m_streams[m_iCurrentStream].StartPos);

                    readSize = m_iBufferSize;
                    // When moving to the next stream, its position becomes just the bytes taken
                    // from it; when looping, the full buffer size is added and wrapped below.
                    if (nextstream)
                        streamPosIncrement = newReadSize;
                    else
                        streamPosIncrement = readSize;
                }
            }

            m_streams[m_iCurrentStream].CurrentPos += streamPosIncrement;
            // Wrap for looping; for example, with DataSize 1000, CurrentPos 800 and a 500-byte
            // buffer, 200 bytes are read, then 300 from the start, and 800 + 500 - 1000 leaves
            // CurrentPos at 300.
            if (m_streams[m_iCurrentStream].CurrentPos > m_streams[m_iCurrentStream].DataSize)
            {
                m_streams[m_iCurrentStream].CurrentPos -= m_streams[m_iCurrentStream].DataSize;
            }
            m_iBufferFillSize = readSize;

            // If the queue is already low the buffer goes out right away; otherwise it waits for
            // BufferNeededEvent.
            if (m_soundEffect.State != SoundState.Stopped && m_soundEffect.PendingBufferCount <= SONG_MIN_PREBUFFER_COUNT)
            {
                SubmitBuffer();
            }
        }

        private void ReadFile(int i_bufferPos, int i_readSize, int i_streamPos)
        {
            // Seeks the current stream and reads until i_readSize bytes sit at i_bufferPos, since
            // Stream.Read may return fewer bytes than asked.
            m_streams[m_iCurrentStream].Stream.Position = i_streamPos;
            int readCount = 0;
            while (readCount < i_readSize)
            {
                int toRead = Math.Min(i_readSize - readCount, SONG_MAX_READ_SIZE);
                int read = m_streams[m_iCurrentStream].Stream.Read(m_buffer, i_bufferPos + readCount, toRead);
                readCount += read;
            }
        }

        private void BufferNeededEvent(Object sender, EventArgs e)
        {
            int readSize = m_streams[m_iCurrentStream].DataSize - m_streams[m_iCurrentStream].CurrentPos;

            // Nothing is done when a non-looping song has no data left in its current stream.
            if (m_bLoop || readSize != 0)
            {
                // The prepared buffer is submitted and the next one started at once, only after
                // the previous fill thread has finished, so one buffer is kept prepared ahead.
                if ( m_fillBufferThread == null || m_fillBufferThread.ThreadState == ThreadState.Stopped)
                {
                    SubmitBuffer();
                    m_fillBufferThread = new Thread(FillBuffer);
                    m_fillBufferThread.Start();
                }
            }
        }

        private void SubmitBuffer()
        {
            // Clearing the fill size lets Tick begin a new fill.
            if (m_iBufferFillSize > 0)
            {
                m_soundEffect.SubmitBuffer(m_buffer, 0, m_iBufferFillSize);
                m_iBufferFillSize = 0;
            }
        }
    }
}
