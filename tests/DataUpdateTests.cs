// Data updates while running (Home key, DataUpdate panel, reload) and the 7z data archive, through the
// program as its start command runs it; the server works on a copy of its data folder.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Servers;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test, so every test starts its own LocalServer over its own
/// fresh copy of the sample data and stops it in Dispose; one test's changes to server files never
/// reach another.
/// </summary>
public class DataUpdateTests : IDisposable
{
	/// <summary>
	/// The field initializer runs before the constructor body, so the server already exists when
	/// the constructor calls Start.
	/// </summary>
	readonly LocalServer server = new LocalServer(CopyOfData());
	readonly string web;
	/// <summary>
	/// Scene paths used by the run commands: Entries addresses the filter list's entries, Panel the
	/// panel that Home brings up.
	/// </summary>
	const string Entries = "Canvas/筛选/物品/筛选项(Clone)";
	const string Panel = "Canvas/数据更新";

	/// <summary>
	/// The value returned by Start(0) is used as the port of the loopback address that every run is
	/// given.
	/// </summary>
	public DataUpdateTests() { web = "http://127.0.0.1:" + server.Start(0); }
	public void Dispose() => server.Stop();

	/// <summary>A temporary copy of the server's sample data, so a test may add errors.json to it.</summary>
	public static string CopyOfData()
	{
		// CreateTempSubdirectory makes a new, uniquely named folder each call, so two test
		// instances never copy into the same place.
		string from = Path.Combine(AppContext.BaseDirectory, "data"), to = Directory.CreateTempSubdirectory("map-server").FullName;
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			// Keeping the path relative to the source keeps the subfolder layout; CreateDirectory
			// is needed because File.Copy does not create missing folders, and the target is
			// always new, so Copy without overwrite cannot collide.
			string target = Path.Combine(to, Path.GetRelativePath(from, file));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target);
		}
		return to;
	}

	/// <summary>Runs the change on the server once the run's file exists and holds what the condition asks (polled while
	/// the run goes on). The extracted type.json stands there once the start has downloaded the data.</summary>
	public static Task When(string file, Func<string, bool> ready, Action change) => Task.Run(() =>
	{
		// Up to 1200 tries with a 100 ms sleep after each failed one, about two minutes in all,
		// before the task faults with TimeoutException naming the file.
		for (int i = 0; i < 1200; i++, Thread.Sleep(100))
			try { if (ready(File.ReadAllText(file))) { change(); return; } } catch (IOException) { }
		throw new TimeoutException(file);
	});

	// A new item: 风车菊 (plants, Mondstadt) with one point.
	void AddItem(string name)
	{
		string dir = Path.Combine(server.DataDir, "public_new");
		// Trailing whitespace and the closing bracket of the JSON array are cut so one more object
		// can be appended and the array closed again; this relies on the file ending in ']'.
		string item = File.ReadAllText(Path.Combine(dir, "item.json")).TrimEnd().TrimEnd(']');
		// The POI below points to this item through itemId 110, which is how the new point shows
		// under the new item.
		server.SetFile("item.json", item + ",\n{\"id\": 110, \"name\": \"" + name + "\", \"areaId\": 1, \"typeIdList\": [2], \"iconTag\": \"flower\", \"iconStyleType\": 0, \"defaultRefreshTime\": 0, \"specialFlag\": 0, \"count\": 1}\n]");
		string poi = File.ReadAllText(Path.Combine(dir, "poi.json")).TrimEnd().TrimEnd(']');
		server.SetFile("poi.json", poi + ",\n{\"id\": 1021, \"uid\": \"90021\", \"markerTitle\": \"" + name + "\", \"content\": \"\", \"picture\": \"\", \"position\": \"520,-2200\", \"itemList\": [{\"itemId\": 110, \"count\": 1}], \"refreshTime\": 0, \"hiddenFlag\": 0, \"videoPath\": \"\"}\n]");
	}

	[Fact]
	public void HomeShowsThePanelAndItsButtonReloadsTheDataWithTheNewItemAndTheShownMarkers()
	{
		string path = PlayerRun.NewDataPath();
		// Started before the run so it watches the run's files while the run goes on; t => true
		// fires the change as soon as type.json can be read at all.
		Task change = When(Path.Combine(path, "Resources/POI_JSON_API/type.json"), t => true, () => AddItem("风车菊"));
		PlayerRun run = PlayerRun.Start(path, web, "until " + Entries + " 90", "wait 6", "click " + Entries, "wait 1", "tree POICanvasSP(Clone)",
			"key Home", "wait 3", "tree " + Panel, "click " + Panel + "/更新", "wait 0.3", "tree JumpScene", "wait 6", "tree JumpScene",
			"tree POICanvasSP(Clone)", "click Canvas/筛选/类型/植物", "wait 1", "tree Canvas/筛选/物品");
		// Start returns only after the run, so by now the change must have happened during it.
		Assert.True(change.IsCompletedSuccessfully);
		Assert.DoesNotContain("Exception", run.Log);
		Assert.Contains("Text [Text, TranslationText] \"数据下载完成，点击更新\"", run.Output);
		// The first JumpScene tree is caught mid-fade with a fractional alpha; a later one shows
		// it at exactly 0.
		Assert.Matches("JumpScene .*alpha=0\\.\\d+\n(.*\n)*JumpScene .*alpha=0\n", run.Output);
		// Splitting on POICanvasSP and skipping the text before the first match gives the two
		// POICanvasSP trees; each is cut at its first "\nok" so only its own indented PointSP
		// lines are counted, 3 before the reload and 3 after.
		Assert.Equal(new[] { 3, 3 }, Regex.Split(run.Output, "POICanvasSP").Skip(1).Take(2).Select(s => Regex.Matches(s.Split("\nok")[0], "  PointSP").Count));
		Assert.Contains("Title [Text, ContentSizeFitter, TranslationText] \"风车菊\"", run.Output);
	}

	[Fact]
	public void HomeWithAnUnchangedUpdateTimeShowsNoPanel()
	{
		// No item is added here, so the server's update time stays as the player first saw it.
		PlayerRun run = PlayerRun.Start(PlayerRun.NewDataPath(), web, "until " + Entries + " 90", "wait 6", "key Home", "wait 2", "tree " + Panel);
		Assert.DoesNotContain("Exception", run.Log);
		// The Text line under the button ends without a quoted string: nothing was written to it.
		Assert.Contains("  更新 [Button, Image]\n    Text [Text, TranslationText]\n", run.Output);
	}

	[Fact]
	public void AnHttpErrorOnTheMd5ListShowsTheErrorKeepsTheDataAndLaterChecksStillRun()
	{
		// errors.json in the server's data folder maps a request key to the status the server
		// answers with.
		string path = PlayerRun.NewDataPath(), errors = Path.Combine(server.DataDir, "errors.json"), time = Path.Combine(path, "Resources/update_time.json");
		string before = null;
		// The time file is read before errors.json and the new item go in, so the second watcher
		// can tell when the player has saved a newer time.
		Task change = When(Path.Combine(path, "Resources/POI_JSON_API/type.json"), t => true, () =>
		{
			before = File.ReadAllText(time);
			File.WriteAllText(errors, "{\"map.example/HotUpdate/file_md5_new.json\": 500}");
			AddItem("风车菊");
		});
		// DataUpdate saves the new update time before it asks for the md5 list.
		Task recover = change.ContinueWith(_ => When(time, t => t != before, () =>
		{
			Thread.Sleep(1000);
			File.Delete(errors);
			AddItem("蒲公英");
		})).Unwrap();
		// Each Home is followed by a tree of the panel: the first is expected to show the 500
		// error, the second the download-complete text.
		PlayerRun run = PlayerRun.Start(path, web, "until " + Entries + " 90", "wait 6", "key Home", "wait 2", "tree " + Panel,
			"wait 3", "key Home", "wait 3", "tree " + Panel);
		Assert.True(recover.IsCompletedSuccessfully);
		Assert.DoesNotContain("Exception", run.Log);
		Assert.Contains("\"点位更新失败，错误：\\n{\"message\":\"error 500\"}\"", run.Output);
		Assert.Contains("\"数据下载完成，点击更新\"", run.Output);
		// Exactly these six names, sorted with the default string order: the failed update left
		// the data files as they were, with no extra files.
		Assert.Equal(new[] { "area.json", "icon.json", "item.json", "poi.json", "type.json", "type.json.7z" },
			Directory.GetFiles(Path.Combine(path, "Resources/POI_JSON_API")).Select(Path.GetFileName).OrderBy(n => n));
	}

	[Fact]
	public void TheArchiveIsDownloadedAndExtractedAtEachStart()
	{
		// Both runs share one data path, so the second start finds the first run's extracted
		// files.
		string path = PlayerRun.NewDataPath(), type = Path.Combine(path, "Resources/POI_JSON_API/type.json");
		PlayerRun first = PlayerRun.Start(path, web, "until " + Entries + " 90", "tree " + Entries + "/Name/Title");
		string extracted = File.ReadAllText(type);
		// The order of the two replaces matters: turning 矿物 into x first keeps it from being
		// caught by the second replace, which turns 植物 into 矿物.
		File.WriteAllText(type, extracted.Replace("\"矿物\"", "\"x\"").Replace("\"植物\"", "\"矿物\""));
		PlayerRun second = PlayerRun.Start(path, web, "until " + Entries + " 90", "tree " + Entries + "/Name/Title");
		Assert.DoesNotContain("Exception", first.Log + second.Log);
		Assert.Contains("\"铁矿\"", first.Output);
		Assert.Contains("\"铁矿\"", second.Output);
		// The second start overwrote the edited file from the archive, so it again equals the
		// first extraction.
		Assert.Equal(extracted, File.ReadAllText(type));
	}
}
