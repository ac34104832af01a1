// POI details and found points: the popup, the four ways of marking (and Alt), the saved item files and their
// restore, the history revert, and the branches under them (no Date header, refreshable and one-time points, reset).
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Servers;
using Xunit;

/// <summary>
/// The server gets a copy of the sample data because tests here write errors.json and replace
/// poi.json.
/// </summary>
public class FoundPointsTests : IDisposable
{
	readonly LocalServer server = new LocalServer(DataUpdateTests.CopyOfData());
	readonly string web;
	/// <summary>
	/// Found prints the filter list, whose entry holds the found/total count.
	/// </summary>
	const string Entry = "Canvas/筛选/物品/筛选项(Clone)", Poi = "POICanvasSP(Clone)/PointSP(Clone)", Found = "tree Canvas/筛选/物品";
	/// <summary>
	/// Every Run first waits for the filter entry, then clicks it so its points show on the map.
	/// </summary>
	static readonly string[] Shown = { "until " + Entry + " 90", "wait 8", "click " + Entry, "wait 1" };

	public FoundPointsTests() { web = "http://127.0.0.1:" + server.Start(0); }
	public void Dispose() => server.Stop();

	static PlayerRun Run(string path, string web, params string[] commands) => PlayerRun.Start(path, web, Shown.Concat(commands).ToArray());

	/// <summary>The iron entry's "found/total" at each tree of the filter list, in order.</summary>
	static string[] Counts(PlayerRun run) => Regex.Matches(run.Output, "Index \\[Text\\] \"(\\d+/\\d+)\"").Select(m => m.Groups[1].Value).ToArray();

	static string Read(string path, string name) => File.ReadAllText(Path.Combine(path, "Resources", name));

	static string Seed(string selected, string times)
	{
		string path = PlayerRun.NewDataPath();
		Directory.CreateDirectory(Path.Combine(path, "Resources"));
		File.WriteAllText(Path.Combine(path, "Resources/item_selected.json"), selected);
		File.WriteAllText(Path.Combine(path, "Resources/item_time_selected.json"), times);
		return path;
	}

	[Fact]
	public void APoiShowsItsDetailsAndVideoAndASecondClickClosesThem()
	{
		// The video button asks for a confirm before opening its address; the second click on the
		// same POI closes the popup.
		PlayerRun run = Run(PlayerRun.NewDataPath(), web, "click " + Poi + "#1", "wait 2", "tree " + Poi + "#1",
			"click " + Poi + "#1/弹窗(Clone)/Popup/视频", "wait 0.5", "click DoubleTips(Clone)/确认", "click " + Poi + "#1", "wait 1", "tree " + Poi + "#1");
		Assert.Matches("Title \\[Text\\] \"铁矿\"[^\\n]*\\n\\s+Id \\[Text\\] \"1002\"[^\\n]*\\n.*\\n\\s+Text \\[Text\\] \"铁矿 2\"[^\\n]*\\n\\s+Image \\[.*\\] sprite=#", run.Output);
		Assert.Matches("视频 \\[Button, Image\\]", run.Output);
		Assert.Contains("OpenURL https://assets.map.example/videos/1002.mp4", run.Log);
		// Only the first tree shows a popup; after the second click it is gone.
		Assert.Single(Regex.Matches(run.Output, "弹窗\\(Clone\\)"));
	}

	[Fact]
	public void PoisAreMarkedByPopupRightClickRightDragAndBoxAndUnmarkedWithAlt()
	{
		string path = PlayerRun.NewDataPath();
		// Marks are added by the popup's 标记, a right click, a right drag over #2, then a
		// whole-screen box with Ctrl and Alt and one with Ctrl alone; each step ends with a Found
		// tree.
		PlayerRun run = Run(path, web, "click " + Poi + "#1", "wait 2", "click " + Poi + "#1/弹窗(Clone)/Popup/标记", "wait 2", Found,
			"rclick " + Poi + "#0", "wait 2", Found, "hold Mouse1", "wait 0.2", "hover " + Poi + "#2", "wait 0.5", "release Mouse1", "wait 2", Found,
			"hold LeftControl", "hold LeftAlt", "mouse 0 0", "hold Mouse1", "wait 0.2", "mouse 1920 1080", "release Mouse1", "wait 2", "release LeftAlt", Found,
			"click " + Poi + "#0", "wait 2", "mouse 0 0", "hold Mouse1", "wait 0.2", "mouse 1920 1080", "release Mouse1", "wait 2", "release LeftControl", Found);
		// One count per Found tree, in the order of the steps.
		Assert.Equal(new[] { "1/4", "3/4", "4/4", "0/4", "4/4" }, Counts(run));
		// Ids are sorted before comparing, so their order in the file does not matter.
		Assert.Equal(new[] { "1001", "1002", "1003" }, Regex.Matches(Read(path, "item_selected.json"), "\\d+").Select(m => m.Value).Order());
		// Each saved mark carries a time in GMT form.
		Assert.Equal(3, Regex.Matches(Read(path, "item_time_selected.json"), "GMT").Count);
	}

	[Fact]
	public void MarksAreSavedWithASnapshotAndComeBackAfterARestart()
	{
		string path = PlayerRun.NewDataPath();
		Run(path, web, "rclick " + Poi + "#0", "wait 2");
		// One right click leaves exactly one snapshot time file somewhere under LocalFile.
		Assert.Single(Directory.GetFiles(Path.Combine(path, "Resources/LocalFile"), "item_saveTime.json", SearchOption.AllDirectories));
		// The same data path without clicking the entry: the marks are read back at the start.
		PlayerRun again = PlayerRun.Start(path, web, "until " + Entry + " 90", "wait 8", Found);
		Assert.Equal(new[] { "2/4" }, Counts(again));
	}

	[Fact]
	public void TheHistoryListsSnapshotsAlsoOneWithoutItsTimeFileAndRevertsToOne()
	{
		// Two snapshot folders are built by hand; the older has no item_time_selected.json.
		string path = Seed("[]", "{}"), old = Path.Combine(path, "Resources/LocalFile/20261201/1200"), older = Path.Combine(path, "Resources/LocalFile/20261130/1200");
		Directory.CreateDirectory(old);
		File.WriteAllText(Path.Combine(old, "item_saveTime.json"), "\"2026-12-01 12:00:00\"");
		File.WriteAllText(Path.Combine(old, "item_selected.json"), "[\"1001\",\"1003\"]");
		File.WriteAllText(Path.Combine(old, "item_time_selected.json"), "{}");
		Directory.CreateDirectory(older);
		File.WriteAllText(Path.Combine(older, "item_saveTime.json"), "\"2026-11-30 12:00:00\"");
		File.WriteAllText(Path.Combine(older, "item_selected.json"), "[\"1002\"]");
		// listed by file time: the older snapshot first
		File.SetLastWriteTime(Path.Combine(older, "item_saveTime.json"), new DateTime(2026, 11, 30, 12, 0, 0));
		File.SetLastWriteTime(Path.Combine(old, "item_saveTime.json"), new DateTime(2026, 12, 1, 12, 0, 0));
		// History item #1, the newer snapshot by the listing order set above, is chosen and the
		// revert confirmed.
		PlayerRun run = PlayerRun.Start(path, web, "until " + Entry + " 90", "wait 8", Found, "click Canvas/账号/存档回溯", "wait 2", "tree 存档回溯UI(Clone)",
			"click 存档回溯UI(Clone)/Content/历史存档(Clone)#1", "wait 0.5", "click DoubleTips(Clone)/确认", "wait 2", Found);
		Assert.Contains("时间 [Text] \"2026-12-01 12:00:00\"\n      数量 [Text] \"2\"", run.Output);
		Assert.Contains("时间 [Text] \"2026-11-30 12:00:00\"\n      数量 [Text] \"1\"", run.Output);
		// 0/4 from the empty seed, 3/4 after the revert.
		Assert.Equal(new[] { "0/4", "3/4" }, Counts(run));
		// item_selected.json now holds exactly the snapshot's content.
		Assert.Equal("[\"1001\",\"1003\"]", Read(path, "item_selected.json"));
	}

	[Fact]
	public void WithoutTheServersDateTheLocalTimeStampsTheMarkAndTheCountdownRuns()
	{
		// The server answers 500 to this key, so the player gets no server time for the mark.
		File.WriteAllText(Path.Combine(server.DataDir, "errors.json"), "{\"gitee.com/404.html\": 500}");
		string path = PlayerRun.NewDataPath();
		PlayerRun run = Run(path, web, "rclick " + Poi + "#0", "wait 2", "click " + Poi + "#0", "wait 2", "tree " + Poi + "#0/弹窗(Clone)/Popup/CoolDown");
		// The regex takes the stored time of 1001.
		string time = Regex.Match(Read(path, "item_time_selected.json"), "\"1001\":\"([^\"]*)\"").Groups[1].Value;
		Assert.DoesNotContain("GMT", time);
		// The stored time is local and no more than five minutes old.
		Assert.True(DateTime.Now - DateTime.Parse(time) < TimeSpan.FromMinutes(5));
		// The countdown reads just under three days.
		Assert.Matches("CoolDown \\[Scrollbar, CanvasGroup\\] alpha=1.*\\n\\s+Text \\[Text\\] \"2天23小时5\\d分钟后刷新\"", run.Output);
	}

	[Fact]
	public void AnExpiredRefreshablePointComesBackWithAutoRefreshWhileOneTimeAndRunningOnesStay()
	{
		// "r" gives the RFC 1123 form ending in GMT, the same form as the fixed time below, one
		// hour before now.
		string recent = DateTime.UtcNow.AddHours(-1).ToString("r");
		// 1001 is far past, 1002 marked an hour ago, 1007 has no time.
		string path = Seed("[\"1001\",\"1002\",\"1007\"]", "{\"1001\":\"Fri, 11 Dec 2026 10:00:00 GMT\",\"1002\":\"" + recent + "\"}");
		PlayerRun run = Run(path, web, "click " + Poi + "#0", "wait 2", "tree " + Poi + "#0/弹窗(Clone)/Popup/CoolDown", Found,
			"click Canvas/设置/自动刷新", "wait 0.5", "click DoubleTips(Clone)/确认", "wait 3", Found);
		Assert.Contains("Text [Text] \"已刷新\"", run.Output);
		// 3/4 before auto refresh, 1/4 after the expired point was cleared.
		Assert.Equal(new[] { "3/4", "1/4" }, Counts(run));
		Assert.Equal("[\"1002\",\"1007\"]", Read(path, "item_selected.json"));
	}

	[Fact]
	public void AResetKeepsOneTimePointsUnlessAskedAndIsSaved()
	{
		// Sets refreshTime to 0 on the POI with item 101 at -2231, so that point becomes one-time.
		server.SetFile("poi.json", File.ReadAllText(Path.Combine(server.DataDir, "public_new/poi.json")).Replace("-2231\", \"itemList\": [{\"itemId\": 101, \"count\": 1}], \"refreshTime\": 259200000", "-2231\", \"itemList\": [{\"itemId\": 101, \"count\": 1}], \"refreshTime\": 0"));
		string path = Seed("[\"1001\",\"1002\",\"1003\"]", "{}");
		// Each reset asks twice: cancelling the second question keeps one-time points (1/4),
		// confirming it clears them too (0/4).
		PlayerRun run = Run(path, web, Found, "click " + Entry + "/重置", "wait 0.5", "click DoubleTips(Clone)/确认", "wait 1", "click DoubleTips(Clone)/取消", "wait 1", Found,
			"click " + Entry + "/重置", "wait 0.5", "click DoubleTips(Clone)/确认", "wait 1", "click DoubleTips(Clone)/确认", "wait 1", Found);
		Assert.Equal(new[] { "4/4", "1/4", "0/4" }, Counts(run));
		// The last reset is saved as an empty list.
		Assert.Equal("[]", Read(path, "item_selected.json"));
	}
}
