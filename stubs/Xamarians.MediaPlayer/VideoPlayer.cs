// Stand-in for Xamarians.MediaPlayer: VideoPlayer, the view that plays a recipe's video from a
// URL. Nothing is decoded or drawn; Play, Pause and Stop keep IsPlaying, and the host (or a test)
// stands in for the platform player through SetFullScreen and SendCompleted.
using System;
using Xamarin.Forms;

namespace Xamarians.MediaPlayer
{
    public class VideoPlayer : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(string), typeof(VideoPlayer), null,
                propertyChanged: (bindable, oldValue, newValue) => ((VideoPlayer)bindable).OnSourceChanged());

        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(VideoPlayer), false,
                propertyChanged: (bindable, oldValue, newValue) => ((VideoPlayer)bindable).OnAutoPlayChanged());

        private static readonly BindablePropertyKey IsPlayingPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsPlaying), typeof(bool), typeof(VideoPlayer), false);

        public static readonly BindableProperty IsPlayingProperty = IsPlayingPropertyKey.BindableProperty;

        private static readonly BindablePropertyKey IsFullScreenPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsFullScreen), typeof(bool), typeof(VideoPlayer), false);

        public static readonly BindableProperty IsFullScreenProperty = IsFullScreenPropertyKey.BindableProperty;

        // True when the player enters full screen, false when it leaves.
        public event EventHandler<bool> FullScreenStatusChanged;

        // The video played to its end.
        public event EventHandler Completed;

        // The video's address.
        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        // Start playing as soon as a source is set.
        public bool AutoPlay
        {
            get { return (bool)GetValue(AutoPlayProperty); }
            set { SetValue(AutoPlayProperty, value); }
        }

        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            private set { SetValue(IsPlayingPropertyKey, value); }
        }

        public bool IsFullScreen
        {
            get { return (bool)GetValue(IsFullScreenProperty); }
            private set { SetValue(IsFullScreenPropertyKey, value); }
        }

        // Starts or resumes playback; nothing happens without a source.
        public void Play()
        {
            IsPlaying = !string.IsNullOrWhiteSpace(Source);
        }

        public void Pause()
        {
            IsPlaying = false;
        }

        // Stops playback and leaves full screen.
        public void Stop()
        {
            IsPlaying = false;
            SetFullScreen(false);
        }

        // The platform player entering or leaving full screen.
        public void SetFullScreen(bool fullScreen)
        {
            if (IsFullScreen == fullScreen)
            {
                return;
            }

            IsFullScreen = fullScreen;
            FullScreenStatusChanged?.Invoke(this, fullScreen);
        }

        // The platform player reaching the end of the video.
        public void SendCompleted()
        {
            IsPlaying = false;
            Completed?.Invoke(this, EventArgs.Empty);
        }

        // A new source starts from the beginning: playing with AutoPlay, stopped otherwise.
        private void OnSourceChanged()
        {
            IsPlaying = AutoPlay && !string.IsNullOrWhiteSpace(Source);
        }

        private void OnAutoPlayChanged()
        {
            if (AutoPlay)
            {
                Play();
            }
        }
    }
}
