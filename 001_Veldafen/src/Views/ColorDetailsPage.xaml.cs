using System.Collections.Generic;
using Veldafen.Models;
using Veldafen.Services;
using Prism.Events;
using Prism.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Veldafen.Views.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using Veldafen.ViewModels;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorDetailsPage : ContentPage
    {
        readonly List<VeldafenSpectrumBuildingBlock> _spectrumBuildingBlocks;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDeviceService _deviceService;
        private float _widthIncrement;
        private float _heightIncrement;
        private SKCanvas _canvas;
        private SKPoint? _skTouchPoint;

        public ColorDetailsPage(IEventAggregator eventAggregator, IDeviceService deviceService) 
        {
            _eventAggregator = eventAggregator;
            _deviceService = deviceService;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Sized for the whole spectrum, one block per cell: 360 hues times 101 saturations (0
            // to 100) makes 36,360 blocks.
            _spectrumBuildingBlocks = new List<VeldafenSpectrumBuildingBlock>(360*101);
        }

        private void ColorSpectrumCanvas_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            DrawSpectrumCanvas(e.Info, e.Surface);
        }

        private void DrawSpectrumFromDictionary(SKSurface skSurface)  // draw the spectrum custom for each color page
        {
            _canvas = skSurface.Canvas;

            // the canvas is a reference to the original that may have an old color on it.  Clear the Canvas for a fresh start
            _canvas.Clear();

            // Using Blocks to keep track of the entire spectrum.  This way we won't need to draw the canvas again.
            // drawing the canvas is the expensive part.

            using (var paint = new SKPaint())
            {
                foreach (var spectrumBlock in _spectrumBuildingBlocks)      // Don't need to draw the background again.  It is now carved into the Model data structure
                {
                    paint.Color = spectrumBlock.SkiaColor;     // set the paint color to the color from the model
                    _canvas.DrawRect(spectrumBlock.ColorRect, paint); // draw the rectangle from the model on the canvas.
                }
            }

            if (_skTouchPoint != null)                              // not all instances of this page will have a selected color within the spectrum.
                DrawColorSelectionTargetCircle((SKPoint)_skTouchPoint);
        }

        private void DrawSpectrumCanvas(SKImageInfo skImageInfo, SKSurface skSurface)
        {
            // Draws the Color Spectrum.
            // Each rectangle will be evenly spaced.    The width of each rectangle will depend on the number of horizontal values, using skImageInfo.Width, and 360, the maximum horizontal value.
            // The height will also be evenly spaced, plotting 101 saturation values, 100 down to 0.
            if (_spectrumBuildingBlocks.Count != 0)
            {
                DrawSpectrumFromDictionary(skSurface);
                return;
            }

            _canvas = skSurface.Canvas;

            // the canvas is a reference to the original that may have an old color on it.  Clear the Canvas for a fresh start
            _canvas.Clear();
            // Pixels per hue column. A 1080-pixel-wide canvas gives 1080 / 360 = 3 pixels per
            // column.
            _widthIncrement = (float)((skImageInfo.Width) / (360d));

            // Pixels per saturation row, divided by 101 because both 0 and 100 are drawn. A
            // 303-pixel-high canvas gives 303 / 101 = 3 pixels per row.
            _heightIncrement = (float)((skImageInfo.Height) / (101d));

            // When the binding context is not this view model, the spectrum is still drawn and
            // stored in the blocks, but the view model's colour dictionary stays empty.
            var viewModel = BindingContext as ColorDetailsPageViewModel;

            // start at top left
            var left = 0f;
            var top = 0f;

            var right = _widthIncrement;
            var bottom = _heightIncrement;

            using (var paint = new SKPaint())
            {
                // Each column is one hue.  Saturation runs from 100 at the top down to 0 (white) at the bottom, always at full brightness.
                for (var hue = 0; hue <= 359; hue++)
                {
                    // Rows run from saturation 100 at the top down to 0 at the bottom, so a
                    // block's vertical position is (100 - saturation) * _heightIncrement.
                    for (var saturation = 100; saturation >= 0; saturation--)
                    {
                        var skColor = SKColor.FromHsv(hue, saturation, 100);    // This color will be different at each point on the spectrum canvas.
                        var colorRect = new SKRect(left, top, right, bottom);
                        paint.Color = skColor;

                        var colorModel = new VeldafenColor
                        {
                            // These hold the hue and saturation of this block of the Spectrum Canvas
                            HueInt = hue,
                            SaturationInt = saturation,
                            // Value always = 100
                        };

                        // We'll add the colors to an internal data structure to make a click on the colors get the right color and rectangle
                        var spectrumBuildingBlock = new VeldafenSpectrumBuildingBlock()
                        {
                            Color = colorModel,
                            ColorRect = colorRect,
                            SkiaColor = skColor
                        };

                        _spectrumBuildingBlocks.Add(spectrumBuildingBlock);
                        // The view model gets the same rectangle that is drawn, so its lookups use
                        // the rectangles from this first paint.
                        viewModel?.TryToAddToVeldafenColorDictionary(colorRect, colorModel);

                        _canvas.DrawRect(colorRect, paint);     // draw the rectangle on the canvas
                        top = top + _heightIncrement;           // slide the rectangle down
                        bottom = bottom + _heightIncrement;     // slide the rectangle down
                    }
                    // The column is finished here, so the rectangle goes back to the top row.
                    // bottom is set back to one row height so the rectangle keeps its height.
                    top = 0f;                                   // reset top
                    bottom = _heightIncrement;                  // start at the bottom of the next rectangle 
                    left += _widthIncrement;                    // move the rectangle right
                    right = right + _widthIncrement;            // move the rectangle right
                }
            }

            if (_skTouchPoint != null)                          // not all instances of this page will have a selected color within the spectrum.
                DrawColorSelectionTargetCircle((SKPoint)_skTouchPoint);
          
        }

        private void DrawColorSelectionTargetCircle(SKPoint skPoint)
        {
            // Draw a target around the location.
            skPoint = AdjustCoordinatesForMargins(skPoint);

            using (var paint = new SKPaint())
            {
                //draw a circle
                paint.Style = SKPaintStyle.Stroke;
                paint.Color = SKColors.Black;
                // The circle radius is 50. Each crosshair arm runs from 20 to 80 pixels out from
                // the centre, so it starts inside the ring and ends outside it.
                paint.StrokeWidth = 10;   // ten pixel wide stroke
                _canvas.DrawCircle(skPoint.X, skPoint.Y, 50, paint);
                //draw lines
                using (var path = new SKPath())
                {
                    path.MoveTo(skPoint.X + 20, skPoint.Y);
                    path.LineTo(skPoint.X + 80, skPoint.Y);
                    path.MoveTo(skPoint.X - 20, skPoint.Y);
                    path.LineTo(skPoint.X - 80, skPoint.Y);
                    path.MoveTo(skPoint.X, skPoint.Y + 20);
                    path.LineTo(skPoint.X, skPoint.Y + 80);
                    path.MoveTo(skPoint.X, skPoint.Y - 20);
                    path.LineTo(skPoint.X, skPoint.Y - 80);
                    path.Close();
                    _canvas.DrawPath(path, paint);
                }
            }
        }

        /// <summary>
        /// Handler for PlaceTargetByLocationEvent. It may run off the UI thread, so the stored
        /// point and the redraw are posted to the main thread.
        /// </summary>
        private void OnSetInitialColor(SKPoint colorLocation)
        {
            // Draw the Target Circle and show that the color is the chosen one of the page
            void Action()
            {
                _skTouchPoint = colorLocation;
                ColorSpectrumCanvas.InvalidateSurface();
            }

            _deviceService.BeginInvokeOnMainThread(Action);
        }

        private async void OnCanvasTouchAction(object sender, TouchActionEventArgs args)
        {
            //  Return a pointer that can be enlarged and circled.
            switch (args.Type)
            {
                case TouchActionType.Pressed:
                    // Pressed, Moved and Released all update the selection point. The other touch
                    // types keep the last point, which may still be null.
                    _skTouchPoint = args.Location.ToSKPoint();
                    break;
                case TouchActionType.Moved:
                    _skTouchPoint = args.Location.ToSKPoint();
                    break;
                case TouchActionType.Released:
                    _skTouchPoint = args.Location.ToSKPoint();
                    break;
                case TouchActionType.Entered:
                    break;
                case TouchActionType.Exited:
                    break;
                case TouchActionType.Cancelled:
                    break;
            }
            var vm = GetViewModelInstance();    // get the view model from the binding context
            if (vm != null)
            {
                // PointTouched is null if no point has been recorded yet, for example on an
                // Entered event before any press.
                var elementTouchedEventArgs = new ElementTouchedEventArgs { TouchType = args.Type, PointTouched = _skTouchPoint };
                await vm.OnCanvasTappedAsync(elementTouchedEventArgs);  // execute code in the model
            }
            // The redraw comes after the view model has handled the touch, so the target circle is
            // drawn at _skTouchPoint once that call has finished.
            ColorSpectrumCanvas.InvalidateSurface();
        }

        private SKPoint AdjustCoordinatesForMargins(SKPoint originalSkPoint)
        {
            var horizontalMargin = (float)ColorSpectrumCanvas.Margin.HorizontalThickness;
            var verticalMargin = (float)ColorSpectrumCanvas.Margin.VerticalThickness;
            return new SKPoint(originalSkPoint.X - horizontalMargin, originalSkPoint.Y - verticalMargin);
        }

        private ColorDetailsPageViewModel GetViewModelInstance()
        {
            return BindingContext as ColorDetailsPageViewModel;
        }

        private void OnPageAppearing(object sender, EventArgs e)
        {
            // The subscription lasts only while the page is shown and is removed in
            // OnPageDisappearing. The same handler must be passed to both calls so that
            // Unsubscribe can match it.
            _eventAggregator.GetEvent<PlaceTargetByLocationEvent>().Subscribe(OnSetInitialColor);
        }

        private void OnPageDisappearing(object sender, EventArgs e)
        {
            _eventAggregator.GetEvent<PlaceTargetByLocationEvent>().Unsubscribe(OnSetInitialColor);
        }
    }
}
