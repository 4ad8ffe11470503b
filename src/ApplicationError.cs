/*
 * Error window kept above other windows; OK sets a true dialog result, and SendInfo reports the
 * checkbox state.
 */
using System.Windows;
using System.Windows.Controls;

namespace BraveRel
{
	public partial class ApplicationError : Window
	{
		public bool SendInfo
		{
			get { return (chkSendInfo.IsChecked.Value); }
		}

		public ApplicationError()
		{
			InitializeComponent();
			Topmost = true;
		}

		private void OnClickOK(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
