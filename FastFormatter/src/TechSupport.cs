/*
 * Static helpers that open a support e-mail, vendor web pages in a browser, or a compiled help
 * file beside the running assembly, reporting failures instead of throwing.
 */
namespace FastFormatter
{
	using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;

	public class TechSupport
	{
		public static void DisplaySupportEmail()
		{
			try
			{
				string emailUrl = "mailto:support@formatter-vendor.example?subject=Problem/Question about Fast Formatter";
				// Launches the default mail handler; any failure is swallowed.
				System.Diagnostics.Process.Start(emailUrl);

			}
			catch (Exception)
			{
            }
        }
		public static void DisplayBuyNow()
		{
			DisplayWebPage("http://www.formatter-vendor.example/FF.aspx");
		}
		public static void DisplayWebHome()
		{
			DisplayWebPage("www.formatter-vendor.example");
		}

		public static void DisplayOnlineHelp(Control parent)
        {
            DisplayOnlineHelp(parent, null);
        }
		public static void DisplayOnlineHelp(Control parent, string topic)
		{
			try
			{
                string executingAssemblyLocation = Assembly.GetExecutingAssembly().Location;
				string sFilePath = System.IO.Path.GetFullPath(executingAssemblyLocation);
				// Strips the file name from the assembly path, leaving the folder with its
				// trailing separator, e.g. "C:\x\ff.dll" becomes "C:\x\", so the help file is
				// looked up next to the assembly.
				sFilePath = sFilePath.Substring(0, sFilePath.Length - System.IO.Path.GetFileName(sFilePath).Length);
				sFilePath = sFilePath + "FastFormatter.chm";
                if (topic == null)
                {
                    Help.ShowHelp(parent, sFilePath);
                }
                else
                {
                    Help.ShowHelp(parent, sFilePath, HelpNavigator.Topic ,topic);
                }
			}
			catch (Exception ex)
			{
                Connect.DisplayProblem(ex.ToString());
			}
		}

        private static void DisplayWebPage(string fileOrURL)
		{
			try
			{
                // Starts the named browser with the address; if launching fails, a message box
                // shows the address instead.
                Process.Start("IExplore.exe", fileOrURL);
			}
            catch
            {
                MessageBox.Show("We're sorry, but there was displaying the file or URL (" + (fileOrURL == null ? "Unknown" : fileOrURL) + "). Is Internet Explorer installed on your computer?", "Fast Formatter");
            }
		}
	}
}
