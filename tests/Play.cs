// Runs the scripts as the Player joins them, with the gift server stand-in on 127.0.0.1 as their server.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play {
	static readonly StringWriter log = new StringWriter();
	static readonly WebApplication server;
	readonly int mark;

	static Play() {
		server = GiftServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=None" });
		server.StartAsync().Wait();
		HttpClient.DefaultProxy = new WebProxy(server.Urls.First());
		Environment.CurrentDirectory = Directory.CreateTempSubdirectory().FullName;
		Player.Setup(Environment.CurrentDirectory);
		Console.SetOut(log);
		Console.SetError(log);
	}

	protected Play() {
		mark = log.ToString().Length;
		PlayerPrefs.SetString("responsePW", "");
		InputWords.startTyping = false;
	}

	protected string Log => log.ToString().Substring(mark);

	protected static string Do(params string[] commands) => string.Concat(commands.Select(Player.Do));

	// Runs frames until done holds after one, or the time is up.
	protected static void Until(Func<bool> done, double seconds = 10) {
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (!done() && DateTime.UtcNow < end) {
			Thread.Sleep(Player.FrameMilliseconds);
			Do("");
		}
		Assert.True(done());
	}

	protected static GameObject Find(string name) => GameObject.Find(name);

	// Unlocks the gift with this password and waits for the scanner and, unless told not to, the gift's downloads.
	protected static CloudRecoTrackableEventHandler Scanner(string password, bool downloaded = true) {
		Player.Open("PasswordScene");
		Do("type " + password);
		Until(() => Host.activeScene == "Vuforia-3-CloudRecognition");
		Do(downloaded ? "wait 0.3" : "");
		return UnityEngine.Object.FindObjectOfType<CloudRecoTrackableEventHandler>();
	}
}
