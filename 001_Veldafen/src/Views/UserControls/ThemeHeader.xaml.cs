using System.Collections;
using System.Collections.Generic;
using Veldafen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views.UserControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ThemeHeader : ContentView
	{
		public ThemeHeader()
		{
			InitializeComponent();
			// Binding context goes on the inner root, not on the view itself, so the XAML bindings
			// resolve against these properties while bindings set by the host page still use the
			// page's context. Must follow InitializeComponent, which creates root.
			root.BindingContext = this;
		}

		/// <summary>
		/// Use to make the Theme Name entry non-input focusable
		/// </summary>
		public static readonly BindableProperty ThemeNameInputTransparentProperty =
			BindableProperty.Create(
				nameof(ThemeNameInputTransparent),
				typeof(bool),
				typeof(ThemeHeader),
				false,
				BindingMode.TwoWay
				);

		public bool ThemeNameInputTransparent
		{
			get => (bool)GetValue(ThemeNameInputTransparentProperty);
			set => SetValue(ThemeNameInputTransparentProperty, value);
		}

		/// <summary>
		/// Used to determine if the Theme Name entry contains a valid value
		/// </summary>
		public static readonly BindableProperty ThemeNameIsValidProperty =
			BindableProperty.Create(
				nameof(ThemeNameIsValid),
				typeof(bool),
				typeof(ThemeHeader),
				false,
				BindingMode.TwoWay
				);

		/// <summary>
		/// Bound two-way to the required-field behavior in the XAML; stays false until that
		/// behavior sets it.
		/// </summary>
		public bool ThemeNameIsValid
		{
			get => (bool)GetValue(ThemeNameIsValidProperty);
			set => SetValue(ThemeNameIsValidProperty, value);
		}

		/// <summary>
		/// Use to make the Theme Letter input non-input focusable
		/// </summary>
		public static readonly BindableProperty ThemeLetterInputTransparentProperty =
			BindableProperty.Create(
				nameof(ThemeLetterInputTransparent),
				typeof(bool),
				typeof(ThemeHeader),
				false,
				BindingMode.TwoWay
				);

		public bool ThemeLetterInputTransparent
		{
			get => (bool)GetValue(ThemeLetterInputTransparentProperty);
			set => SetValue(ThemeLetterInputTransparentProperty, value);
		}

		/// <summary>
		/// Used to contain the collection of available theme letters
		/// </summary>
		public static readonly BindableProperty AvailableThemeLettersProperty =
			BindableProperty.Create(
				nameof(AvailableThemeLetters),
				typeof(IEnumerable),
				typeof(ThemeHeader),
				null,
				BindingMode.TwoWay
				);

		/// <summary>
		/// Null by default, which leaves the picker with no items.
		/// </summary>
		public IEnumerable AvailableThemeLetters
		{
			get => (IEnumerable)GetValue(AvailableThemeLettersProperty);
			set => SetValue(AvailableThemeLettersProperty, value);
		}

		/// <summary>
		/// Used to contain the selected theme letter
		/// </summary>
		public static readonly BindableProperty SelectedThemeLetterProperty =
			BindableProperty.Create(
				nameof(SelectedThemeLetter),
				typeof(string),
				typeof(ThemeHeader),
				string.Empty,
				BindingMode.TwoWay
				);

		/// <summary>
		/// Stored as string, so items in AvailableThemeLetters are expected to be strings.
		/// </summary>
		public string SelectedThemeLetter
		{
			get => (string)GetValue(SelectedThemeLetterProperty);
			set => SetValue(SelectedThemeLetterProperty, value);
		}

		/// <summary>
		/// Used to contain the theme name entry value
		/// </summary>
		public static readonly BindableProperty ThemeNameProperty =
			BindableProperty.Create(
				nameof(ThemeName),
				typeof(string),
				typeof(ThemeHeader),
				string.Empty,
				BindingMode.TwoWay
				);

		/// <summary>
		/// The XAML caps this entry's length at 19 through its validator behavior.
		/// </summary>
		public string ThemeName
		{
			get => (string)GetValue(ThemeNameProperty);
			set => SetValue(ThemeNameProperty, value);
		}
	}
}
