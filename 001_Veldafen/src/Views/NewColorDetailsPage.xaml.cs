/*
 * Paints a hue/saturation colour grid on a SkiaSharp canvas and overlays a crosshair target where
 * the user touches or where an event asks for one. The first paint computes every cell, draws it,
 * stores it in a block list and offers each cell's rectangle and colour to the view model. Later
 * paints redraw from that list instead. Touches update the shared target point, are forwarded to
 * the view model, and trigger a repaint. The event subscription that places the target starts when
 * the page appears and ends when it disappears.
 */
using System;
using System.Collections.Generic;
using Prism.Mvvm;
using Prism.Events;
using Prism.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Veldafen.Services;
using Veldafen.ViewModels;
using Veldafen.Models;
using Veldafen.Views.Effects;
using Xamarin.Forms;

namespace Veldafen.Views
{
    public partial class NewColorDetailsPage : ContentPage
    {
        /// <summary>
        /// Holds one block per cell: 360 hues times 101 saturations gives the 36360 capacity set in
        /// the constructor. It is filled only on the first paint, and a non-empty list is what
        /// selects the cached drawing path.
        /// </summary>
        readonly List<VeldafenSpectrumBuildingBlock> _spectrumBuildingBlocks;
        readonly IEventAggregator _eventAggregator;

        readonly IDeviceService _deviceService;

        /// <summary>
        /// Pixel width of one hue column and pixel height of one saturation row. They are computed
        /// only while the grid is first built.
        /// </summary>
        float _widthIncrement;
        float _heightIncrement;

        /// <summary>
        /// Canvas of the surface being painted. DrawColorSelectionTargetCircle draws on it, so it
        /// must be assigned before that method runs.
        /// </summary>
        SKCanvas _canvas;

        /// <summary>
        /// Target location in canvas coordinates. Null means no crosshair is drawn.
        /// </summary>
        SKPoint? _skTouchPoint;

        public NewColorDetailsPage(
            IEventAggregator eventAggregator,
            IDeviceService deviceService)
        {
            _eventAggregator = eventAggregator;
            _deviceService = deviceService;

            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            _spectrumBuildingBlocks = new List<VeldafenSpectrumBuildingBlock>(36360);
        }

        void ColorSpectrumCanvas_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            DrawSpectrumCanvas(e.Info, e.Surface);
        }

        /// <summary>
        /// Redraws the stored blocks with their saved rectangles and colours, then the target if
        /// one is set.
        /// </summary>
        void DrawSpectrumFromDictionary(SKSurface skSurface)
        {
            _canvas = skSurface.Canvas;
            _canvas.Clear();

            using (var paint = new SKPaint())
            {
                foreach (var colorBlock in _spectrumBuildingBlocks)
                {
                    paint.Color = colorBlock.SkiaColor;
                    _canvas.DrawRect(colorBlock.ColorRect, paint);
                }
            }

            if (_skTouchPoint.HasValue)
            {
                DrawColorSelectionTargetCircle(_skTouchPoint.Value);
            }
        }

        void DrawSpectrumCanvas(SKImageInfo skImageInfo, SKSurface skSurface)
        {
            // Once the list holds blocks, every later paint takes the cached path and skips grid
            // construction.
            if (_spectrumBuildingBlocks.Count != 0)
            {
                DrawSpectrumFromDictionary(skSurface);
                return;
            }
            
            _canvas = skSurface.Canvas;
            _canvas.Clear();

            // For example, a 720 by 404 pixel surface gives 2 pixels per hue column and 4 pixels
            // per saturation row.
            _widthIncrement = (float)(skImageInfo.Width / 360d);
            _heightIncrement = (float)(skImageInfo.Height / 101d);
            
            var viewModel = BindingContext as ColorDetailsPageViewModel;

            float x = 0;
            float y = 0;

            float incrementX = _widthIncrement;
            float incrementY = _heightIncrement;

            using (var paint = new SKPaint())
            {
                for (var hue = 0; hue <= 359; hue++)
                {
                    // Saturation counts down, so the top row is fully saturated (100) and the
                    // bottom row is white (0) at full value.
                    for (var saturation = 100; saturation >= 0; saturation--)
                    {
                        var colorFromHueSaturation = SKColor.FromHsv(hue, saturation, 100);
                        // SKRect takes left, top, right and bottom, so incrementX and incrementY
                        // hold the far edges, one step ahead of x and y. Hue 0, saturation 100 in
                        // the example above spans (0,0) to (2,4).
                        var colorRect = new SKRect(x, y, incrementX, incrementY);

                        paint.Color = colorFromHueSaturation;

                        var veldafenColor = new VeldafenColor
                        {
                            HueInt = hue,
                            SaturationInt = saturation
                        };

                        var colorBlock = new VeldafenSpectrumBuildingBlock
                        {
                            Color = veldafenColor,
                            ColorRect = colorRect,
                            SkiaColor = colorFromHueSaturation
                        };
                        
                        _spectrumBuildingBlocks.Add(colorBlock);

                        // The null-conditional call means the grid is still built and drawn when
                        // the binding context is not a ColorDetailsPageViewModel.
                        viewModel?.TryToAddToVeldafenColorDictionary(colorRect, veldafenColor);
                        _canvas.DrawRect(colorRect, paint);

                        y += _heightIncrement;
                        incrementY += _heightIncrement;
                    }

                    // At the end of each hue column, y and the bottom edge return to the first row
                    // while x moves one column right.
                    y = 0;
                    incrementY = _heightIncrement;
                    x += _widthIncrement;
                    incrementX += _widthIncrement;
                }
            }

            if (_skTouchPoint.HasValue)
            {
                DrawColorSelectionTargetCircle(_skTouchPoint.Value);
            }
        }

        /// <summary>
        /// Draws a black stroked circle of radius 50 and four crosshair arms, each running from 20
        /// to 80 units from the centre along one axis.
        /// </summary>
        void DrawColorSelectionTargetCircle(SKPoint skPoint)
        {
            
            skPoint = AdjustCoordinatesForMargins(skPoint);
            
            using (var paint = new SKPaint())
            {
                paint.Style = SKPaintStyle.Stroke;
                paint.Color = SKColors.Black;
                paint.StrokeWidth = 10;

                _canvas.DrawCircle(skPoint.X, skPoint.Y, 50, paint);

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
        /// Handles PlaceTargetByLocationEvent by setting the target and requesting a repaint
        /// through the device service's main-thread dispatch.
        /// </summary>
        void OnSetInitialColor(SKPoint colorLocation)
        {
            Action action = () =>
            {
                _skTouchPoint = colorLocation;
                ColorSpectrumCanvas.InvalidateSurface();
            };

            _deviceService.BeginInvokeOnMainThread(action);
        }

        async void OnCanvasTouchAction(object sender, TouchActionEventArgs args)
        {
            // Only Pressed, Moved and Released replace the target point. Entered, Exited and
            // Cancelled keep the previous point.
            switch (args.Type)
            {
                case TouchActionType.Pressed:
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

            // The view model is notified for every touch type, and PointTouched may be null if no
            // point has been set yet.
            var viewModelInstance = GetViewModelInstance();

            if (viewModelInstance != null)
            {
                var elementArgs = new ElementTouchedEventArgs
                {
                    PointTouched = _skTouchPoint,
                    TouchType = args.Type
                };

                await viewModelInstance.OnCanvasTappedAsync(elementArgs);

            }
            // A repaint is requested after every touch, whether or not a view model is bound.
            ColorSpectrumCanvas.InvalidateSurface();
        }

        ColorDetailsPageViewModel GetViewModelInstance()
        {
            return BindingContext as ColorDetailsPageViewModel;
        }

        /// <summary>
        /// Subscribing here and unsubscribing in OnPageDisappearing keeps OnSetInitialColor active
        /// only while the page is shown.
        /// </summary>
        void OnPageAppearing(object sender, EventArgs e)
        {
            _eventAggregator.GetEvent<PlaceTargetByLocationEvent>()
                .Subscribe(OnSetInitialColor);
        }

        void OnPageDisappearing(object sender, EventArgs e)
        {
            _eventAggregator.GetEvent<PlaceTargetByLocationEvent>()
                .Unsubscribe(OnSetInitialColor);
        }

        SKPoint AdjustCoordinatesForMargins(SKPoint originalSkPoint)
        {
            // HorizontalThickness and VerticalThickness each sum both opposite sides of the
            // margin, so the point is shifted by the left plus right margin and by the top plus
            // bottom margin.
            var horizontalMargin = (float)ColorSpectrumCanvas.Margin.HorizontalThickness;
            var verticalMargin = (float)ColorSpectrumCanvas.Margin.VerticalThickness; 

            return new SKPoint(originalSkPoint.X - horizontalMargin, originalSkPoint.Y - verticalMargin);
        }
    }
}
