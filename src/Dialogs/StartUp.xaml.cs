/*
 * Startup window that opens a web page from its link, and on OK clears the ShowStartup setting if
 * the checkbox is ticked, then closes.
 */
using System.Windows;


namespace BraveRel.Dialogs
{
	/// <summary>
	/// Interaction logic for StartUp.xaml
	/// </summary>
	public partial class StartUp : Window
	{
	    public StartUp()
		{
		    InitializeComponent();
		}

	    private void lnkAEWeb_Click(object sender, RoutedEventArgs e)
	    {
	        // Any launch failure is swallowed, so the dialog stays open.
	        try
	        {
	            System.Diagnostics.Process.Start("http://www.product-site.example");
	        }
	        catch
	        {
	            // ignored
	        }
	    }

	    private void OnClickOK(object sender, RoutedEventArgs e)
	    {
	        // IsChecked is a nullable bool, so a null state counts as unchecked.
	        if (chkDontShowAgain.IsChecked ?? false)
	        {
                Properties.Settings.Default.ShowStartup = false;
	        }

	        Close();
	    }
	}
}
