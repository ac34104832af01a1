// Auto-tracking: tracker versions (download with progress, cancel, switch, check for an update, delete) and
// tracking through the tracker library stand-in, whose position file is UNITY_TRACKER_FILE, with or without
// a game window (the window manager stand-in, titles as in WinSetting). The library writes its cache, log and
// capture in the working directory, which the player shares with the tests.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Servers;
using Xunit;

public class AutoTrackTests : IDisposable
{
	readonly LocalServer server = new LocalServer(Path.Combine(AppContext.BaseDirectory, "data"));
	/// <summary>
	/// GetTempFileName creates both files empty. Until GameWindow writes a line, the window list
	/// holds no game. The position file stays empty until a test writes one.
	/// </summary>
	readonly string web, windows = Path.GetTempFileName(), tracker = Path.GetTempFileName();
	/// <summary>
	/// Loaded waits up to 90 for the first filter entry, the sign that the player has loaded. Panel
	/// prefixes every control of the auto-tracking panel.
	/// </summary>
	const string Loaded = "until Canvas/筛选/物品/筛选项(Clone) 90", Panel = "Canvas/自动追踪/";

	/// <summary>
	/// Read again at each use, so the titles below follow whatever WinSetting.cs holds rather than
	/// a copy kept in the tests.
	/// </summary>
	static string Source => File.ReadAllText(Path.Combine(PlayerRun.Root, "src/WinSetting.cs"));

	public AutoTrackTests()
	{
		web = "http://127.0.0.1:" + server.Start(0);
		// The window title is the string literal assigned to strProduct in WinSetting.cs.
		Environment.SetEnvironmentVariable("UNITY_WINDOW_TITLE", Regex.Match(Source, "strProduct = \"([^\"]+)\"").Groups[1].Value);
		Environment.SetEnvironmentVariable("UNITY_WINDOWS_FILE", windows);
		Environment.SetEnvironmentVariable("UNITY_TRACKER_FILE", tracker);
	}

	public void Dispose()
	{
		server.Stop();
		foreach (string name in new[] { "UNITY_WINDOW_TITLE", "UNITY_WINDOWS_FILE", "UNITY_TRACKER_FILE" })
			Environment.SetEnvironmentVariable(name, null);
		File.Delete(windows);
		File.Delete(tracker);
	}

	/// <summary>
	/// Lists one window whose class and title match the FindWindow call in WinSetting.cs, so the
	/// player finds the game. The numbers after the title are written as they stand, and the line
	/// ends in a newline.
	/// </summary>
	void GameWindow() => File.WriteAllText(windows, "UnityWndClass|" + Regex.Match(Source, "FindWindow\\(\"UnityWndClass\", \"([^\"]+)\"\\)").Groups[1].Value + "|100|50|1380|770\n");

	/// <summary>
	/// Downloaded libraries live under the data path as DLL/&lt;version&gt;/CVAUTOTRACK.dll, one
	/// folder per version.
	/// </summary>
	static string Dll(string path, string version) => Path.Combine(path, "DLL", version, "CVAUTOTRACK.dll");

	/// <summary>
	/// With no game window the switch fails with a tip. Picking index 1 (7.2.0) starts a download
	/// caught mid-way after 0.6 s. Picking 7.1.0 and cancelling leaves it unmarked and puts the
	/// choice back on 7.2.0. A later pick of 7.1.0 downloads it, so both versions end marked.
	/// </summary>
	[Fact]
	public void APickedVersionDownloadsWithProgressAndIsMarkedACancelledOneIsNotAndSwitchingLoadsADownloadedOne()
	{
		// Start(0) returns the port the server listens on. That port forms the base URL handed to
		// every player run.
		string path = PlayerRun.NewDataPath();
		PlayerRun run = PlayerRun.Start(path, web, Loaded, "wait 3", "click " + Panel + "开关", "tree Tips(Clone)",
			"set " + Panel + "版本 1", "wait 0.6", "tree DownloadTips(Clone)", "wait 4", "tree " + Panel + "版本",
			"set " + Panel + "版本 0", "wait 0.6", "click DownloadTips(Clone)/取消下载", "click DoubleTips(Clone)/确认", "wait 3", "tree " + Panel + "版本",
			"click " + Panel + "检查更新", "wait 0.5", "tree Tips(Clone)",
			"set " + Panel + "版本 1", "wait 0.6", "set " + Panel + "版本 0", "wait 4", "set " + Panel + "版本 1", "wait 0.5", "tree " + Panel + "版本");
		Assert.DoesNotContain("Exception", run.Log);
		Assert.Contains("\"未检测到游戏，自动追踪开启失败\"", run.Output);
		// Takes the first percentage shown in the download tip. The range 1 to 99 proves the tree
		// was printed while the download was running, neither before nor after it.
		int progress = int.Parse(Regex.Match(run.Output, "进度 \\[Text\\] \"(\\d+)%\"").Groups[1].Value);
		Assert.InRange(progress, 1, 99);
		Assert.Contains("版本 [Dropdown, AutoMapVersion] value=1 options=7.1.0|7.2.0 （✓）\n", run.Output);
		Assert.Contains("\"当前已是最新版本，无需更新\"", run.Output);
		// The last tree is the final output before quit: both versions carry the check mark and
		// 7.2.0 is the chosen one, as the prefs below also record.
		Assert.EndsWith("value=1 options=7.1.0 （✓）|7.2.0 （✓）\n  Label [Text] \"7.2.0\"\n\nquit\n", run.Output);
		Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data/tracker/CVAUTOTRACK.dll")), File.ReadAllBytes(Dll(path, "7.1.0")));
		Assert.Contains("\"cvAutoTrackVersion\":\"7.2.0\"", File.ReadAllText(Path.Combine(path, "prefs")));
	}

	/// <summary>
	/// The cache deletion made before End fails, and the same deletion after End succeeds. Deleting
	/// the resources then empties the DLL folder, so no option carries a check mark.
	/// </summary>
	[Fact]
	public void TheCacheAndTheVersionsAreDeletedOnlyOnceEndHasUnloadedTheLibrary()
	{
		string path = PlayerRun.NewDataPath(), cache = Path.Combine(Environment.CurrentDirectory, "cvAutoTrack_Cache.xml");
		File.WriteAllText(cache, "<cache/>");
		string delete = "click DoubleTips(Clone)/确认";
		PlayerRun run = PlayerRun.Start(path, web, Loaded, "wait 3", "click " + Panel + "检查更新", "wait 4",
			"click " + Panel + "删除缓存", delete, "tree Tips(Clone)", "wait 4.5", "key End",
			"click " + Panel + "删除缓存", delete, "tree Tips(Clone)", "wait 4.5", "click " + Panel + "删除资源", delete, "wait 3", "tree " + Panel + "版本");
		Assert.DoesNotContain("Exception", run.Log);
		// Collects the text of each Tips tree in order, one per cache deletion.
		string[] tips = Regex.Matches(run.Output, "  Text \\[TextEx, NonBreakingSpaceTextComponent\\] \"(.*)\"").Select(m => m.Groups[1].Value).ToArray();
		Assert.Equal(new[] { "清理失败，请尝试重启客户端后再次清理！", "清理完毕！" }, tips);
		Assert.False(File.Exists(cache));
		Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(path, "DLL")));
		Assert.Contains("options=7.1.0|7.2.0\n", run.Output);
	}

	/// <summary>
	/// The first switch click finds no library and shows the download. After it finishes, 跟随 is
	/// clicked and the second switch click starts tracking at x 6000, y 3000 on map 0. The camera
	/// stays put until 位置 is clicked.
	/// </summary>
	[Fact]
	public void WithTheGameTrackingDownloadsAMissingLibraryThenShowsThePlayerOnTheMainMapAndThePointerJumpsThere()
	{
		GameWindow();
		File.WriteAllText(tracker, "{\"x\": 6000, \"y\": 3000, \"map\": 0, \"direction\": 90, \"rotation\": 45, \"uid\": 100000001}");
		string path = PlayerRun.NewDataPath();
		PlayerRun run = PlayerRun.Start(path, web, Loaded, "wait 3", "click " + Panel + "开关", "wait 0.5", "tree DownloadTips(Clone)", "wait 4",
			"click Canvas/设置/跟随", "click " + Panel + "开关", "wait 1.5", "tree " + Panel + "UID", "tree Map/自动追踪", "tree Main Camera", "tree 玩家指示",
			"click 玩家指示/位置", "wait 1", "tree Main Camera", "tree 玩家指示");
		Assert.DoesNotContain("Exception", run.Log);
		Assert.Contains("DownloadTips(Clone) [", run.Output);
		Assert.True(File.Exists(Dll(path, "7.2.0")));
		Assert.Contains("UID [Text] \"100000001\"", run.Output);
		// The marker and its two children share one position. 朝向 takes the rotation field (45) and
		// 视角 takes the direction field (90).
		Assert.Contains("  位置 [SpriteRenderer] sprite=self a=1 pos=(3472, -4192, -400) scale=(1.50, 1.50, 1.00)\n    朝向 pos=(3472, -4192, -400) rot=45\n    视角 pos=(3472, -4192, -400) rot=90\n", run.Output);
		string[] camera = Regex.Matches(run.Output, "Main Camera \\[Camera, cameraController\\] (.*)").Select(m => m.Groups[1].Value).ToArray();
		Assert.Equal(new[] { "size=2048 pos=(-5, -16, -400)", "size=2048 pos=(3472, -4192, -400)" }, camera);
		string[] pointer = Regex.Matches(run.Output, "userRotation, CanvasGroup\\] alpha=(.*)\n.*\n    指向 \\[Image\\] sprite=pointer rot=(.*)").Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToArray();
		// Off screen: the pointer at the bottom edge, (839, -440) px = (3181, -1669) in the map at size 2048, aims at the player.
		Assert.Equal("1 -83", pointer[0]);
		// Once the camera is on the player, the pointer fades to alpha 0, whatever its angle.
		Assert.StartsWith("0 ", pointer[1]);
	}

	/// <summary>
	/// Map 1 keeps the marker inactive on the main map. It becomes active at the converted position
	/// once region YXG is shown, and inactive again after End, which also sets the switch slider
	/// back to 0.
	/// </summary>
	[Fact]
	public void APlayerOnAnotherMapShowsOnlyOnThatMapTheCameraFollowsCaptureAndModeGoToTheLibraryAndEndTurnsTrackingOff()
	{
		GameWindow();
		File.WriteAllText(tracker, "{\"x\": 100, \"y\": 200, \"map\": 1, \"direction\": 0, \"rotation\": 0, \"uid\": 100000001}");
		// Log and capture are written in the shared working directory, so leftovers from earlier
		// runs are deleted first.
		string log = Path.Combine(Environment.CurrentDirectory, "autoTrack.log"), capture = Path.Combine(Environment.CurrentDirectory, "Capture.png");
		File.Delete(log);
		File.Delete(capture);
		PlayerRun run = PlayerRun.Start(PlayerRun.NewDataPath(), web, Loaded, "wait 3", "click " + Panel + "检查更新", "wait 4",
			"click " + Panel + "开关", "wait 1.5", "tree Map/自动追踪", "click Canvas/地区/列表/YXG", "wait 3", "tree Map/自动追踪", "tree Main Camera",
			"set " + Panel + "截图模式 1", "click " + Panel + "截图", "tree Tips(Clone)", "click " + Panel + "日志文件夹", "click " + Panel + "截图文件夹",
			"key End", "wait 0.5", "tree " + Panel + "开关", "tree Map/自动追踪");
		Assert.DoesNotContain("Exception", run.Log);
		string[] marker = Regex.Matches(run.Output, "  位置 (.*)\n").Select(m => m.Groups[1].Value).ToArray();
		Assert.Equal(new[] { "(inactive) [SpriteRenderer] sprite=self a=1 pos=(0, 0, 0)", "[SpriteRenderer] sprite=self a=1 pos=(-3568.6, 3057.2, -400)", "(inactive) [SpriteRenderer] sprite=self a=1 pos=(-3568.6, 3057.2, -400)" }, marker);
		Assert.Contains("Main Camera [Camera, cameraController] size=2048 pos=(-3568.6, 3057.2, -400)", run.Output);
		Assert.Contains("\"自动追踪截图保存成功\"", run.Output);
		Assert.Contains("Slider [Slider] value=0", run.Output);
		Assert.Equal(new[] { "capture mode: BitBlt", "init", "capture mode: DX11", "capture saved: Capture.png", "uninit" }, File.ReadAllLines(log));
		Assert.True(File.Exists(capture));
		Assert.Contains("OpenDirectory " + log, run.Log);
		Assert.Contains("OpenDirectory " + capture, run.Log);
	}
}
