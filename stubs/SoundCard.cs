// Stand-in for the sound card, compiled into the tests only: the machines that run them have none.
// It takes what Init gives it and, while playing, reads it on a background thread at real-time
// pace and discards it, as a sound card would.
using NAudio.Wave;
using System;
using System.Threading;

namespace DJDesk.Tests
{
    public class SoundCard : IWavePlayer
    {
        IWaveProvider source;
        Thread thread;

        public PlaybackState PlaybackState { get; private set; }

        public float Volume { get; set; } = 1;

        public event EventHandler<StoppedEventArgs> PlaybackStopped;

        public void Init(IWaveProvider waveProvider)
        {
            source = waveProvider;
        }

        public void Play()
        {
            PlaybackState = PlaybackState.Playing;
            if (thread == null)
            {
                thread = new Thread(Run) { IsBackground = true };
                thread.Start();
            }
        }

        public void Pause()
        {
            PlaybackState = PlaybackState.Paused;
        }

        public void Stop()
        {
            PlaybackState = PlaybackState.Stopped;
        }

        public void Dispose()
        {
            Stop();
        }

        void Run()
        {
            // Buffers of 10 ms, each read when the one before it has had its time.
            var buffer = new byte[source.WaveFormat.AverageBytesPerSecond / 100 / source.WaveFormat.BlockAlign * source.WaveFormat.BlockAlign];
            var clock = System.Diagnostics.Stopwatch.StartNew();
            long played = 0;
            while (PlaybackState != PlaybackState.Stopped)
            {
                if (PlaybackState == PlaybackState.Playing && played * 1000 / source.WaveFormat.AverageBytesPerSecond <= clock.ElapsedMilliseconds)
                {
                    source.Read(buffer, 0, buffer.Length);
                    played += buffer.Length;
                }
                else
                {
                    Thread.Sleep(2);
                }
            }
            PlaybackStopped?.Invoke(this, new StoppedEventArgs());
        }
    }
}
