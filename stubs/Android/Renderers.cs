// Stand-in for Xamarin.Forms.Platform.Android's renderer and effect bases: each renderer holds a
// plain native view (Control) for its element; the registered renderers and effects run on these.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Widget;
using AButton = Android.Widget.Button;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Imitates the Xamarin.Forms Android renderer bases. SetElement stores the element, raises
    /// ElementChanged, then listens to the element's PropertyChanged and becomes its
    /// EffectControlProvider. Effects then get NativeControl through Platform.RegisterEffect: for a
    /// ViewRenderer that is its Control, and for the other renderers it is the renderer itself.
    /// </summary>
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement)
        {
        }
    }

    public interface IVisualElementRenderer : IDisposable
    {
        VisualElement Element { get; }

        /// <summary>The renderer's own view (it contains the Control).</summary>
        AView View { get; }

        void SetElement(VisualElement element);
    }

    /// <summary>The native view that effects of an element get as their Control.</summary>
    interface INativeControlHolder
    {
        AView NativeControl { get; }
    }

    public abstract class PlatformEffect : PlatformEffect<ViewGroup, AView>
    {
    }

    public abstract class VisualElementRenderer<TElement> : ViewGroup, IVisualElementRenderer, IEffectControlProvider, INativeControlHolder
        where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public AView View => this;

        AView INativeControlHolder.NativeControl => NativeControl;

        internal virtual AView NativeControl => this;

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        public void SetElement(TElement element)
        {
            TElement oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            }

            Element = element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChanged;
                element.EffectControlProvider = this;
            }
        }

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) => ElementChanged?.Invoke(this, e);

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        void IEffectControlProvider.RegisterEffect(Effect effect) => Platform.RegisterEffect(effect, this, NativeControl);

        public void Dispose()
        {
            if (Element != null)
            {
                Element.PropertyChanged -= OnElementPropertyChanged;
            }
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View
        where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        internal override AView NativeControl => Control;

        protected virtual TNativeView CreateNativeControl() => null;

        protected void SetNativeControl(TNativeView control) => Control = control;

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            // Unlike Xamarin.Forms, where a renderer calls SetNativeControl itself, this stub
            // builds Control from CreateNativeControl as soon as the first element is set, so
            // Control exists before ElementChanged is raised.
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(CreateNativeControl());
            }

            base.OnElementChanged(e);
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        public EntryRenderer() : base(Forms.Context)
        {
        }

        protected override EditText CreateNativeControl() => new EditText(Context);
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }

        public LabelRenderer() : base(Forms.Context)
        {
        }

        protected override TextView CreateNativeControl() => new TextView(Context);
    }

    public class ButtonRenderer : ViewRenderer<Button, AButton>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }

        public ButtonRenderer() : base(Forms.Context)
        {
        }

        protected override AButton CreateNativeControl() => new AButton(Context);
    }

    /// <summary>The seek bar runs from 0 to 1000 across the slider's range, as on Android.</summary>
    public class SliderRenderer : ViewRenderer<Slider, SeekBar>
    {
        public SliderRenderer(Context context) : base(context)
        {
        }

        public SliderRenderer() : base(Forms.Context)
        {
        }

        protected override SeekBar CreateNativeControl() => new SeekBar(Context) { Max = 1000 };

        protected override void OnElementChanged(ElementChangedEventArgs<Slider> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement == null && Control != null)
            {
                Control.ProgressChanged += OnProgressChanged;
            }

            UpdateProgress();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Slider.ValueProperty.PropertyName)
            {
                UpdateProgress();
            }
        }

        void UpdateProgress()
        {
            if (Element != null && Control != null && Element.Maximum > Element.Minimum)
            {
                Control.Progress = (int)Math.Round((Element.Value - Element.Minimum) / (Element.Maximum - Element.Minimum) * Control.Max);
            }
        }

        void OnProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            if (e.FromUser && Element != null)
            {
                Element.Value = Element.Minimum + (Element.Maximum - Element.Minimum) * e.Progress / Control.Max;
            }
        }
    }

    public class ScrollViewRenderer : ViewGroup, IVisualElementRenderer, IEffectControlProvider, INativeControlHolder
    {
        public ScrollViewRenderer(Context context) : base(context)
        {
        }

        public ScrollViewRenderer() : base(Forms.Context)
        {
        }

        public VisualElement Element { get; private set; }

        public AView View => this;

        AView INativeControlHolder.NativeControl => this;

        public event EventHandler<VisualElementChangedEventArgs> ElementChanged;

        public void SetElement(VisualElement element)
        {
            VisualElement oldElement = Element;
            Element = element;
            OnElementChanged(new VisualElementChangedEventArgs(oldElement, element));
            if (element != null)
            {
                element.EffectControlProvider = this;
            }
        }

        protected virtual void OnElementChanged(VisualElementChangedEventArgs e) => ElementChanged?.Invoke(this, e);

        void IEffectControlProvider.RegisterEffect(Effect effect) => Platform.RegisterEffect(effect, this, this);

        /// <summary>
        /// This stub's Dispose is empty: nothing is unhooked or released.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
