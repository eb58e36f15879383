// Stands in for Catel: the XAML namespace of its controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.catelproject.com", "Catel.Windows.Controls")]
