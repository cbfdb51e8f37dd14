// Replaces the XAML namespace mapping of the Microsoft Surface SDK assembly Microsoft.Surface.Presentation.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/surface/2008", "Microsoft.Surface.Presentation.Controls")]
