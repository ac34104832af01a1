// The start-up job: Init, Loading (download of the map data by md5), YSDT with its filter entries,
// and the offline start.
using System;
using System.IO;
using System.Linq;
using Servers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartUpTests : IDisposable
{
	readonly LocalServer server = new LocalServer(Path.Combine(AppContext.BaseDirectory, "data"));
	readonly string web;
	const string Entries = "Canvas/筛选/物品/筛选项(Clone)";

	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own server and Dispose stops
	/// it.
	/// </summary>
	public StartUpTests() { web = "http://127.0.0.1:" + server.Start(0); }
	public void Dispose() => server.Stop();

	/// <summary>
	/// Where the downloaded map data is kept under the data path.
	/// </summary>
	static string DataDir(string path) => Path.Combine(path, "Resources/POI_JSON_API");

	[Fact]
	public void StartDownloadsTheDataAndOpensTheMapWithTheAreaFilterEntries()
	{
		string path = PlayerRun.NewDataPath();
		// After the entries appear, twenty rounds of wait 1 and a JumpScene tree.
		var commands = new[] { "until " + Entries + " 90" }.Concat(Enumerable.Repeat(new[] { "wait 1", "tree JumpScene" }, 20).SelectMany(c => c));
		PlayerRun run = PlayerRun.Start(path, web, commands.Append("tree Canvas/筛选/物品").ToArray());
		Assert.DoesNotContain("Exception", run.Log);
		// The six files of a fresh start, sorted by name.
		Assert.Equal(new[] { "area.json", "icon.json", "item.json", "poi.json", "type.json", "type.json.7z" },
			Directory.GetFiles(DataDir(path)).Select(Path.GetFileName).OrderBy(n => n));
		Assert.Contains("Title [Text, ContentSizeFitter, TranslationText] \"铁矿\"", run.Output);
		// 0/4: no point of iron ore found yet.
		Assert.Contains("Index [Text] \"0/4\"", run.Output);
		// At some print JumpScene has reached alpha=0.
		Assert.Matches("JumpScene .*alpha=0\n", run.Output);
	}

	[Fact]
	public void SecondStartDownloadsOnlyTheFilesWhoseMd5Changed()
	{
		string path = PlayerRun.NewDataPath();
		PlayerRun.Start(path, web, "until " + Entries + " 90");
		// Write times of every data file after the first start.
		var before = Directory.GetFiles(DataDir(path)).ToDictionary(f => f, File.GetLastWriteTimeUtc);
		string area = File.ReadAllText(Path.Combine(DataDir(path), "area.json"));
		// Adds a space to the server's area.json, so its content and md5 differ from the stored
		// copy.
		server.SetFile("area.json", area.Replace("]", " ]"));
		PlayerRun run = PlayerRun.Start(path, web, "until " + Entries + " 90");
		Assert.DoesNotContain("Exception", run.Log);
		var changed = before.Where(f => File.GetLastWriteTimeUtc(f.Key) != f.Value).Select(f => Path.GetFileName(f.Key));
		Assert.Equal(new[] { "area.json", "type.json" }, changed.OrderBy(n => n)); // type.json is extracted from its archive at each start
		// The stored area.json is the new one.
		Assert.Contains(" ]", File.ReadAllText(Path.Combine(DataDir(path), "area.json")));
	}

	[Fact]
	public void WithTheServerDownTheStartShowsTheOfflineTipAndUsesTheLocalData()
	{
		string path = PlayerRun.NewDataPath();
		PlayerRun.Start(path, web, "until " + Entries + " 90");
		// Stopping the server makes the second start run without network.
		server.Stop();
		PlayerRun run = PlayerRun.Start(path, web, "until " + Entries + " 90", "tree Tips(Clone)");
		Assert.DoesNotContain("Exception", run.Log);
		Assert.Contains("网络连接异常，进入脱机模式", run.Output);
		// The start still completes: until finds the entries built from local data.
		Assert.StartsWith("ok", run.Output);
	}
}
