// A stand-in for the phone platform: Xamarin.Forms' platform services with one main thread, its
// animation ticker, and a web engine that fetches nothing but keeps the browsing history.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace telnofen.Host
{
	public class Platform : IPlatformServices, ISystemResourcesProvider
	{
		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		static readonly Thread main = new Thread(() => { foreach (var action in queue.GetConsumingEnumerable()) action(); }) { IsBackground = true };

		public static void Start()
		{
			if (!main.IsAlive)
				main.Start();
			Device.PlatformServices = new Platform();
			DependencyService.Register<ISystemResourcesProvider, Platform>();
		}

		public bool IsInvokeRequired => Thread.CurrentThread != main;
		public void BeginInvokeOnMainThread(Action action) => queue.Add(action);
		public Ticker CreateTicker() => new Clock();
		public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
		public IResourceDictionary GetSystemResources() => new ResourceDictionary();

		/// <summary>
		/// This throws here, where a real platform returns its name, such as Android or iOS.
		/// </summary>
		public string RuntimePlatform => throw new NotSupportedException();
		/// <summary>
		/// The theme is fixed at Light, where a phone follows the system's light or dark setting.
		/// </summary>
		public OSAppTheme RequestedTheme => OSAppTheme.Light;
		public string GetHash(string input) => throw new NotSupportedException();
		public string GetMD5Hash(string input) => throw new NotSupportedException();
		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14; // one size of text on a console
		public Color GetNamedColor(string name) => throw new NotSupportedException();
		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
		public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
		public void OpenUriAction(Uri uri) => throw new NotSupportedException();
		public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
		public void QuitApplication() => throw new NotSupportedException();
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();

		class Clock : Ticker
		{
			Timer timer;
			protected override void EnableTimer() => timer = new Timer(_ => queue.Add(() => SendSignals()), null, 16, 16);
			protected override void DisableTimer() => timer?.Dispose();
		}
	}

	public class WebEngine : IWebViewDelegate
	{
		readonly WebView view;
		readonly List<string> history = new List<string>();
		int index = -1;

		public WebEngine(WebView view)
		{
			this.view = view;
			IWebViewController controller = view;
			controller.GoBackRequested += (s, e) => Go(history[index - 1], WebNavigationEvent.Back);
			controller.GoForwardRequested += (s, e) => Go(history[index + 1], WebNavigationEvent.Forward);
			view.Source.Load(this);
		}

		public void LoadUrl(string url) => Go(url, WebNavigationEvent.NewPage);
		public void LoadHtml(string html, string baseUrl) => throw new NotSupportedException();

		void Go(string url, WebNavigationEvent kind)
		{
			IWebViewController controller = view;
			var source = new UrlWebViewSource { Url = url };
			var navigating = new WebNavigatingEventArgs(kind, source, url);
			controller.SendNavigating(navigating);
			if (navigating.Cancel)
				return;
			if (kind == WebNavigationEvent.NewPage)
			{
				history.RemoveRange(index + 1, history.Count - index - 1);
				history.Add(url);
			}
			index += kind == WebNavigationEvent.Back ? -1 : 1;
			controller.CanGoBack = index > 0;
			controller.CanGoForward = index < history.Count - 1;
			view.SetValueFromRenderer(WebView.SourceProperty, source);
			// This always reports Success because nothing is fetched, where a real web view
			// reports a failed or timed-out load.
			controller.SendNavigated(new WebNavigatedEventArgs(kind, source, url, WebNavigationResult.Success));
		}
	}
}
