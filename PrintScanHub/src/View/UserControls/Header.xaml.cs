/*
 * Header control whose constructor mirrors it in RTL mode and shows img_Banner, or shows
 * img_Banner_rtl otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using System.Linq.Expressions;

namespace PrintScanHub.View.UserControls
{
	/// <summary>
	/// Header.xaml の相互作用ロジック
	/// </summary>
	public partial class Header : UserControl
	{

		public Header()
		{
			InitializeComponent();

			if (Constants.IsSupportRTL)
            {
				this.FlowDirection = FlowDirection.RightToLeft;
				this.img_Banner.Visibility = Visibility.Visible;
			}
			else
            {
				this.img_Banner_rtl.Visibility = Visibility.Visible;
			}
		}

	}
}
