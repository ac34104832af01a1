// The settings switches (saved in PlayerPrefs.json, restored at the next start), the frame-rate controls and
// the window modes through the window manager stand-in: the program's window and a game window, whose titles
// are the ones WinSetting looks for.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Servers;
using Xunit;

public class SettingsTests : IDisposable
{
	readonly LocalServer server = new LocalServer(Path.Combine(AppContext.BaseDirectory, "data"));
	/// <summary>
	/// windows is a temp file passed to the child as UNITY_WINDOWS_FILE; tests write one window per
	/// line as class|title, four numbers and an optional style, and Dispose deletes it.
	/// </summary>
	readonly string web, windows = Path.GetTempFileName();
	/// <summary>Matches the game window titles WinSetting looks for, in its order.</summary>
	const string GameTitle = "FindWindow\\(\"UnityWndClass\", \"([^\"]+)\"\\)";
	/// <summary>
	/// The first title matched in src/WinSetting.cs, so the listed window carries exactly the title
	/// the program searches for.
	/// </summary>
	readonly string game = Regex.Match(Source, GameTitle).Groups[1].Value;
	const string Loaded = "until Canvas/筛选/物品/筛选项(Clone) 90", Panel = "Canvas/设置/";

	/// <summary>
	/// Read from disk on every use.
	/// </summary>
	static string Source => File.ReadAllText(Path.Combine(PlayerRun.Root, "src/WinSetting.cs"));

	public SettingsTests()
	{
		web = "http://127.0.0.1:" + server.Start(0);
		// The product name from WinSetting.cs becomes the child's window title; these process-wide
		// variables reach each child through ProcessStartInfo and are cleared in Dispose, which
		// relies on tests not running in parallel.
		Environment.SetEnvironmentVariable("UNITY_WINDOW_TITLE", Regex.Match(Source, "strProduct = \"([^\"]+)\"").Groups[1].Value);
		Environment.SetEnvironmentVariable("UNITY_WINDOWS_FILE", windows);
	}

	public void Dispose()
	{
		server.Stop();
		Environment.SetEnvironmentVariable("UNITY_WINDOW_TITLE", null);
		Environment.SetEnvironmentVariable("UNITY_WINDOWS_FILE", null);
		File.Delete(windows);
	}

	/// <summary>The slider value of a switch's look, from a tree of the settings panel.</summary>
	static string Look(string output, string name) => Regex.Match(output, "\n  " + name + " \\[[^\n]*\n(    [^\n]*\n)*?    Slider \\[Slider\\] value=(\\S+)").Groups[2].Value;

	[Fact]
	public void EverySwitchIsSavedAndRestoredAtTheNextStartAndTheFrameControlsSetTheFrameRate()
	{
		string path = PlayerRun.NewDataPath();
		// Clicked once each in this order; keys below lists the saved names in the same order.
		string[] switches = { "显示标记", "传送点", "地下", "声音", "跟随", "置顶", "鼠标提示", "地下洞口", "地下分层", "后台运行", "窗口模式", "自动刷新" };
		PlayerRun first = PlayerRun.Start(path, web, new[] { Loaded, "wait 3" }.Concat(switches.Select(s => "click " + Panel + s))
			.Concat(new[] { "tree Tips(Clone)", "wait 0.5", "click DoubleTips(Clone)/确认", "set " + Panel + "帧率上限 60", "window", "set " + Panel + "垂直同步 true", "window" }).ToArray());
		Assert.Contains("\"未检测到游戏，覆盖模式开启失败\"", first.Output);
		Assert.Contains("runInBackground=False targetFrameRate=60 vSyncCount=0", first.Output);
		Assert.Contains("runInBackground=False targetFrameRate=60 vSyncCount=1", first.Output);

		PlayerRun second = PlayerRun.Start(path, web, Loaded, "wait 6", "tree " + Panel, "tree AudioManager", "window", "click " + Panel + "置顶", "window");
		Assert.DoesNotContain("Exception", first.Log + second.Log);
		// Each switch's look at the restart, in the order of switches.
		Assert.Equal("1 0 1 0 0 1 0 0 1 0 0 1", string.Join(" ", switches.Select(s => Look(second.Output, s))));
		// 声音 was switched off, so the audio is muted.
		Assert.Contains("mute=True", second.Output);
		// 置顶 on gives exstyle 0x8, the topmost bit; clicking it gives 0x0.
		Assert.Matches("exstyle=0x8 [^\n]*runInBackground=True[^\n]*\nok\nwindow [^\n]*exstyle=0x0 ", second.Output);
		JsonElement saved = JsonDocument.Parse(File.ReadAllText(Path.Combine(path, "PlayerPrefs.json"))).RootElement.GetProperty("DicBool");
		string[] keys = { "poiVisible", "telVisible", "UndergroundSwitch", "soundVisible", "AutoMapEx1", "WinTopSwitch", "mouthTipVisible", "AutoUnderDK", "AutoUnderLayer", "runInBackground", "WinMode", "AutoRefresh" };
		// Read after the restart's last click, so WinTopSwitch is already False while its look
		// above was still 1.
		Assert.Equal("True False True False False False False False True True False True", string.Join(" ", keys.Select(k => saved.GetProperty(k).GetBoolean())));
	}

	[Fact]
	public void OverlayModeLaysTheWindowOverTheGameHidesItWhenTheGameHasTheFocusAndMGoesBackToTheGame()
	{
		// A windowed game whose line gives 100, 50, 1380, 770.
		File.WriteAllText(windows, "UnityWndClass|" + game + "|100|50|1380|770\n");
		PlayerRun run = PlayerRun.Start(PlayerRun.NewDataPath(), web, Loaded, "wait 1", "click " + Panel + "窗口模式", "window",
			"key M", "wait 0.3", "window", "focus", "wait 0.3", "window", "click " + Panel + "窗口模式", "wait 0.3", "window");
		Assert.DoesNotContain("Exception", run.Log);
		string[] window = run.Output.Split('\n').Where(l => l.StartsWith("window ")).ToArray();
		// Overlay on: the window moves to 103 76 1377 767 and keeps the foreground (1).
		Assert.StartsWith("window 103 76 1377 767 style=0x100B0000 exstyle=0x0 foreground=1", window[0]);
		// After M the game (2) has the foreground, the window loses the 0x10000000 visible bit and
		// the frame rate drops to 10.
		Assert.StartsWith("window 103 76 1377 767 style=0x000B0000 exstyle=0x0 foreground=2", window[1]);
		Assert.EndsWith("targetFrameRate=10 vSyncCount=0", window[1]);
		// focus makes the window visible and foreground again.
		Assert.StartsWith("window 103 76 1377 767 style=0x100B0000 exstyle=0x0 foreground=1", window[2]);
		// Overlay off restores 0 0 1440 810 with the bordered style 0x10CF0000.
		Assert.StartsWith("window 0 0 1440 810 style=0x10CF0000 exstyle=0x0 foreground=1", window[3]);
	}

	[Fact]
	public void OverlayModeOverAFullscreenGameShowsTheTipAndLeavesTheWindowAloneAndTurnedOffThereGetsItsBorderBack()
	{
		// A game window covering 0 0 1920 1080 with style 0xB4000000.
		File.WriteAllText(windows, "UnityWndClass|" + game + "|0|0|1920|1080|0xB4000000\n");
		PlayerRun run = PlayerRun.Start(PlayerRun.NewDataPath(), web, Loaded, "wait 1", "click " + Panel + "窗口模式", "window", "tree Tips(Clone)", "tree " + Panel);
		Assert.DoesNotContain("Exception", run.Log);
		Assert.Contains("\"检测到游戏处于全屏模式，请退出全屏模式后再尝试开启覆盖模式\"", run.Output);
		Assert.Contains("window 0 0 1920 1080 style=0x10CF0000 exstyle=0x0 foreground=1", run.Output);
		// The switch stays off.
		Assert.Equal("0", Look(run.Output, "窗口模式"));

		// overlay mode on over the windowed game, which then goes fullscreen (under its other title) before the mode is turned off
		string path = PlayerRun.NewDataPath(), other = Regex.Matches(Source, GameTitle)[1].Groups[1].Value;
		File.WriteAllText(windows, "UnityWndClass|" + game + "|100|50|1380|770\n");
		// The action rewrites the list to a fullscreen game under WinSetting's second title; it is
		// tied to PlayerPrefs.json and a predicate looking for "WinMode":true.
		Task fullscreen = DataUpdateTests.When(Path.Combine(path, "PlayerPrefs.json"), t => t.Contains("\"WinMode\":true"),
			() => File.WriteAllText(windows, "UnityWndClass|" + other + "|0|0|1920|1080|0xB4000000\n"));
		PlayerRun off = PlayerRun.Start(path, web, Loaded, "wait 1", "click " + Panel + "窗口模式", "window", "wait 2", "click " + Panel + "窗口模式", "wait 0.3", "window");
		// Fails if that swap did not happen during the run.
		Assert.True(fullscreen.IsCompletedSuccessfully);
		Assert.DoesNotContain("Exception", off.Log);
		string[] window = off.Output.Split('\n').Where(l => l.StartsWith("window ")).ToArray();
		Assert.StartsWith("window 103 76 1377 767 style=0x100B0000", window[0]);
		// Turning overlay off over the now fullscreen game still restores the bordered 0 0 1440
		// 810 window.
		Assert.StartsWith("window 0 0 1440 810 style=0x10CF0000", window[1]);
	}
}
