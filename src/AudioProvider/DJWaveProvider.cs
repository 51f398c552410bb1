using NAudio.Dsp;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using System;

namespace DJDesk.AudioProvider
{
    /// <summary>
    /// One deck's signal chain, always in the master mix: the track read by AudioFileReader, then
    /// speed, pitch, three-band equalizer and volume, at 44.1 kHz stereo. It gives silence unless
    /// Playing. The audio thread reads it while the UI thread changes it, so both go through sync.
    /// </summary>
    public class DJWaveProvider : ISampleProvider
    {
        public enum PlayerStatus
        {
            UnLoad,
            /// <summary>
            /// Loaded and stopped: after loading, and at the end of the track.
            /// </summary>
            Stop,
            Playing,
            Pause
        }

        public WaveFormat WaveFormat { get; } = WaveFormat.CreateIeeeFloatWaveFormat(44100, 2);

        readonly object sync = new object();
        readonly SmbPitchShiftingSampleProvider pitchShifter;
        readonly BiQuadFilter[] equalizer = new BiQuadFilter[6];
        AudioFileReader reader;
        float[] chunk = new float[0];
        int chunkFrames, chunkIndex;
        // The output lies between the source frames previous (at nextIndex - 1) and next, at frac.
        readonly float[] previous = new float[2], next = new float[2];
        long nextIndex;
        double frac;
        float speed = 1, volume = 1;

        public event Action<PlayerStatus> StatusChanged;

        PlayerStatus status = PlayerStatus.UnLoad;
        public PlayerStatus Status
        {
            get { return status; }
            set
            {
                status = value;
                StatusChanged?.Invoke(value);
            }
        }

        public DJWaveProvider()
        {
            pitchShifter = new SmbPitchShiftingSampleProvider(new SpeedReader(this));
            SetEqualizer(0, 0, 0);
        }

        public TimeSpan TotalTime
        {
            get { lock (sync) return reader == null ? TimeSpan.Zero : reader.TotalTime; }
        }

        /// <summary>
        /// Position in the track; setting it is clamped to the track.
        /// </summary>
        public TimeSpan Position
        {
            get { lock (sync) return reader == null ? TimeSpan.Zero : TimeSpan.FromSeconds((nextIndex - 1 + frac) / reader.WaveFormat.SampleRate); }
            set
            {
                lock (sync)
                {
                    if (reader == null)
                    {
                        return;
                    }
                    var seconds = Math.Max(0, Math.Min(value.TotalSeconds, reader.TotalTime.TotalSeconds));
                    long frame = (long)(seconds * reader.WaveFormat.SampleRate);
                    reader.Position = frame * reader.WaveFormat.BlockAlign;
                    chunkFrames = chunkIndex = 0;
                    ReadFrame(previous);
                    ReadFrame(next);
                    nextIndex = frame + 1;
                    frac = 0;
                }
            }
        }

        public void Load(string path)
        {
            lock (sync)
            {
                reader?.Dispose();
                reader = new AudioFileReader(path);
                chunk = new float[1024 * reader.WaveFormat.Channels];
            }
            Position = TimeSpan.Zero;
            Status = PlayerStatus.Stop;
        }

        public void Unload()
        {
            lock (sync)
            {
                reader?.Dispose();
                reader = null;
            }
            Status = PlayerStatus.UnLoad;
        }

        /// <summary>
        /// Rate of play: 2 plays twice as fast (and an octave higher), as a turntable does.
        /// </summary>
        public float Speed
        {
            set { lock (sync) speed = value; }
        }

        /// <summary>
        /// Key shift in semitones, leaving the speed as it is.
        /// </summary>
        public float Pitch
        {
            set { lock (sync) pitchShifter.PitchFactor = (float)Math.Pow(2, value / 12); }
        }

        /// <summary>
        /// Linear gain, 1 as loaded.
        /// </summary>
        public float Volume
        {
            set { lock (sync) volume = value; }
        }

        /// <summary>
        /// Gains in dB, 0 flat: a low shelf at 250 Hz, a peak at 1 kHz and a high shelf at 4 kHz,
        /// one set for each channel.
        /// </summary>
        public void SetEqualizer(float high, float mid, float low)
        {
            lock (sync)
            {
                for (int channel = 0; channel < 2; channel++)
                {
                    equalizer[channel * 3] = BiQuadFilter.LowShelf(WaveFormat.SampleRate, 250, 1, low);
                    equalizer[channel * 3 + 1] = BiQuadFilter.PeakingEQ(WaveFormat.SampleRate, 1000, 1, mid);
                    equalizer[channel * 3 + 2] = BiQuadFilter.HighShelf(WaveFormat.SampleRate, 4000, 1, high);
                }
            }
        }

        public int Read(float[] buffer, int offset, int count)
        {
            bool ended = false;
            lock (sync)
            {
                int read = 0;
                if (status == PlayerStatus.Playing && reader != null)
                {
                    read = pitchShifter.Read(buffer, offset, count);
                    ended = read < count;
                    for (int i = 0; i < read; i++)
                    {
                        float sample = buffer[offset + i];
                        for (int band = 0; band < 3; band++)
                        {
                            sample = equalizer[i % 2 * 3 + band].Transform(sample);
                        }
                        buffer[offset + i] = sample * volume;
                    }
                }
                Array.Clear(buffer, offset + read, count - read);
            }
            // Raised outside the lock: the handlers reach the recorder, which the audio thread holds.
            if (ended)
            {
                Status = PlayerStatus.Stop;
            }
            return count;
        }

        bool ReadFrame(float[] frame)
        {
            if (chunkIndex >= chunkFrames)
            {
                chunkFrames = reader.Read(chunk, 0, chunk.Length) / reader.WaveFormat.Channels;
                chunkIndex = 0;
                if (chunkFrames == 0)
                {
                    return false;
                }
            }
            int start = chunkIndex++ * reader.WaveFormat.Channels;
            frame[0] = chunk[start];
            frame[1] = chunk[start + (reader.WaveFormat.Channels > 1 ? 1 : 0)];
            return true;
        }

        /// <summary>
        /// Steps through the track at speed times its own rate, converted to 44.1 kHz stereo by
        /// linear interpolation. Called inside the lock of Read.
        /// </summary>
        class SpeedReader : ISampleProvider
        {
            readonly DJWaveProvider deck;

            public SpeedReader(DJWaveProvider deck)
            {
                this.deck = deck;
            }

            public WaveFormat WaveFormat
            {
                get { return deck.WaveFormat; }
            }

            public int Read(float[] buffer, int offset, int count)
            {
                double step = deck.speed * deck.reader.WaveFormat.SampleRate / deck.WaveFormat.SampleRate;
                for (int i = 0; i < count; i += 2)
                {
                    while (deck.frac >= 1)
                    {
                        Array.Copy(deck.next, deck.previous, 2);
                        if (!deck.ReadFrame(deck.next))
                        {
                            return i;
                        }
                        deck.nextIndex++;
                        deck.frac -= 1;
                    }
                    for (int channel = 0; channel < 2; channel++)
                    {
                        buffer[offset + i + channel] = deck.previous[channel] + (deck.next[channel] - deck.previous[channel]) * (float)deck.frac;
                    }
                    deck.frac += step;
                }
                return count;
            }
        }
    }
}
