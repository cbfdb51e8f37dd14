// Replaces the XAML namespace mapping of the Telerik UI for WPF assembly Telerik.Windows.Controls.Input.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
