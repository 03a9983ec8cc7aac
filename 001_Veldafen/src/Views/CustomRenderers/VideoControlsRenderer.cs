/*
 * Holds video settings as bindable properties and shows a centred label as its content. Each
 * change of Source is copied into that label through the property-changed callback, so the label
 * follows every change, including a reset to null.
 */
using Xamarin.Forms;

namespace Veldafen.Views.CustomRenderers
{
    /// <summary>
    /// A video player with its own playback controls. The platform plays Source; on its own the
    /// view shows the address of the video it holds.
    /// </summary>
    public class VideoControlsRenderer : ContentView
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(string), typeof(VideoControlsRenderer), null,
                propertyChanged: (bindable, oldValue, newValue) => ((VideoControlsRenderer)bindable)._sourceLabel.Text = (string)newValue);

        /// <summary>
        /// AutoPlay and ShowsPlaybackControls both default to true, and nothing in this class reads
        /// them.
        /// </summary>
        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(VideoControlsRenderer), true);

        public static readonly BindableProperty ShowsPlaybackControlsProperty =
            BindableProperty.Create(nameof(ShowsPlaybackControls), typeof(bool), typeof(VideoControlsRenderer), true);

        /// <summary>
        /// Field initializers run before the constructor body, so the label exists before it
        /// becomes Content and before the Source callback can write to it.
        /// </summary>
        private readonly Label _sourceLabel = new Label { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };

        public VideoControlsRenderer()
        {
            Content = _sourceLabel;
        }

        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public bool ShowsPlaybackControls
        {
            get => (bool)GetValue(ShowsPlaybackControlsProperty);
            set => SetValue(ShowsPlaybackControlsProperty, value);
        }
    }
}
