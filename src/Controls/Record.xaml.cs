/*
 * Implements a turntable-style record for one channel that talks to the player only through
 * MvvmLight's default Messenger. A loaded-file message for its ChannelNo enables it, and a stop
 * message disables it. Pressing sends a pause, each drag step sends a new start time, and
 * releasing sends a resume. The adjust ellipse's rotation holds time at 100 ms per degree:
 * incoming CurrentTime sets it, and dragging reads it.
 */
using DJDesk.Message;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DJDesk.Controls
{
    public partial class Record : UserControl
    {
        public static readonly DependencyProperty BPMProperty = DependencyProperty.Register(nameof(BPM), typeof(string), typeof(Record), new PropertyMetadata(null));
        public string BPM
        {
            get { return (string)GetValue(BPMProperty); }
            set { SetValue(BPMProperty, value); }
        }

        /// <summary>
        /// Compared with RecordChannelNo in every incoming message, so each Record needs its own
        /// number to react only to its own channel.
        /// </summary>
        public static readonly DependencyProperty ChannelNoProperty = DependencyProperty.Register(nameof(ChannelNo), typeof(int), typeof(Record), new PropertyMetadata(0));
        public int ChannelNo
        {
            get { return (int)GetValue(ChannelNoProperty); }
            set { SetValue(ChannelNoProperty, value); }
        }

        public static readonly DependencyProperty IsShowBPMProperty = DependencyProperty.Register(nameof(IsShowBPM), typeof(bool), typeof(Record), new PropertyMetadata(false));
        public bool IsShowBPM
        {
            get { return (bool)GetValue(IsShowBPMProperty); }
            set { SetValue(IsShowBPMProperty, value); }
        }

        public static readonly DependencyProperty CurrentTimeProperty = DependencyProperty.Register(nameof(CurrentTime), typeof(TimeSpan), typeof(Record), new PropertyMetadata(TimeSpan.Zero, CurrentTimeChangedCallback));
        public TimeSpan CurrentTime
        {
            get { return (TimeSpan)GetValue(CurrentTimeProperty); }
            set { SetValue(CurrentTimeProperty, value); }
        }

        /// <summary>
        /// One degree per 100 ms, so 10 s (10000 ms) gives 100°. OnMouseMove inverts this with
        /// Angle * 0.1 seconds, sending 100° back as 10 s.
        /// </summary>
        public static void CurrentTimeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Record).adjustEllipse_Rotation.Angle = ((TimeSpan)e.NewValue).TotalMilliseconds / 100;
        }

        /// <summary>
        /// Pointer angle from the previous move during a drag. Null means there is no baseline yet,
        /// so the first move after a press or release only records a position.
        /// </summary>
        private Double? lastAngle;

        private double playSecond = 3 * 60;
        private int secondsOfPerCircle = 10;

        private Ellipse animationEllipse; private RotateTransform animationEllipse_Rotation;
        private Ellipse adjustEllipse; private RotateTransform adjustEllipse_Rotation;
        public Record()
        {
            InitializeComponent();
            this.Loaded += Record_Loaded;
        }

        /// <summary>
        /// Handlers and message registrations are attached here, on the first load only, after the
        /// template is applied. The control stays disabled until its channel reports a loaded file.
        /// </summary>
        private void Record_Loaded(object sender, RoutedEventArgs e)
        {
            // Without this, each reload would add another set of handlers and registrations, and
            // one drag would send every message several times.
            this.Loaded -= Record_Loaded;
            MouseLeftButtonDown += OnMouseLeftButtonDown;
            MouseUp += OnMouseUp;
            MouseMove += OnMouseMove;

            adjustEllipse.Visibility = Visibility.Visible;
            // WPF gives no mouse input to a disabled element, so the record cannot be dragged
            // until OnLoadedFile enables it.
            IsEnabled = false;

            Messenger.Default.Register<SoundPlayer_LoadedFile>(this, OnLoadedFile);
            Messenger.Default.Register<SoundPlayer_Stop>(this, OnStop);
        }

        private void OnLoadedFile(SoundPlayer_LoadedFile loadFile)
        {
            if (loadFile.RecordChannelNo == ChannelNo)
            {
                IsEnabled = true;
            }
        }

        private void OnStop(SoundPlayer_Stop s)
        {
            if (s.RecordChannelNo == ChannelNo)
            {
                IsEnabled = false;
            }
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Messenger.Default.Send(new Record_Pause() { RecordChannelNo = ChannelNo });

            this.lastAngle = null;
            // Capture keeps move and up events coming here after the pointer leaves the control,
            // so the drag continues and the resume is still sent.
            Mouse.Capture(this);
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            Messenger.Default.Send(new Record_Resume() { RecordChannelNo = ChannelNo });

            this.lastAngle = null;
            Mouse.Capture(null);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.Captured == this)
            {
                Point mousePosition = Mouse.GetPosition(this);
                Point center = new Point(this.ActualWidth / 2, this.ActualHeight / 2);

                // Atan2 returns -180 to 180 degrees from the centre. Because y grows downward, a
                // rising angle means clockwise motion.
                double angle = Math.Atan2(mousePosition.Y - center.Y, mousePosition.X - center.X) * 180 / Math.PI;

                // These two steps fold every point into 0–90 or 270–360, and opposite points share
                // a value. For example, (1,-1) gives -45 and then 315, while (-1,1) gives 135+180,
                // also 315. Crossing the vertical axis therefore jumps between about 90 and 270.
                if (mousePosition.X - center.X < 0)
                {
                    angle += 180;
                }

                if (angle < 0)
                {
                    angle += 360;
                }

                // 移动角度差不超过一定的范围，才移动(避免突然跳转至0°/180°/360°)
                if (lastAngle != null)
                {
                    // A rejected step still updates lastAngle below, so the next move is measured
                    // from the new position.
                    double diff = angle - lastAngle.Value;
                    if (Math.Abs(diff) < 20)
                    {
                        this.adjustEllipse_Rotation.Angle += diff;

                        // Stops dragging back past the start of the track. Nothing limits the
                        // upper end.
                        if (adjustEllipse_Rotation.Angle < 0)
                        {
                            adjustEllipse_Rotation.Angle = 0;
                        }
                        Messenger.Default.Send(new Record_SetCurrentTime() { RecordChannelNo = this.ChannelNo, BeginTime = TimeSpan.FromSeconds(adjustEllipse_Rotation.Angle * 0.1) });
                    }
                }

                lastAngle = angle;
            }
        }

        /// <summary>
        /// FindName returns null for a missing name. The CurrentTime callback and Record_Loaded use
        /// the adjust ellipse and its rotation, so the template must supply both.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            animationEllipse = (Ellipse)Template.FindName("PART_AnimationEllipse", this);
            animationEllipse_Rotation = (RotateTransform)Template.FindName("PART_AnimationEllipse_Rotation", this);
            adjustEllipse = (Ellipse)Template.FindName("PART_AdjustEllipse", this);
            adjustEllipse_Rotation = (RotateTransform)Template.FindName("PART_AdjustEllipse_Rotation", this);
        }
    }
}
