/*
 * Drives a DJWaveProvider directly, pulling its output in blocks as the mixer does, and checks
 * volume, play status, the low band, pitch and the end of a track by measuring the samples.
 */
using DJDesk.AudioProvider;
using System;
using System.Linq;
using Xunit;

namespace DJDesk.Tests
{
    /// <summary>
    /// The rules of one deck's signal chain, read as the mix reads it.
    /// </summary>
    public class ChainTests
    {
        static float[] Play(DJWaveProvider deck, double seconds)
        {
            // Two floats per frame: 0.2 seconds gives 8820 frames, or 17640 samples, read in
            // blocks of 4410 samples, which is 50 ms of stereo.
            var buffer = new float[(int)(44100 * seconds) * 2];
            for (int offset = 0; offset < buffer.Length; offset += 4410)
            {
                deck.Read(buffer, offset, Math.Min(4410, buffer.Length - offset));
            }
            return buffer;
        }

        static DJWaveProvider Deck(string path)
        {
            var deck = new DJWaveProvider();
            deck.Load(path);
            // Set directly, since Read gives silence in any other status.
            deck.Status = DJWaveProvider.PlayerStatus.Playing;
            return deck;
        }

        [Fact]
        public void VolumeZeroIsSilenceAndOnlyPlayingSounds()
        {
            var deck = Deck(Wav.Tone(440));
            Assert.True(Wav.Rms(Play(deck, 0.2)) > 0.2);

            deck.Volume = 0;
            Assert.Equal(0, Wav.Rms(Play(deck, 0.2)));

            deck.Volume = 1;
            deck.Status = DJWaveProvider.PlayerStatus.Pause;
            Assert.Equal(0, Wav.Rms(Play(deck, 0.2)));
        }

        [Fact]
        public void LowBandCutLowersABassTone()
        {
            var deck = Deck(Wav.Tone(80));
            double flat = Wav.Rms(Play(deck, 0.5));

            deck.SetEqualizer(0, 0, -12);
            // Discarded so the freshly built filters settle before the measurement.
            Play(deck, 0.1);

            Assert.True(Wav.Rms(Play(deck, 0.5)) < flat / 2);
        }

        [Fact]
        public void TwelveSemitonesDoubleTheFrequency()
        {
            var deck = Deck(Wav.Tone(440));
            deck.Pitch = 12;
            // Discarded so the shifter's first output does not count; 12 semitones give a factor
            // of 2, so 440 Hz should read near 880.
            Play(deck, 0.3);

            Assert.InRange(Wav.Frequency(Play(deck, 1)), 860, 900);
        }

        [Fact]
        public void TheEndOfATrackStopsTheDeckThere()
        {
            var deck = Deck(Wav.Tone(440, 1));
            DJWaveProvider.PlayerStatus? reported = null;
            deck.StatusChanged += s => reported = s;

            // A one-second track is 88200 samples; past that, plus 100 of margin, only silence may
            // follow.
            var tail = Play(deck, 1.5).Skip(44100 * 2 + 100).ToArray();

            Assert.Equal(DJWaveProvider.PlayerStatus.Stop, reported);
            Assert.Equal(0, Wav.Rms(tail));
            Assert.InRange(deck.Position.TotalSeconds, 0.99, 1.0);
        }
    }
}
