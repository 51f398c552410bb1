/*
 * Plain message payloads passed through the MVVM Light messenger. The deck view model in this
 * document subscribes to the three Record_ types and publishes SoundPlayer_Stop,
 * SoundPlayer_LoadedFile and SoundPlayer_Play. Each payload's RecordChannelNo is used there as an
 * index into a two-element player array, so it is expected to be 0 or 1.
 */
using DJDesk.AudioProvider;
using System;

namespace DJDesk.Message
{
    public class ISendMessager
    {
        /// <summary>
        /// Set once when the message object is constructed, from the local clock.
        /// </summary>
        public DateTime GenTime=DateTime.Now;
    }

    public class Record_Pause: ISendMessager
    {
        public int RecordChannelNo { get; set; }
    }

    public class Record_Resume: ISendMessager
    {
        public int RecordChannelNo { get; set; }
        public TimeSpan BeginTime { get; set; }
    }

    public class Record_SetCurrentTime:ISendMessager
    {
        public int RecordChannelNo { get; set; }
        public TimeSpan BeginTime { get; set; }
    }

    public class SoundPlayer_LoadedFile: ISendMessager
    {
        public TimeSpan TotalTime { get; set; }
        public int RecordChannelNo { get; set; }
    }
    public class SoundPlayer_Play : ISendMessager
    {
        public int RecordChannelNo { get; set; }
    }

    public class SoundPlayer_Pause : ISendMessager
    {
        public int RecordChannelNo { get; set; }
    }

    public class SoundPlayer_Resume : ISendMessager
    {
        public int RecordChannelNo { get; set; }
    }

    public class SoundPlayer_Stop : ISendMessager
    {
        public int RecordChannelNo { get; set; }
    }

    public class SoundPlayer_UnLoaded : ISendMessager
    {
        public int RecordChannelNo { get; set; }
    }

    public class SoundPlayer_BPMChanged: ISendMessager
    {
        public int RecordChannelNo { get; set; }
        public int SpeedRate { get; set; }
    }
}
