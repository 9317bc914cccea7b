// A stand-in for the phone platform: it starts the app, prints the page shown as its screen, and takes
// the user's gestures as typed lines: tap TEXT, swipe left|right, back, open URL, show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace telnofen.Host
{
	public class Host
	{
		public App App { get; private set; }
		public bool Closed { get; private set; }
		readonly Dictionary<WebView, WebEngine> engines = new Dictionary<WebView, WebEngine>();

		public static Host Start()
		{
			Platform.Start();
			var host = new Host();
			Device.InvokeOnMainThreadAsync(() =>
			{
				host.App = new App();
				host.App.PropertyChanged += (s, e) => { if (e.PropertyName == "MainPage") host.Attach(); };
				host.Attach();
			}).Wait();
			return host;
		}

		void Attach()
		{
			foreach (var view in App.MainPage.Descendants().OfType<WebView>())
				if (!engines.ContainsKey(view))
					engines[view] = new WebEngine(view);
		}

		public string Run(string line) => Device.InvokeOnMainThreadAsync(() =>
		{
			var words = line.Trim().Split(new[] { ' ' }, 2);
			var argument = words.Length > 1 ? words[1] : "";
			var page = App.MainPage;
			var views = page.Descendants().OfType<View>().ToList();
			switch (words[0])
			{
				case "tap":
					var button = views.OfType<Button>().FirstOrDefault(b => b.Text == argument);
					if (button == null)
						return $"no button \"{argument}\" on the screen\n";
					// Only Clicked is raised here, where a real tap on the phone raises Pressed
					// and Released on the button first.
					button.SendClicked();
					break;
				// The swipe goes to every recognizer of that direction on every view at once,
				// where a real screen delivers it only to the view under the finger.
				case "swipe" when argument == "left" || argument == "right":
					var direction = argument == "left" ? SwipeDirection.Left : SwipeDirection.Right;
					foreach (var view in views)
						foreach (var swipe in view.GestureRecognizers.OfType<SwipeGestureRecognizer>().Where(g => g.Direction == direction))
							swipe.SendSwiped(view, direction);
					break;
				case "back":
					if (!page.SendBackButtonPressed())
					{
						Closed = true;
						return "the back button was not handled: the app closes\n";
					}
					break;
				case "open" when argument != "":
					foreach (var view in views.OfType<WebView>())
						engines[view].LoadUrl(argument);
					break;
				case "show":
					break;
				default:
					return $"unknown line: {line}\n";
			}
			return null;
		}).Result ?? Screen();

		public string Screen() => Device.InvokeOnMainThreadAsync(() =>
		{
			var page = App.MainPage;
			var screen = new StringBuilder(page.GetType().Name + "\n");
			foreach (var element in page.Descendants())
			{
				for (var parent = element.Parent; parent != page; parent = parent.Parent)
					screen.Append("  ");
				screen.Append("  " + element.GetType().Name);
				switch (element)
				{
					case Label label:
						screen.Append(": " + label.Text.Replace("\n", " / "));
						break;
					case Button button:
						screen.Append(": " + button.Text);
						break;
					case Image image:
						var file = ((FileImageSource)image.Source).File;
						screen.Append(": " + file + (File.Exists(Path.Combine(AppContext.BaseDirectory, file)) ? "" : " (missing)"));
						break;
					case BoxView box:
						screen.Append($": AnchorY {box.AnchorY:0.00}");
						break;
					case ActivityIndicator indicator:
						screen.Append(": IsRunning " + indicator.IsRunning);
						break;
					case WebView web:
						screen.Append($": {(web.Source as UrlWebViewSource)?.Url} (can go back: {web.CanGoBack}, forward: {web.CanGoForward})");
						break;
				}
				screen.Append('\n');
			}
			return screen.ToString();
		}).Result;

		static void Main()
		{
			var host = Start();
			Console.Write(host.Screen());
			for (string line; !host.Closed && (line = Console.ReadLine()) != null;)
				Console.Write(host.Run(line));
		}
	}
}
