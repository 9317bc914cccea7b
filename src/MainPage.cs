using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using System.ComponentModel;

namespace telnofen
{
	public partial class MainPage : ContentPage, INotifyPropertyChanged
	{
		public MainPage()
		{
			InitializeComponent();
			// Fire-and-forget: the loop runs until Log In replaces the page, so the page can then be freed.
			// Animate is called off the UI thread here.
			Task.Run(() => AnimateBackground());
			BindingContext = this;
		}

		bool animating = true;

		public string CopyrightText => $"Copyright © {DateTime.Now.Year} MiroRel\nAll Rights Reserved";

		void WebViewClick(object sender, EventArgs e)
		{
			animating = false;
			Application.Current.MainPage = new WebViewPage();
		}

		private async void AnimateBackground()
		{
			while (animating)
			{
				// AnchorY swings 0 to 1 over 5000 ms at 16 ms per frame; with Scale 4 this shifts
				// the enlarged gradient vertically.
				gradientBackground.Animate("forward", input => gradientBackground.AnchorY = input, 0, 1, 16, 5000, Easing.SinIn);
				// Waits for the forward run to finish before starting the reverse, giving a
				// 10-second back-and-forth cycle.
				await Task.Delay(5000);
				gradientBackground.Animate("backward", input => gradientBackground.AnchorY = input, 1, 0, 16, 5000, Easing.SinOut);
				await Task.Delay(5000);
			}
		}
	}
}
