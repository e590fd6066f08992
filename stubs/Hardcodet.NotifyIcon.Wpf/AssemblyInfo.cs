// Stand-in for Hardcodet.NotifyIcon.Wpf (not served by NuGet here): the assembly's XAML namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]
