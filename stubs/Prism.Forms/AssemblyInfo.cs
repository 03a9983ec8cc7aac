// Stand-in for Prism.Forms' XAML namespace: the Prism types that XAML reaches through
// http://prismlibrary.com.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Behaviors")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Services.Dialogs.Xaml")]
