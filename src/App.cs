/*
 * Shows MainPage as the app's first screen once the app is constructed.
 */
using Xamarin.Forms;

namespace telnofen
{
	public class App : Application
	{
		public App()
		{
			MainPage = new MainPage();
		}
	}
}
