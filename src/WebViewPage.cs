using Xamarin.Forms;
using System.Collections.Generic;

namespace telnofen {
	public class WebViewPage : ContentPage {
		AbsoluteLayout layout;
		ActivityIndicator activityIndicator;
		WebView siteView;
		bool showLoadingWheel = true;
		public WebViewPage ()
		{
			this.activityIndicator = new ActivityIndicator {
				HeightRequest = 20,
				WidthRequest = 20,
			Color = Color.FromHex ("#009549")};
			this.siteView = new WebView {
				HeightRequest = 1000,
				WidthRequest = 1000,
				Source = "https://propane-portal.example/"
			};

			AbsoluteLayout.SetLayoutBounds (activityIndicator, new Rectangle (
				0.5, // Center the horizontal position of the loading wheel
				0.5, // Center the vertical position of the loading wheel
				0.25, // Set the width of the loading wheel to 25% the size of the screen
				0.25)); // Set the height of the loading wheel to 25% the size of the screen
			// SetLayoutBounds positions the indicator in an AbsoluteLayout

			AbsoluteLayout.SetLayoutFlags (activityIndicator, AbsoluteLayoutFlags.All);
			// SetLayoutFlags sets vertical and horizontal height and width as parameters
			// This ensures that the spinner is aligned inside the bounds of the rectangle specified above
			
			AbsoluteLayout.SetLayoutBounds (siteView, new Rectangle (0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags (siteView, AbsoluteLayoutFlags.All);
			// The above sets the WebView bounds to have its top-left corner at (0,0) and its bottom-right corner at (1,1).
			// This effectively stretches the WebView to take up the entire screen.
			
			siteView.Navigated += OnNavigated;
			// Navigating fires before each page load, including links followed inside the portal.
			siteView.Navigating += OnNavigating;

			// Allow the user to swipe through webpages
			var swipe_right = new SwipeGestureRecognizer {Direction = SwipeDirection.Right};
            var swipe_left = new SwipeGestureRecognizer {Direction = SwipeDirection.Left};

            swipe_right.Swiped += SwipeRight;
            swipe_left.Swiped += SwipeLeft;

            siteView.GestureRecognizers.Add(swipe_right);
            siteView.GestureRecognizers.Add(swipe_left);
			
			// The indicator is listed after the WebView so it is drawn on top of it.
			this.layout = new AbsoluteLayout {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children =
        		    {
        		        siteView,
        		        activityIndicator
        		    }
			};
			Content = layout; // This sets the top-level item to the AbsoluteLayout ('layout')
		}

		// Move webpage along the browser history with swipes
		private void SwipeRight (object sender, SwipedEventArgs e)
        {
            // At the start of the history, a swipe does nothing.
            if (siteView.CanGoBack)
            {
                siteView.GoBack ();
            }
        }

        private void SwipeLeft (object sender, SwipedEventArgs e)
        {
            if (siteView.CanGoForward)
            {
                siteView.GoForward ();
            }
        }
		
		// Move webpage along the browser history with back button presses
		protected override bool OnBackButtonPressed ()
        {
            base.OnBackButtonPressed ();
			// If you can still go back, go back along the webview browser history
            if (siteView.CanGoBack) 
				{
	                siteView.GoBack ();
	                // Returning true marks the press as handled, so the page stays and the app
	                // does not close.
	                return true;

            }
			// Otherwise don't go back
			else {
				base.OnBackButtonPressed ();
				// Also returns true when there is no history left, so the back button never leaves
				// this page.
				return true;
			}
        }
		
		// Show loading wheel as webview is navigating
		void OnNavigating (object sender, WebNavigatingEventArgs e)
		{
			// OnNavigated took the wheel out of the layout; put it back on top for this navigation.
			if (activityIndicator.Parent == null)
				layout.Children.Add (activityIndicator);
			activityIndicator.IsRunning = true;
		}
		
		// Remove loading wheel when navigation is completed
		void OnNavigated (object sender, WebNavigatedEventArgs e)
		{
			// OnNavigating adds the indicator back for the next navigation.
			layout.Children.Remove (activityIndicator);
		}
	}
}
