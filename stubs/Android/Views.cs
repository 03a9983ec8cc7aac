// Stand-in for Android's native views (Android.Views, Android.Widget, Android.Graphics,
// Android.Text, AndroidX.Core.Widget): plain objects that keep what is set on them and raise the
// touch and seek-bar events the renderers listen to. Nothing is drawn.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;

namespace Android.Views
{
    /// <summary>
    /// Imitates Android's views as plain objects that store what is set on them; nothing is laid
    /// out or drawn. A touch built by MotionEvent.Obtain goes through DispatchTouchEvent to the
    /// Touch listener. SeekBar.Drag plays a user's drag, raising ProgressChanged with FromUser set
    /// and then StopTrackingTouch.
    /// </summary>
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    /// <summary>One finger's touch at a point of the view, in pixels.</summary>
    public sealed class MotionEvent
    {
        float x;
        float y;

        public MotionEventActions Action { get; private set; }

        public MotionEventActions ActionMasked => Action;

        /// <summary>
        /// Only one pointer is modelled here: ActionIndex is always 0 and GetPointerId returns the
        /// index it is given, unlike Android, which tracks several pointers.
        /// </summary>
        public int ActionIndex => 0;

        /// <summary>
        /// This stub ignores downTime, eventTime and metaState; only the action and the point are
        /// kept.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent { Action = action, x = x, y = y };
        }

        public float GetX() => x;

        public float GetY() => y;

        public int GetPointerId(int pointerIndex) => pointerIndex;
    }

    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Drawable Background { get; private set; }

        /// <summary>Left, top, right, bottom, in pixels.</summary>
        public int[] Padding { get; private set; } = new int[4];

        public event EventHandler<TouchEventArgs> Touch;

        public void SetBackground(Drawable background) => Background = background;

        public void SetPadding(int left, int top, int right, int bottom) => Padding = new[] { left, top, right, bottom };

        /// <summary>Hands a touch to the view's touch listener; true when it was handled.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            // Unlike Android, the touch reaches only the Touch listener; child views and
            // OnTouchEvent never see it.
            if (Touch == null)
            {
                return false;
            }

            var args = new TouchEventArgs(true, e);
            Touch(this, args);
            return args.Handled;
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        /// <summary>Whether this group takes a touch away from its children (no drag here).</summary>
        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
    }
}

namespace Android.Widget
{
    public enum AutoSizeTextType
    {
        None = 0,
        Uniform = 1,
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }

        public InputTypes InputType { get; private set; }

        public ColorStateList HintTextColors { get; private set; }

        public AutoSizeTextType AutoSizeTextType { get; private set; }

        /// <summary>Minimum, maximum and step of uniform autosizing, in the unit given.</summary>
        public int[] AutoSizeConfiguration { get; private set; }

        public void SetRawInputType(InputTypes type) => InputType = type;

        public void SetHintTextColor(ColorStateList colors) => HintTextColors = colors;

        public void SetAutoSizeTextTypeWithDefaults(AutoSizeTextType autoSizeTextType)
        {
            AutoSizeTextType = autoSizeTextType;
            AutoSizeConfiguration = autoSizeTextType == AutoSizeTextType.Uniform ? new[] { 12, 112, 1, 2 } : null;
        }

        public void SetAutoSizeTextTypeUniformWithConfiguration(int autoSizeMinTextSize, int autoSizeMaxTextSize, int autoSizeStepGranularity, int unit)
        {
            AutoSizeTextType = AutoSizeTextType.Uniform;
            AutoSizeConfiguration = new[] { autoSizeMinTextSize, autoSizeMaxTextSize, autoSizeStepGranularity, unit };
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class SeekBar : View
    {
        int progress;

        public SeekBar(Context context) : base(context)
        {
        }

        /// <summary>
        /// Setting Max here leaves Progress as it is, unlike Android, which clamps the progress to
        /// a lowered maximum.
        /// </summary>
        public int Max { get; set; } = 100;

        public int Progress
        {
            get => progress;
            set => SetProgress(value, false);
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        /// <summary>The user drags the thumb to <paramref name="toProgress"/> and lifts the finger.</summary>
        public void Drag(int toProgress)
        {
            // Unlike a real drag on Android, no start-tracking event comes before the progress
            // changes.
            SetProgress(toProgress, true);
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
        }

        void SetProgress(int value, bool fromUser)
        {
            value = Math.Clamp(value, 0, Max);
            if (value == progress)
            {
                return;
            }

            progress = value;
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, value, fromUser));
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }

            public int Progress { get; }

            public bool FromUser { get; }
        }

        public class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar)
            {
                SeekBar = seekBar;
            }

            public SeekBar SeekBar { get; }
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color Transparent => new Color(0, 0, 0, 0);

        public static Color White => new Color(255, 255, 255, 255);
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
    }

    public class GradientDrawable : Drawable
    {
        public Color Color { get; private set; }

        public void SetColor(Color color) => Color = color;
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassText = 1,
        TextFlagMultiLine = 131072,
    }
}

namespace AndroidX.Core.Widget
{
    public static class TextViewCompat
    {
        public static void SetAutoSizeTextTypeUniformWithConfiguration(Android.Widget.TextView textView, int autoSizeMinTextSize, int autoSizeMaxTextSize, int autoSizeStepGranularity, int unit)
        {
            textView.SetAutoSizeTextTypeUniformWithConfiguration(autoSizeMinTextSize, autoSizeMaxTextSize, autoSizeStepGranularity, unit);
        }
    }
}
