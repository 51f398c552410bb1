/*
 * Runs both decks through the DJControlPanelViewModel of one shared ViewModelLocator and checks
 * play, pause and remove, BPM sync, recording with an effect sound, and cues. The locator and the
 * mixer are static, so each test's constructor switches recording off and removes both decks
 * first; the sleeps let the sound card's thread read the mix.
 */
using DJDesk.AudioProvider;
using DJDesk.Message;
using DJDesk.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using NAudio.Wave;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace DJDesk.Tests
{
    /// <summary>
    /// What the two decks do, through the view model the program's locator hands out, on the
    /// stand-in sound card. Each test starts with both decks emptied.
    /// </summary>
    public class DeckTests
    {
        static readonly ViewModelLocator locator = CreateLocator();

        static ViewModelLocator CreateLocator()
        {
            // Assigned first because OpenSoundCard creates a WaveOutEvent only when SoundCard is
            // still null.
            SoundPlayer.SoundCard = new SoundCard();
            return new ViewModelLocator();
        }

        readonly DJControlPanelViewModel panel = locator.DJControlPanel;

        public DeckTests()
        {
            panel.IsRecord = false;
            panel.RemoveSoundTrackCommand.Execute(0);
            panel.RemoveSoundTrackCommand.Execute(1);
        }

        [Fact]
        public void PlayPauseAndRemoveADeck()
        {
            int stopped = -1;
            // Starts at -1, so 0 shows that removing deck 0 sent its stop message.
            Messenger.Default.Register<SoundPlayer_Stop>(this, m => stopped = m.RecordChannelNo);
            panel.PlaySoundTrackCommand.Execute(1);
            // Playing an empty deck leaves it unloaded, because SoundPlayer.Play skips the UnLoad
            // status.
            Assert.Equal(DJWaveProvider.PlayerStatus.UnLoad, panel.SoundPlayers[1].Status);

            panel.SoundPlayers[0].LoadSoundTrack(Wav.Tone(440));
            Assert.Equal("djdesk-tone440-5", panel.SoundPlayers[0].MusicName);
            Assert.Equal(5, panel.SoundPlayers[0].TotalTime.TotalSeconds, 1);
            panel.PlaySoundTrackCommand.Execute(0);
            Assert.True(panel.SoundTrack1Playing);
            Thread.Sleep(300);
            panel.PauseSoundTrackCommand.Execute(0);
            Assert.Equal(DJWaveProvider.PlayerStatus.Pause, panel.SoundPlayers[0].Status);
            // The pause updates CurrentTime through the status handler, so it holds the time
            // played.
            Assert.True(panel.SoundPlayers[0].CurrentTime > TimeSpan.Zero);

            panel.SoundTrack1SpeedRate = 1.3f;
            panel.SoundTrackVolumePad = 0.5f;
            panel.RemoveSoundTrackCommand.Execute(0);
            Messenger.Default.Unregister(this);

            Assert.False(panel.IsSoundPlay1Load);
            Assert.Equal(1, panel.SoundTrack1SpeedRate);
            Assert.Equal(0, panel.SoundTrackVolumePad);
            Assert.Equal(TimeSpan.Zero, panel.SoundPlayers[0].CurrentTime);
            Assert.Equal(0, stopped);
        }

        [Fact]
        public void BpmSyncAndSpeed()
        {
            panel.SoundPlayers[0].LoadSoundTrack(Wav.Clicks(100));
            panel.SoundPlayers[1].LoadSoundTrack(Wav.Clicks(125));
            Assert.InRange(panel.SoundPlayers[0].BPM, 99, 101);
            Assert.InRange(panel.SoundPlayers[1].BPM, 124, 126);

            panel.SoundTrack2SpeedRate = 1.2f;
            panel.SYNCCommand.Execute(0);
            // Deck 2 at 1.2 shows 125 × 1.2 = 150 BPM, within 0.8%; SYNC on deck 1 must bring its
            // BPM to the same value.
            Assert.InRange(panel.SoundPlayers[1].BPM, 148.8, 151.2);
            Assert.InRange(panel.SoundPlayers[0].BPM / panel.SoundPlayers[1].BPM, 0.999, 1.001);

            panel.PlaySoundTrackCommand.Execute(0);
            panel.PlaySoundTrackCommand.Execute(1);
            // Both positions come from the pause handlers, so their ratio is about 1.5 / 1.2 =
            // 1.25.
            Thread.Sleep(1500);
            panel.PauseSoundTrackCommand.Execute(0);
            panel.PauseSoundTrackCommand.Execute(1);
            // Deck 1 plays 1.5 times as fast to match deck 2 at 1.2.
            Assert.InRange(panel.SoundPlayers[0].CurrentTime.TotalSeconds / panel.SoundPlayers[1].CurrentTime.TotalSeconds, 1.2, 1.3);
        }

        [Fact]
        public void RecordFollowsPlaybackAndExportsTheTakeWithItsEffect()
        {
            panel.SoundPlayers[0].LoadSoundTrack(Wav.Tone(440));
            panel.RecordCommand.Execute(null);
            // Arming the record does not capture yet; capturing starts and stops with the deck's
            // playback.
            Assert.False(SoundPlayer.Recoding);

            panel.PlaySoundTrackCommand.Execute(0);
            Assert.True(SoundPlayer.Recoding);
            Thread.Sleep(1200);
            panel.PauseSoundTrackCommand.Execute(0);
            Assert.False(SoundPlayer.Recoding);
            // Position at the first pause, which marks where the tone ends in the take.
            var tone = panel.SoundPlayers[0].CurrentTime;

            // With the deck silenced, the second stretch of the take holds only the horn.
            panel.SoundTrack1VolumeRate = 0;
            panel.PlaySoundTrackCommand.Execute(0);
            panel.AtmosphereCommand.Execute("Effects/Horn.wav");
            Thread.Sleep(600);
            panel.PauseSoundTrackCommand.Execute(0);
            // The deck continues from its pause, so its position counts both stretches, which is
            // the length the take should have.
            var played = panel.SoundPlayers[0].CurrentTime.TotalSeconds;

            panel.IsRecord = false;
            var output = new MemoryStream();
            SoundPlayer.OutputRecord(output);

            var take = new WaveFileReader(new MemoryStream(output.ToArray())).ToSampleProvider();
            // Room for 20% more than expected, so read shows the take's true length; 88200 samples
            // are one second of stereo.
            var samples = new float[(int)(played * 44100 * 1.2) * 2];
            int read = take.Read(samples, 0, samples.Length);
            Assert.InRange(read / 88200.0 / played, 0.95, 1.05);
            // RecordSeconds must match the take's whole seconds.
            Assert.Equal(read / 88200, panel.RecordSeconds.TotalSeconds);
            int toneEnd = (int)(tone.TotalSeconds * 88200);
            // Margins of 4410 samples, 50 ms, keep the boundary and the take's end out of both
            // loudness checks.
            Assert.True(Wav.Rms(samples.Take(toneEnd - 4410).ToArray()) > 0.2);
            Assert.True(Wav.Rms(samples.Skip(toneEnd + 4410).Take(read - toneEnd - 8820).ToArray()) > 0.05);
        }

        [Fact]
        public void CueAndTheDiscMessages()
        {
            var deck = panel.SoundPlayers[0];
            deck.LoadSoundTrack(Wav.Tone(440));
            panel.PlaySoundTrackCommand.Execute(0);

            // The messages steer the deck named by RecordChannelNo, as the panel's commands do.
            Messenger.Default.Send(new Record_Pause() { RecordChannelNo = 0 });
            Assert.Equal(DJWaveProvider.PlayerStatus.Pause, deck.Status);
            Messenger.Default.Send(new Record_SetCurrentTime() { RecordChannelNo = 0, BeginTime = TimeSpan.FromSeconds(2) });
            Assert.Equal(2, deck.CurrentTime.TotalSeconds, 3);
            panel.SetCueCommand.Execute(0);
            Messenger.Default.Send(new Record_Resume() { RecordChannelNo = 0 });
            Assert.Equal(DJWaveProvider.PlayerStatus.Playing, deck.Status);

            Thread.Sleep(300);
            panel.PauseSoundTrackCommand.Execute(0);
            // 300 ms of play move it past 2.1 s; jumping to cue 0 must return to 2 s.
            Assert.True(deck.CurrentTime.TotalSeconds > 2.1);
            panel.JumpCueCommand.Execute(0);
            Assert.Equal(2, deck.CurrentTime.TotalSeconds, 3);
        }
    }
}
