using GalaSoft.MvvmLight;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace DJDesk.AudioProvider
{
    /// <summary>
    /// One deck, and (static) the master mix that both decks and the effect sounds play into, the
    /// sound card and the recorder of the mix.
    /// </summary>
    public class SoundPlayer : ObservableObject
    {
        #region 混音
        /// <summary>
        /// The sound card. Opened with NAudio's WaveOutEvent when first needed, unless a player was
        /// set here before.
        /// </summary>
        public static IWavePlayer SoundCard { get; set; }

        static readonly MixingSampleProvider mixer = new MixingSampleProvider(WaveFormat.CreateIeeeFloatWaveFormat(44100, 2)) { ReadFully = true };
        static readonly object recordSync = new object();
        static bool soundCardOpened;
        static string takePath;
        static WaveFileWriter take;
        static long takeSamples;

        /// <summary>
        /// Whole seconds of the current take, raised each time the count grows.
        /// </summary>
        public static event Action<int> RecordingTime;

        /// <summary>
        /// Whether the master mix is being captured.
        /// </summary>
        public static bool Recoding { get; private set; }

        static void OpenSoundCard()
        {
            lock (mixer)
            {
                if (!soundCardOpened)
                {
                    if (SoundCard == null)
                    {
                        SoundCard = new WaveOutEvent();
                    }
                    SoundCard.Init(new MixTap(), true);
                    SoundCard.Play();
                    soundCardOpened = true;
                }
            }
        }

        /// <summary>
        /// Starts or resumes capturing the master mix into the take.
        /// </summary>
        public static void Record()
        {
            lock (recordSync)
            {
                if (take == null)
                {
                    takePath = Path.GetTempFileName();
                    take = new WaveFileWriter(takePath, new WaveFormat(44100, 2));
                    takeSamples = 0;
                }
                Recoding = true;
            }
        }

        /// <summary>
        /// Stops capturing and keeps the take.
        /// </summary>
        public static void PauseRecord()
        {
            Recoding = false;
        }

        /// <summary>
        /// Stops capturing, writes the take into the stream as a WAV file and starts the next take
        /// empty.
        /// </summary>
        public static void OutputRecord(Stream stream)
        {
            lock (recordSync)
            {
                if (take == null)
                {
                    Record();
                }
                Recoding = false;
                take.Dispose();
                take = null;
                using (var file = File.OpenRead(takePath))
                {
                    file.CopyTo(stream);
                }
                File.Delete(takePath);
            }
        }

        /// <summary>
        /// Plays the sound file at musicSource, relative to the program's folder, once over the mix.
        /// </summary>
        public static void MixEffectSound(string musicSource)
        {
            ISampleProvider effect = new AudioFileReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, musicSource));
            if (effect.WaveFormat.Channels == 1)
            {
                effect = effect.ToStereo();
            }
            if (effect.WaveFormat.SampleRate != mixer.WaveFormat.SampleRate)
            {
                effect = new WdlResamplingSampleProvider(effect, mixer.WaveFormat.SampleRate);
            }
            OpenSoundCard();
            mixer.AddMixerInput(effect);
        }

        /// <summary>
        /// What the sound card reads: the master mix, copied into the take while recording.
        /// </summary>
        class MixTap : ISampleProvider
        {
            public WaveFormat WaveFormat
            {
                get { return mixer.WaveFormat; }
            }

            public int Read(float[] buffer, int offset, int count)
            {
                int read = mixer.Read(buffer, offset, count);
                int seconds = -1;
                lock (recordSync)
                {
                    if (Recoding)
                    {
                        int samplesPerSecond = WaveFormat.SampleRate * WaveFormat.Channels;
                        long before = takeSamples / samplesPerSecond;
                        take.WriteSamples(buffer, offset, read);
                        takeSamples += read;
                        if (takeSamples / samplesPerSecond > before)
                        {
                            seconds = (int)(takeSamples / samplesPerSecond);
                        }
                    }
                }
                if (seconds >= 0)
                {
                    RecordingTime?.Invoke(seconds);
                }
                return read;
            }
        }
        #endregion

        readonly DJWaveProvider deck = new DJWaveProvider();
        readonly Dictionary<int, TimeSpan> cues = new Dictionary<int, TimeSpan>();
        readonly Timer positionTimer;
        float speedRate = 1;

        /// <summary>
        /// Raised on every status change, the end of a track included, on the thread that made it.
        /// </summary>
        public event Action<DJWaveProvider.PlayerStatus> OnStatusChanged;

        public SoundPlayer()
        {
            deck.StatusChanged += status => OnStatusChanged?.Invoke(status);
            deck.StatusChanged += status => CurrentTime = deck.Position;
            mixer.AddMixerInput(deck);
            // About ten times a second while playing, the position is shown.
            positionTimer = new Timer(_ =>
            {
                if (Status == DJWaveProvider.PlayerStatus.Playing)
                {
                    CurrentTime = deck.Position;
                }
            }, null, 100, 100);
        }

        public DJWaveProvider.PlayerStatus Status
        {
            get { return deck.Status; }
        }

        float orginBPM;
        public float OrginBPM
        {
            get { return orginBPM; }
            set { Set(ref orginBPM, value); }
        }

        float bpm;
        public float BPM
        {
            get { return bpm; }
            set { Set(ref bpm, value); }
        }

        TimeSpan totalTime;
        public TimeSpan TotalTime
        {
            get { return totalTime; }
            set { Set(ref totalTime, value); }
        }

        TimeSpan currentTime;
        public TimeSpan CurrentTime
        {
            get { return currentTime; }
            set { Set(ref currentTime, value); }
        }

        string musicName = string.Empty;
        public string MusicName
        {
            get { return musicName; }
            set { Set(ref musicName, value); }
        }

        public void LoadSoundTrack(string path)
        {
            OrginBPM = DetectBPM(path);
            BPM = OrginBPM * speedRate;
            MusicName = Path.GetFileNameWithoutExtension(path);
            deck.Load(path);
            TotalTime = deck.TotalTime;
        }

        public void UnloadSoundTrack()
        {
            deck.Unload();
            cues.Clear();
            TotalTime = TimeSpan.Zero;
            OrginBPM = 0;
            BPM = 0;
            MusicName = string.Empty;
        }

        public void Play()
        {
            if (Status != DJWaveProvider.PlayerStatus.UnLoad)
            {
                OpenSoundCard();
                deck.Status = DJWaveProvider.PlayerStatus.Playing;
            }
        }

        public void Pause()
        {
            if (Status == DJWaveProvider.PlayerStatus.Playing)
            {
                deck.Status = DJWaveProvider.PlayerStatus.Pause;
            }
        }

        public void Resume()
        {
            if (Status == DJWaveProvider.PlayerStatus.Pause)
            {
                Play();
            }
        }

        public void JumpTo(TimeSpan time)
        {
            deck.Position = time;
            CurrentTime = deck.Position;
        }

        public void SetCue(int cueNo)
        {
            cues[cueNo] = deck.Position;
        }

        /// <summary>
        /// Jumps to the cue, or to the start where none is set.
        /// </summary>
        public void RepeatCue(int cueNo)
        {
            JumpTo(cues.TryGetValue(cueNo, out var cue) ? cue : TimeSpan.Zero);
        }

        /// <summary>
        /// The deck plays rate times as fast, and its BPM follows.
        /// </summary>
        public void SetBMP(float rate)
        {
            speedRate = rate;
            deck.Speed = rate;
            BPM = OrginBPM * rate;
        }

        public void SetPitch(float semitones)
        {
            deck.Pitch = semitones;
        }

        public void SetEqualizer(float high, float mid, float low)
        {
            deck.SetEqualizer(high, mid, low);
        }

        public void SetVolume(float volume)
        {
            deck.Volume = volume;
        }

        /// <summary>
        /// Tempo of the track: the rise of its energy in frames of 256 samples, autocorrelated over
        /// the beat periods of 60 to 180 BPM.
        /// 0 when no beat is found.
        /// </summary>
        static float DetectBPM(string path)
        {
            const int hop = 256;
            var onsets = new List<float>();
            float framesPerSecond;
            using (var reader = new AudioFileReader(path))
            {
                framesPerSecond = (float)reader.WaveFormat.SampleRate / hop;
                var buffer = new float[hop * reader.WaveFormat.Channels];
                float lastEnergy = 0;
                int read;
                while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
                {
                    float energy = buffer.Take(read).Sum(v => v * v);
                    onsets.Add(Math.Max(0, energy - lastEnergy));
                    lastEnergy = energy;
                }
            }
            int shortest = (int)(framesPerSecond * 60 / 180), longest = (int)Math.Ceiling(framesPerSecond * 60 / 60);
            if (onsets.Count <= longest + 1)
            {
                return 0;
            }
            var correlation = new float[longest + 2];
            for (int lag = shortest - 1; lag <= longest + 1; lag++)
            {
                for (int i = lag; i < onsets.Count; i++)
                {
                    correlation[lag] += onsets[i] * onsets[i - lag];
                }
            }
            // A beat period rarely falls on a whole frame, so each lag is scored with its two
            // neighbours, and the period is their centre of weight.
            Func<int, float> score = lag => correlation[lag - 1] + correlation[lag] + correlation[lag + 1];
            int best = shortest;
            for (int lag = shortest; lag <= longest; lag++)
            {
                if (score(lag) > score(best))
                {
                    best = lag;
                }
            }
            if (score(best) <= 0)
            {
                return 0;
            }
            float period = best + (correlation[best + 1] - correlation[best - 1]) / score(best);
            return 60 * framesPerSecond / period;
        }
    }
}
