using NAudio.Wave;
using System;
using System.IO;
using System.Linq;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DJDesk.Tests
{
    /// <summary>
    /// Writes the tests' tracks and measures what the engine gives.
    /// </summary>
    static class Wav
    {
        public static string Write(string name, int seconds, Func<double, float> signal)
        {
            var path = Path.Combine(Path.GetTempPath(), "djdesk-" + name + ".wav");
            if (!File.Exists(path))
            {
                using (var writer = new WaveFileWriter(path, new WaveFormat(44100, 1)))
                {
                    for (int i = 0; i < 44100 * seconds; i++)
                    {
                        writer.WriteSample(signal(i / 44100.0));
                    }
                }
            }
            return path;
        }

        public static string Tone(double frequency, int seconds = 5)
        {
            return Write("tone" + frequency + "-" + seconds, seconds, t => 0.5f * (float)Math.Sin(2 * Math.PI * frequency * t));
        }

        /// <summary>
        /// A 1 kHz click of 10 ms on every beat.
        /// </summary>
        public static string Clicks(double bpm)
        {
            return Write("clicks" + bpm, 12, t => t % (60 / bpm) < 0.01 ? 0.8f * (float)Math.Sin(2 * Math.PI * 1000 * t) : 0);
        }

        public static double Rms(float[] samples)
        {
            return Math.Sqrt(samples.Average(v => (double)v * v));
        }

        /// <summary>
        /// Frequency of a tone in interleaved stereo at 44.1 kHz, from its rising zero crossings.
        /// </summary>
        public static double Frequency(float[] stereo)
        {
            int crossings = 0;
            for (int i = 2; i < stereo.Length; i += 2)
            {
                if (stereo[i - 2] < 0 && stereo[i] >= 0)
                {
                    crossings++;
                }
            }
            return crossings * 44100.0 * 2 / stereo.Length;
        }
    }
}
