// Stand-in for MahApps.Metro 1.x's MetroProgressBar (not served by NuGet here): the app uses it only
// as an indeterminate progress bar, which WPF's ProgressBar draws.
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A ProgressBar under the MahApps name.
    /// </summary>
    public class MetroProgressBar : ProgressBar
    {
    }
}
