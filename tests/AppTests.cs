using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using telnofen;
using telnofen.Host;
using Xamarin.Forms;
using Xunit;

// Xamarin.Forms keeps its platform and Application.Current in statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AppTests
{
	const string Portal = "https://propane-portal.example/";
	const string Orders = Portal + "orders";
	readonly Host host = Host.Start();

	/// <summary>
	/// Single throws unless the current page holds exactly one WebView, so tests use this only
	/// after tapping Log In.
	/// </summary>
	string Url => ((UrlWebViewSource)host.App.MainPage.Descendants().OfType<WebView>().Single().Source).Url;

	[Fact]
	public void StartPageShowsLogoButtonAndCopyright()
	{
		var screen = host.Screen();
		Assert.IsType<MainPage>(host.App.MainPage);
		Assert.Contains("Image: transLogo.png\n", screen);
		Assert.Contains("Button: Log In\n", screen);
		Assert.Contains($"Label: Copyright © {DateTime.Now.Year} MiroRel / All Rights Reserved\n", screen);
	}

	[Fact]
	public void BackgroundSwingsDownAndBack()
	{
		var box = host.App.MainPage.Descendants().OfType<BoxView>().Single();
		var clock = Stopwatch.StartNew();
		// The loop polls every 50 ms and gives up after 20 s, so a box that never swings ends at
		// the assert below instead of hanging; the second wait reuses the same clock, allowing up
		// to 40 s in all.
		while (box.AnchorY < 0.9 && clock.Elapsed.TotalSeconds < 20)
			Thread.Sleep(50);
		Assert.True(box.AnchorY >= 0.9);
		while (box.AnchorY > 0.1 && clock.Elapsed.TotalSeconds < 40)
			Thread.Sleep(50);
		Assert.True(box.AnchorY <= 0.1);
	}

	[Fact]
	public void LogInOpensThePortalWithTheLoadingWheelUntilItHasLoaded()
	{
		host.Run("tap Log In");
		var page = Assert.IsType<WebViewPage>(host.App.MainPage);
		Assert.Equal(Portal, Url);
		// The wheel is a private field, read by reflection; a null Parent means it is running but
		// has not been put into the page's tree.
		var wheel = (ActivityIndicator)typeof(WebViewPage).GetField("activityIndicator", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
		Assert.True(wheel.IsRunning);
		Assert.Null(wheel.Parent);
	}

	[Fact]
	public void SwipesMoveThroughTheHistoryAndDoNothingAtItsEnds()
	{
		host.Run("tap Log In");
		// The portal is the first history entry, so this swipe must leave it unchanged.
		host.Run("swipe right");
		Assert.Equal(Portal, Url);
		host.Run("open " + Orders);
		// Orders is now the last entry, so a left swipe has nowhere to go.
		host.Run("swipe left");
		Assert.Equal(Orders, Url);
		host.Run("swipe right");
		Assert.Equal(Portal, Url);
		host.Run("swipe left");
		Assert.Equal(Orders, Url);
	}

	[Fact]
	public void BackButtonGoesBackAndNeverLeavesThePortal()
	{
		host.Run("tap Log In");
		host.Run("open " + Orders);
		host.Run("back");
		Assert.Equal(Portal, Url);
		// With no earlier page, the app must still handle the button; otherwise Host marks the app
		// closed.
		host.Run("back");
		Assert.Equal(Portal, Url);
		Assert.IsType<WebViewPage>(host.App.MainPage);
		Assert.False(host.Closed);
	}
}
