/*
 * Drives a two-deck mixer panel. Each deck is one SoundPlayer in a two-element array, and every
 * int command parameter or message RecordChannelNo is used as an index into it: 0 for track 1 and
 * 1 for track 2. Bindable speed, volume, crossfader, equalizer and pitch properties store their
 * value and push it straight into the matching player. Players report status changes through
 * events, which refresh the load and playing flags and re-run CheckRecord, so an armed recording
 * runs only while at least one deck is playing. Deck actions also publish and receive messages
 * through the default MVVM Light messenger.
 */
using DJDesk.AudioProvider;
using DJDesk.Controls;
using DJDesk.Message;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;

namespace DJDesk.ViewModel
{
    public class DJControlPanelViewModel : ViewModelBase
    {
        public RelayCommand<int> OpenFileForSoundTrackCommand { get; set; }
        public RelayCommand<int> RemoveSoundTrackCommand { get; set; }

        public RelayCommand<int> PlaySoundTrackCommand { get; set; }

        public RelayCommand<int> PauseSoundTrackCommand { get; set; }

        public RelayCommand<int> SetCueCommand { get; set; }

        public RelayCommand<string> AtmosphereCommand { get; set; }

        public RelayCommand RecordCommand { get; set; }

        public RelayCommand OutputRecordCommand { get; set; }

        /// <summary>
        /// Armed-recording flag, set by Record and cleared by OutputRecord; CheckRecord does
        /// nothing while it is false.
        /// </summary>
        bool isRecord;
        public bool IsRecord
        {
            get { return isRecord; }
            set
            {
                Set(ref isRecord, value);
            }
        }

        /// <summary>
        /// Computed from the stored status and has no field of its own; the status setter raises
        /// the change notification for it.
        /// </summary>
        public bool SoundTrack1Playing
        {
            get
            {
                return SoundPlayer1Status == DJWaveProvider.PlayerStatus.Playing;
            }
        }

        public bool SoundTrack2Playing
        {
            get
            {
                return SoundPlayer2Status == DJWaveProvider.PlayerStatus.Playing;
            }
        }

        /// <summary>
        /// Defaults to 1. The setter forwards the value to the player even when Set sees no change.
        /// </summary>
        float soundTrack1SpeedRate=1;
        public float SoundTrack1SpeedRate
        {
            get { return soundTrack1SpeedRate; }
            set 
            {
                Set(ref soundTrack1SpeedRate, value);
                this.SoundPlayers[0].SetBMP(value);
            }
        }

        float soundTrack2SpeedRate=1;
        public float SoundTrack2SpeedRate
        {
            get { return soundTrack2SpeedRate; }
            set
            {
                Set(ref soundTrack2SpeedRate, value);
                this.SoundPlayers[1].SetBMP(value);
            }
        }

        float soundTrack1VolumeRate= 1;

        public float SoundTrack1VolumeRate
        {
            get { return soundTrack1VolumeRate; }
            set
            {
                Set(ref soundTrack1VolumeRate, value);
                this.SoundPlayers[0].SetVolume(value*(1+soundTrackVolumePad));
            }
        }

        /// <summary>
        /// Crossfader shared by both decks, pushing them in opposite directions: deck 1 gets rate1
        /// * (1 + pad) and deck 2 gets rate2 * (1 - pad). With both rates at 1 and pad 0.5, deck 1
        /// is set to 1.5 and deck 2 to 0.5; at pad 0 each deck keeps its own rate. Changing it
        /// re-sends both volumes.
        /// </summary>
        float soundTrackVolumePad;

        public float SoundTrackVolumePad
        {
            get { return soundTrackVolumePad; }
            set {
                Set(ref soundTrackVolumePad, value);
                this.SoundPlayers[0].SetVolume(SoundTrack1VolumeRate * (1 + soundTrackVolumePad));
                this.SoundPlayers[1].SetVolume(SoundTrack2VolumeRate * (1 - soundTrackVolumePad));
            }
        }

        /// <summary>
        /// Equalizer bands start at 0. Each band setter sends all three bands of its deck together,
        /// so a change to one band re-applies the current values of the other two.
        /// </summary>
        float soundTrack1HighVolumeRate;

        public float SoundTrack1HighVolumeRate
        {
            get { return soundTrack1HighVolumeRate; }
            set
            {
                Set(ref soundTrack1HighVolumeRate, value);
                this.SoundPlayers[0].SetEqualizer(SoundTrack1HighVolumeRate, SoundTrack1MidVolumeRate, SoundTrack1LowVolumeRate);
            }
        }

        float soundTrack1MidVolumeRate;
        public float SoundTrack1MidVolumeRate
        {
            get { return soundTrack1MidVolumeRate; }
            set
            {
                Set(ref soundTrack1MidVolumeRate, value);
                this.SoundPlayers[0].SetEqualizer(SoundTrack1HighVolumeRate, SoundTrack1MidVolumeRate, SoundTrack1LowVolumeRate);
            }
        }

        float soundTrack1LowVolumeRate;
        public float SoundTrack1LowVolumeRate
        {
            get { return soundTrack1LowVolumeRate; }
            set
            {
                Set(ref soundTrack1LowVolumeRate, value);
                this.SoundPlayers[0].SetEqualizer(SoundTrack1HighVolumeRate, SoundTrack1MidVolumeRate, SoundTrack1LowVolumeRate);
            }
        }

        float soundTrack2VolumeRate = 1;
        public float SoundTrack2VolumeRate
        {
            get { return soundTrack2VolumeRate; }
            set
            {
                Set(ref soundTrack2VolumeRate, value);
                this.SoundPlayers[1].SetVolume(SoundTrack2VolumeRate*(1- soundTrackVolumePad));
            }
        }

        float soundTrack2HighVolumeRate;
        public float SoundTrack2HighVolumeRate
        {
            get { return soundTrack2HighVolumeRate; }
            set
            {
                Set(ref soundTrack2HighVolumeRate, value);
                this.SoundPlayers[1].SetEqualizer(SoundTrack2HighVolumeRate, SoundTrack2MidVolumeRate, SoundTrack2LowVolumeRate);
            }
        }

        float soundTrack2MidVolumeRate;
        public float SoundTrack2MidVolumeRate
        {
            get { return soundTrack2MidVolumeRate; }
            set
            {
                Set(ref soundTrack2MidVolumeRate, value);
                this.SoundPlayers[1].SetEqualizer(SoundTrack2HighVolumeRate, SoundTrack2MidVolumeRate, SoundTrack2LowVolumeRate);
            }
        }

        float soundTrack2LowVolumeRate;
        public float SoundTrack2LowVolumeRate
        {
            get { return soundTrack2LowVolumeRate; }
            set
            {
                Set(ref soundTrack2LowVolumeRate, value);
                this.SoundPlayers[1].SetEqualizer(SoundTrack2HighVolumeRate, SoundTrack2MidVolumeRate, SoundTrack2LowVolumeRate);
            }
        }

        /// <summary>
        /// Pitch starts at 0 and is forwarded unchanged to deck 1's player.
        /// </summary>
        float soundTrack1PitchRate;

        public float SoundTrack1PitchRate
        {
            get { return soundTrack1PitchRate; }
            set
            {
                Set(ref soundTrack1PitchRate, value);
                SoundPlayers[0].SetPitch(value);
            }
        }

        float soundTrack2PitchRate;

        public float SoundTrack2PitchRate
        {
            get { return soundTrack2PitchRate; }
            set
            {
                Set(ref soundTrack2PitchRate, value);
                SoundPlayers[1].SetPitch(value);
            }
        }

        /// <summary>
        /// Elapsed recording time, updated from the static RecordingTime event in whole seconds.
        /// </summary>
        TimeSpan recordSeconds;

        public TimeSpan RecordSeconds
        {
            get { return recordSeconds; }
            set { Set(ref recordSeconds , value); }
        }

        public RelayCommand<int> JumpCueCommand { get; set; }

        public RelayCommand<int> SYNCCommand { get; set; }

        /// <summary>
        /// True for every status except UnLoad; refreshed by the status setter.
        /// </summary>
        public bool IsSoundPlay1Load
        {
            get
            {
                return SoundPlayer1Status != DJWaveProvider.PlayerStatus.UnLoad;
            }
        }

        public bool IsSoundPlay2Load
        {
            get
            {
                return SoundPlayer2Status != DJWaveProvider.PlayerStatus.UnLoad;
            }
        }

        /// <summary>
        /// Mirrors the player's status as reported by its OnStatusChanged event. The setter always
        /// runs CheckRecord and raises notifications for the two derived flags, even when the value
        /// is unchanged, and raises none for itself.
        /// </summary>
        DJWaveProvider.PlayerStatus soundPlayer1Status;
        DJWaveProvider.PlayerStatus SoundPlayer1Status
        {
            get
            {
                return soundPlayer1Status;
            }
            set
            {
                soundPlayer1Status = value;
                CheckRecord();
                RaisePropertyChanged("IsSoundPlay1Load");
                RaisePropertyChanged("SoundTrack1Playing");
            }
        }

        DJWaveProvider.PlayerStatus soundPlayer2Status;
        DJWaveProvider.PlayerStatus SoundPlayer2Status
        {
            get
            {
                return soundPlayer2Status;
            }
            set
            {
                soundPlayer2Status = value;
                CheckRecord();
                RaisePropertyChanged("IsSoundPlay2Load");
                RaisePropertyChanged("SoundTrack2Playing");
            }
        }

        /// <summary>
        /// Created by the initializer before the constructor body runs, so the event subscriptions
        /// and every setter can index [0] and [1] directly. Index 0 backs the track 1 properties
        /// and index 1 the track 2 properties.
        /// </summary>
        public SoundPlayer[] SoundPlayers { get; set; } = new SoundPlayer[] { new SoundPlayer(), new SoundPlayer() };

        public DJControlPanelViewModel()
        {
            this.OpenFileForSoundTrackCommand = new RelayCommand<int>(OpenFile);
            this.PlaySoundTrackCommand = new RelayCommand<int>(PlaySoundTrack);
            this.RecordCommand = new RelayCommand(Record);
            this.OutputRecordCommand = new RelayCommand(OutputRecord);
            this.PauseSoundTrackCommand = new RelayCommand<int>(PauseSoundTrack);
            this.SetCueCommand = new RelayCommand<int>(OnSetCue);
            this.JumpCueCommand = new RelayCommand<int>(OnJumpCue);
            this.AtmosphereCommand = new RelayCommand<string>(OnAtmosphere);
            this.SYNCCommand = new RelayCommand<int>(OnSYNC);
            this.RemoveSoundTrackCommand = new RelayCommand<int>(OnRemoveSoundTrack);
            SoundPlayers[0].OnStatusChanged += v=> {
                SoundPlayer1Status = v;
            };
            SoundPlayers[1].OnStatusChanged += v =>
            {
                SoundPlayer2Status = v;
            };
            SoundPlayer.RecordingTime += SoundPlayer_RecordingTime;

            Messenger.Default.Register<Record_Pause>(this, OnRecord_Pause);
            Messenger.Default.Register<Record_Resume>(this, OnRecord_Resume);
            Messenger.Default.Register<Record_SetCurrentTime>(this, OnRecord_SetCurrentTime);

        }

        /// <summary>
        /// Unloads the deck and publishes SoundPlayer_Stop for it. It then resets the deck's
        /// controls to their defaults through the property setters, so the player also receives the
        /// reset speed, volume, equalizer and pitch values. The shared crossfader is reset as well,
        /// which also changes the other deck's volume.
        /// </summary>
        private void OnRemoveSoundTrack(int obj)
        {
            this.SoundPlayers[obj].UnloadSoundTrack();
            Messenger.Default.Send(new SoundPlayer_Stop() { RecordChannelNo = obj });
            if(obj==0)
            {
                this.SoundTrack1SpeedRate = 1;
                this.SoundTrack1VolumeRate = 1;
                this.SoundTrack1LowVolumeRate = 0;
                this.SoundTrack1MidVolumeRate = 0;
                this.SoundTrack1HighVolumeRate = 0;
                this.SoundTrack1PitchRate = 0;
                this.SoundTrackVolumePad = 0;
            }
            else
            {
                // Any index other than 0 lands here and resets deck 2.
                this.SoundTrack2SpeedRate = 1;
                this.SoundTrack2VolumeRate = 1;
                this.SoundTrack2LowVolumeRate = 0;
                this.SoundTrack2MidVolumeRate = 0;
                this.SoundTrack2HighVolumeRate = 0;
                this.SoundTrackVolumePad = 0;
                this.SoundTrack2PitchRate = 0;
            }
        }

        /// <summary>
        /// Matches this deck's tempo to the other one; Math.Abs(obj - 1) maps 0 to 1 and 1 to 0.
        /// Runs only when both decks are loaded and both report a nonzero BPM. The rate is the
        /// other deck's current BPM over this deck's OrginBPM: if this deck's OrginBPM is 120 and
        /// the other plays at 128, the rate is 128 / 120, about 1.067.
        /// </summary>
        private void OnSYNC(int obj)
        {
            if(SoundPlayers[obj].Status!=DJWaveProvider.PlayerStatus.UnLoad && (SoundPlayers[obj].BPM!=0f) && (SoundPlayers[Math.Abs(obj-1)].Status != DJWaveProvider.PlayerStatus.UnLoad) && (SoundPlayers[Math.Abs(obj - 1)].BPM != 0f))
            {
                var t1Bpm = SoundPlayers[obj].OrginBPM;

                var t2Bpm = SoundPlayers[Math.Abs(obj - 1)].BPM;

                SoundPlayers[obj].SetBMP(t2Bpm / t1Bpm);
            }
        }

        /// <summary>
        /// Both cue commands pass 0 as the cue argument to the player.
        /// </summary>
        private void OnSetCue(int obj)
        {
            SoundPlayers[obj].SetCue(0);
        }

        private void OnJumpCue(int obj)
        {
            SoundPlayers[obj].RepeatCue(0);
        }

        /// <summary>
        /// The command parameter names the effect sound; mixing is done by a static SoundPlayer
        /// method rather than by either deck.
        /// </summary>
        private void OnAtmosphere(string musicSource)
        {
            SoundPlayer.MixEffectSound(musicSource);
        }

        private void SoundPlayer_RecordingTime(int obj)
        {
            this.RecordSeconds = TimeSpan.FromSeconds(obj);
        }

        /// <summary>
        /// Pauses only a deck that is playing; a message for a deck in any other status is ignored.
        /// </summary>
        private void OnRecord_Pause(Record_Pause rp)
        {
            if(SoundPlayers[rp.RecordChannelNo].Status==DJWaveProvider.PlayerStatus.Playing)
            {
                SoundPlayers[rp.RecordChannelNo].Pause();
            }
        }

        /// <summary>
        /// Resumes only a deck in the Pause status.
        /// </summary>
        private void OnRecord_Resume(Record_Resume rr)
        {
            if (SoundPlayers[rr.RecordChannelNo].Status == DJWaveProvider.PlayerStatus.Pause)
            {
                SoundPlayers[rr.RecordChannelNo].Resume();
            }
        }

        private void OnRecord_SetCurrentTime(Record_SetCurrentTime rs)
        {
            SoundPlayers[rs.RecordChannelNo].JumpTo(rs.BeginTime);
        }

        /// <summary>
        /// Keeps the recorder in step with playback while recording is armed. It starts recording
        /// when some deck is playing and recording is not already running, and pauses it when no
        /// deck is playing and recording is running. Both status setters call it, so every reported
        /// status change re-checks this.
        /// </summary>
        private void CheckRecord()
        {
            if (IsRecord)
            {
                if (SoundPlayers.Any(v => v.Status == DJWaveProvider.PlayerStatus.Playing))
                {
                    if (!SoundPlayer.Recoding)
                    {
                        SoundPlayer.Record();
                    }
                }
            }

            if (IsRecord)
            {
                if (SoundPlayers.Any(v => v.Status == DJWaveProvider.PlayerStatus.Playing)==false)
                {
                    if (SoundPlayer.Recoding)
                    {
                        SoundPlayer.PauseRecord();
                    }
                }
            }
        }

       /// <summary>
       /// Clears IsRecord first, so later status changes no longer start or pause the recorder. It
       /// then asks for a .wav target and writes the recording into the opened stream, which the
       /// using block disposes after the write. Cancelling the dialog writes nothing.
       /// </summary>
       public void OutputRecord()
        {
            this.IsRecord = false;
            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.AddExtension = true;
            saveFile.DefaultExt = ".wav";
            saveFile.Filter = "wav|*.wav";

            if (saveFile.ShowDialog().Value)
            {
                using (var fileStream = saveFile.OpenFile())
                {
                    SoundPlayer.OutputRecord(fileStream);
                }
            }
        }

        /// <summary>
        /// Arms recording and starts it at once if a deck is already playing; otherwise CheckRecord
        /// starts it when a deck next reports Playing.
        /// </summary>
        public void Record()
        {
            this.IsRecord = true;

            if (SoundPlayers.Any(v => v.Status == DJWaveProvider.PlayerStatus.Playing))
            {
                SoundPlayer.Record();
            }
            
        }

        /// <summary>
        /// Does nothing if the dialog is cancelled. A deck that is already loaded is first cleared
        /// through OnRemoveSoundTrack, which resets its controls and publishes SoundPlayer_Stop.
        /// The new file is then loaded, and SoundPlayer_LoadedFile carries its TotalTime.
        /// </summary>
        public void OpenFile(int soundTrack)
        {
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Filter = "mp3 wav|*.mp3;*.wav";

           var openResult= openFile.ShowDialog();
            if (openResult.HasValue && openResult.Value)
            {
                if (SoundPlayers[soundTrack].Status != DJWaveProvider.PlayerStatus.UnLoad)
                {
                    OnRemoveSoundTrack(soundTrack);
                }
                SoundPlayers[soundTrack].LoadSoundTrack(openFile.FileName);
                Messenger.Default.Send(new SoundPlayer_LoadedFile() { RecordChannelNo= soundTrack, TotalTime= SoundPlayers[soundTrack].TotalTime });
            }
        }

        /// <summary>
        /// Pauses only a playing deck and, unlike PlaySoundTrack, sends no message.
        /// </summary>
        public void PauseSoundTrack(int soundTrack)
        {
            if(SoundPlayers[soundTrack].Status==DJWaveProvider.PlayerStatus.Playing)
            {
                SoundPlayers[soundTrack].Pause();
            }
        }

        /// <summary>
        /// Ignored for an unloaded deck; otherwise starts playback and publishes SoundPlayer_Play
        /// for that deck.
        /// </summary>
        public void PlaySoundTrack(int soundTrack)
        {
            if(SoundPlayers[soundTrack].Status != DJWaveProvider.PlayerStatus.UnLoad)
            {
                SoundPlayers[soundTrack].Play();
                Messenger.Default.Send(new SoundPlayer_Play() { RecordChannelNo = soundTrack});

            }
        }

       
    }
}
