/*
 * A bindable color model that stores an id, hue and saturation as integers and serializes them
 * under short JSON keys. Setting hue or saturation recomputes cached float HSV values from a Skia
 * color and raises change notices for the display color and its contrasting text color. An id
 * above 250 marks a color-wheel entry, which displays as a fixed gray instead of its hue and
 * saturation.
 */
using Prism.Mvvm;
using Veldafen.Services.Constants;
using Veldafen.Services;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using Newtonsoft.Json;
namespace Veldafen.Models {
	public class VeldafenColor : BindableBase {

        private bool _isSelected;
        public bool IsSelected {
            get { return _isSelected; }
            set { SetProperty (ref _isSelected, value); }
        }
        /// <summary>
        /// Equality covers id, hue, saturation and selection state; a null argument throws, since
        /// its properties are read directly.
        /// </summary>
        public static bool AreEqual(VeldafenColor colorOne, VeldafenColor colorTwo){
            return colorOne.ColorId == colorTwo.ColorId &&
                colorOne.HueInt == colorTwo.HueInt &&
                colorOne.SaturationInt == colorTwo.SaturationInt &&
                colorOne.IsSelected == colorTwo.IsSelected;
        }

        private string _colorId;
        [JsonProperty("C")]
        public string ColorId
        {
            get => _colorId;
            set { 
                SetProperty(ref _colorId, value);
                // IsColorWheel is derived from the id, so its listeners are notified here as well.
                RaisePropertyChanged(nameof(IsColorWheel));
            }
        }
        public string SingleCharacterForColors
        {
            get => AppStrings.singleCharacterForColors;
        }
        public int ColorIdInt
        {
            get {
                // A null or non-numeric id leaves colorNumber at 0, so such a color is never
                // treated as a color-wheel entry.
                int.TryParse(ColorId, out int colorNumber);
                return colorNumber;
            }
        }

        private int _saturationInt;
		[JsonProperty("Sat")]
		public int SaturationInt {
			get => _saturationInt;
			set 
            { 
                SetProperty(ref _saturationInt, value);
                // The floats come from the Skia color converted back from 8-bit RGB, so they can
                // differ slightly from the integers.
                PopulateHsvFloatValues();
                RaisePropertyChanged(nameof(ColorFromHueSatAt100));
                RaisePropertyChanged(nameof(ContrastingTextColor));
            }
		}

		private int _hueInt;
		[JsonProperty("Hue")]
		public int HueInt {
			get => _hueInt;
			set 
            { 
                SetProperty(ref _hueInt, value);
                PopulateHsvFloatValues();
                RaisePropertyChanged(nameof(ColorFromHueSatAt100));
                RaisePropertyChanged(nameof(ContrastingTextColor));
            }
		}

		public bool IsColorWheel{
			get => ColorIdInt > 250;
		}

        private float _saturationFloat;
		public float SaturationFloat {
			get => _saturationFloat;
		}
        
        private float _hueFloat;
		public float HueFloat {
			get => _hueFloat;
		}

		public SKColor SkiaColorRepresentation {
			get {
				// Brightness is fixed at 100, so every displayed color is at full value.
				return SKColor.FromHsv(
					HueInt,
					SaturationInt,
					100);
			}
		}        

        private Xamarin.Forms.Color _colorFromHueSatAt100;


		public Xamarin.Forms.Color ColorFromHueSatAt100 {
			get 
            {
				// Color-wheel entries show this neutral gray.
				var c = Xamarin.Forms.Color.FromHex("#8a8c8c");
				if (!IsColorWheel) {
					c = SkiaColorRepresentation.ToFormsColor();
				}
				return c;
			}
		    set {SetProperty(ref _colorFromHueSatAt100, value);}
		}
        public Xamarin.Forms.Color ContrastingTextColor{
            get {
                return Utilities.GetContrastingTextColor(ColorFromHueSatAt100);
            }
        }

		public override string ToString ()
		{
			return string.Format ("[VeldafenColor: ColorId={0}, Saturation={1}, Hue={2}]", ColorId, SaturationInt, HueInt);
		}

        private void PopulateHsvFloatValues(){
            // Only hue and saturation are kept; the value component is discarded.
            SkiaColorRepresentation.ToHsv(out _hueFloat,out _saturationFloat,out _);
        }

        /// <summary>
        /// Assigning hue and saturation through their setters makes the clone recompute its own
        /// float values.
        /// </summary>
        public VeldafenColor CloneFromColor()
        {
            return (new VeldafenColor()
            {
                ColorId = ColorId,
                IsSelected = IsSelected,
                HueInt = HueInt,
                SaturationInt = SaturationInt
            });
        }
    }
}
