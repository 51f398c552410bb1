/*
 * Declares a templated control that shows one track's name, playback position and length, and
 * exposes add-file and remove-file commands. Each is a dependency property, so a view model can
 * bind to it and the template can read it. Every property starts empty, zero or null until the
 * host sets it, and SoundTrackNo is the only plain field-backed property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DJDesk.Controls
{
    /// <summary>
    /// MusicPanel.xaml 的交互逻辑
    /// </summary>
    public partial class MusicPanel : Control
    {
        /// <summary>
        /// Defaults to string.Empty, not null, so an unset panel binds an empty name.
        /// </summary>
        public static readonly DependencyProperty MusicNameProperty = DependencyProperty.Register(nameof(MusicName), typeof(string), typeof(MusicPanel), new PropertyMetadata(string.Empty));
        public string MusicName
        {
            get { return (string)GetValue(MusicNameProperty); }
            set { SetValue(MusicNameProperty, value); }
        }

        public static readonly DependencyProperty IsShowMusicInfoProperty = DependencyProperty.Register(nameof(IsShowMusicInfo), typeof(bool), typeof(MusicPanel), new PropertyMetadata(false));
        public bool IsShowMusicInfo
        {
            get { return (bool)GetValue(IsShowMusicInfoProperty); }
            set { SetValue(IsShowMusicInfoProperty, value); }
        }

        /// <summary>
        /// Both commands default to null, and this class never invokes them, so the template
        /// element bound to them decides when they run.
        /// </summary>
        public static readonly DependencyProperty AddFileCommandProperty = DependencyProperty.Register(nameof(AddFileCommand), typeof(ICommand), typeof(MusicPanel), new PropertyMetadata(null));
        public ICommand AddFileCommand
        {
            get { return (ICommand)GetValue(AddFileCommandProperty); }
            set { SetValue(AddFileCommandProperty, value); }
        }

        /// <summary>
        /// Plain CLR property with no dependency property behind it, so it cannot be a binding
        /// target and raises no change notification when set.
        /// </summary>
        private int soundTrackNo;
        public int SoundTrackNo
        {
            get { return soundTrackNo; }
            set { soundTrackNo = value; }
        }

        public static readonly DependencyProperty RemoveFileCommandProperty = DependencyProperty.Register(nameof(RemoveFileCommand), typeof(ICommand), typeof(MusicPanel), new PropertyMetadata(null));
        public ICommand RemoveFileCommand
        {
            get { return (ICommand)GetValue(RemoveFileCommandProperty); }
            set { SetValue(RemoveFileCommandProperty, value); }
        }

        /// <summary>
        /// CurrentTime and TotalTime both start at TimeSpan.Zero, and nothing here keeps
        /// CurrentTime within TotalTime.
        /// </summary>
        public static readonly DependencyProperty CurrentTimeProperty = DependencyProperty.Register(nameof(CurrentTime), typeof(TimeSpan), typeof(MusicPanel), new PropertyMetadata(TimeSpan.Zero));
        public TimeSpan CurrentTime
        {
            get { return (TimeSpan)GetValue(CurrentTimeProperty); }
            set { SetValue(CurrentTimeProperty, value); }
        }

        public static readonly DependencyProperty TotalTimeProperty = DependencyProperty.Register(nameof(TotalTime), typeof(TimeSpan), typeof(MusicPanel), new PropertyMetadata(TimeSpan.Zero));
        public TimeSpan TotalTime
        {
            get { return (TimeSpan)GetValue(TotalTimeProperty); }
            set { SetValue(TotalTimeProperty, value); }
        }

        public MusicPanel()
        {
            InitializeComponent();
        }
    }
}
