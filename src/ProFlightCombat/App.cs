using System;
using System.Windows;
using ProFlightCombat.Rhino.Pages;

namespace ProFlightCombat
{
	/// <summary>
	/// The start: the settings page in a plain window. The page finds the devices itself.
	/// </summary>
	public class App : Application
	{
		[STAThread]
		public static void Main()
		{
			App app = new App();
			SettingsPage_RGB page = new SettingsPage_RGB();
			page.ApplyLocalizationStrings();
			app.Run(new Window() { Content = page });
		}
	}
}
