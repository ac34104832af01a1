// Language switching (TranslationSelect, LanguageManager, translated labels, fonts, the translation tip)
// and the first start's language, through the program as its start command runs it.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Servers;
using Xunit;

public class LanguageTests : IDisposable
{
	readonly LocalServer server = new LocalServer(DataUpdateTests.CopyOfData());
	readonly string web;
	const string Entries = "Canvas/筛选/物品/筛选项(Clone)";
	/// <summary>
	/// The language control: set 1 picks English, 2 日本語 and 0 简体中文, as the label asserts below
	/// show.
	/// </summary>
	const string Language = "Canvas/设置/语言";
	const string Teleport = "Canvas/设置/传送点/Text";

	/// <summary>
	/// xUnit makes a new instance for each test, so each test starts its own server and Dispose
	/// stops it; the value Start returns becomes the port of the base URL every run gets as
	/// UNITY_WEB_BASE.
	/// </summary>
	public LanguageTests() { web = "http://127.0.0.1:" + server.Start(0); }
	public void Dispose() => server.Stop();

	[Fact]
	public void ChoosingEnglishTranslatesTheLabelsAndIsKeptAtTheNextStartWithoutANewDownload()
	{
		// table is where the English table lands in the local data; its write time is read between
		// the two runs.
		string path = PlayerRun.NewDataPath(), table = Path.Combine(path, "Resources/LANGUAGE/en-US.json");
		// Checks the label before and after switching to English, then opens the translation tip
		// and closes it, so the last tree must fail.
		PlayerRun first = PlayerRun.Start(path, web, "until " + Entries + " 90", "wait 4", "tree " + Teleport, "set " + Language + " 1", "wait 3",
			"tree " + Teleport, "tree " + Entries + "/Name/Title", "click Canvas/设置/翻译说明", "wait 1", "tree TanslationTip(Clone)",
			"click TanslationTip(Clone)/关闭", "wait 1", "tree TanslationTip(Clone)");
		// Taken after the first run has downloaded the table; the restart must leave it untouched.
		DateTime downloaded = File.GetLastWriteTimeUtc(table);
		// The same data path makes this a restart; it switches to 日本語 and then back to 简体中文, which
		// is what ends up saved.
		PlayerRun second = PlayerRun.Start(path, web, "until " + Entries + " 90", "wait 4", "tree " + Teleport, "set " + Language + " 2", "wait 3",
			"tree " + Language, "set " + Language + " 0", "wait 3", "tree " + Language, "tree " + Teleport);
		Assert.DoesNotContain("Exception", first.Log + second.Log);
		Assert.Contains("Text [Text, TranslationText] \"传送点\"\n\nok\n", first.Output);
		Assert.Contains("Text [Text, TranslationText] \"Teleporters\"\n\nTitle [Text, ContentSizeFitter, TranslationText] \"Iron Ore\"", first.Output);
		Assert.Contains("\"简体中文  100.00%\\nEnglish  98.99%\\n日本語  10.10%\\n\" font=zh-cn", first.Output);
		Assert.Contains("[TextMeshProUGUI, TranslationTextMeshPro, FontSettingMeshPro] \"About Translations\"", first.Output);
		// After the close click the tip object is gone, so the final tree reports an error,
		// followed by the quit that PlayerRun appends.
		Assert.EndsWith("error: no object at TanslationTip(Clone)\nquit\n", first.Output);
		// Right after the start's first ok the label is already English, so the saved choice is
		// applied at start.
		Assert.StartsWith("ok\nText [Text, TranslationText] \"Teleporters\"", second.Output);
		// An unchanged write time shows the restart used the stored table instead of downloading
		// it again.
		Assert.Equal(downloaded, File.GetLastWriteTimeUtc(table));
		Assert.Contains("Label [Text, FontSetting] \"日本語\" font=ja-jp", second.Output);
		Assert.Contains("Label [Text, FontSetting] \"简体中文\" font=zh-cn", second.Output);
		Assert.EndsWith("Text [Text, TranslationText] \"传送点\"\n\nquit\n", second.Output);
		Assert.Contains("\"Language\":\"zh-CN.json\"", File.ReadAllText(Path.Combine(path, "PlayerPrefs.json")));
	}

	[Fact]
	public void AFailedTableDownloadLeavesTheLabelsUntranslatedAndTheNextSwitchFetchesItAgain()
	{
		string errors = Path.Combine(server.DataDir, "errors.json"), table = Path.Combine(server.DataDir, "Language/en-US.json");
		// While this file maps the English table's address to 500, requests for that table are
		// expected to fail.
		File.WriteAllText(errors, "{\"map.example/HotUpdate/Language/en-US.json\": 500}");
		// list is the local file_lang_MD5.json, deleted before each restart.
		string path = PlayerRun.NewDataPath(), list = Path.Combine(path, "Resources/file_lang_MD5.json");
		PlayerRun run = PlayerRun.Start(path, web, "until " + Entries + " 90", "wait 4", "set " + Language + " 1", "wait 3", "tree " + Language, "tree " + Teleport);
		Assert.DoesNotContain("Exception", run.Log);
		// The selector shows English although the labels stay Chinese and no table file is
		// written.
		Assert.Contains("Label [Text, FontSetting] \"English\"", run.Output);
		Assert.EndsWith("Text [Text, TranslationText] \"传送点\"\n\nquit\n", run.Output);
		Assert.False(File.Exists(Path.Combine(path, "Resources/LANGUAGE/en-US.json")));

		// The start asks for the saved English table while the server still fails; once it answers again, switching
		// away and back fetches the table (first missing, then changed on the server).
		PlayerRun Restart()
		{
			// Deleting the list means this start has to write it again; When gets its path, a
			// predicate that accepts any text and an action that removes errors.json after 1.5 s.
			File.Delete(list);
			Task recover = DataUpdateTests.When(list, t => true, () => { Thread.Sleep(1500); File.Delete(errors); });
			// Switching to 0 and back to 1 after the server answers again is what makes the
			// program fetch the English table.
			PlayerRun again = PlayerRun.Start(path, web, "until " + Entries + " 90", "wait 4", "set " + Language + " 0", "wait 3", "set " + Language + " 1", "wait 3", "tree " + Teleport);
			// Fails the test if the server did not recover during the run.
			Assert.True(recover.IsCompletedSuccessfully);
			return again;
		}
		// First restart: no local table exists yet, so the switch downloads it and the label reads
		// Teleporters.
		Assert.EndsWith("Text [Text, TranslationText] \"Teleporters\"\n\nquit\n", Restart().Output);
		// The server's table is changed and made to fail again, so the second restart must fetch
		// the changed table rather than keep the stored one, giving Waypoints.
		File.WriteAllText(table, File.ReadAllText(table).Replace("\"Teleporters\"", "\"Waypoints\""));
		File.WriteAllText(errors, "{\"map.example/HotUpdate/Language/en-US.json\": 500}");
		Assert.EndsWith("Text [Text, TranslationText] \"Waypoints\"\n\nquit\n", Restart().Output);
	}

	[Fact]
	public void TheFirstStartFollowsTheSystemLanguage()
	{
		// ProcessStartInfo.Environment starts from this process's variables, so the child sees
		// this value; the finally clears it so later tests start in the default language.
		Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", "English");
		PlayerRun run;
		string path = PlayerRun.NewDataPath();
		// A fresh data path has no PlayerPrefs.json, so this is a first start.
		try { run = PlayerRun.Start(path, web, "until " + Entries + " 90", "wait 2", "tree " + Teleport); }
		finally { Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", null); }
		Assert.DoesNotContain("Exception", run.Log);
		Assert.Contains("Text [Text, TranslationText] \"Teleporters\"", run.Output);
		// The language taken from the system is also saved.
		Assert.Contains("\"Language\":\"en-US.json\"", File.ReadAllText(Path.Combine(path, "PlayerPrefs.json")));
	}
}
