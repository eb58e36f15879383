// Stand-in for MaterialDesignThemes (not served here): the XAML namespace that views import, and
// the theme dictionary (Themes/Generic.xaml) that holds the controls' templates.
using System.Windows;
using System.Windows.Markup;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]
