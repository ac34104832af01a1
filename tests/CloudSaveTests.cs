// The cloud account and cloud saves (Gitee gists on the local server): login with its wrong-password and offline
// answers and the login at the next start, the save manager's actions and its 20-save limit, the settings sent on
// quit, a cloud or local copy that is newer, marks kept over a switch and sent on quit, a history revert in web mode,
// and logout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Servers;
using Xunit;

/// <summary>
/// Each test gets a fresh instance, and so a fresh server on its own port, which Dispose stops.
/// </summary>
public class CloudSaveTests : IDisposable
{
	/// <summary>
	/// The server works on a copy of the data. Tests write errors.json into it, and both the player
	/// and Gists change its gists.
	/// </summary>
	readonly LocalServer server = new LocalServer(DataUpdateTests.CopyOfData());
	readonly string web;
	/// <summary>
	/// Row names a save row in the manager. Commands append #n to it to address one of several rows
	/// of that name.
	/// </summary>
	const string Entry = "Canvas/筛选/物品/筛选项(Clone)", Saves = "Canvas/存档", Row = Saves + "/Content/存档项(Clone)";
	/// <summary>
	/// After the first filter entry appears (waited for up to 90), another 5 s pass before any
	/// other command.
	/// </summary>
	static readonly string[] Loaded = { "until " + Entry + " 90", "wait 5" };
	/// <summary>
	/// Logs in as tester and waits up to 30 for the logout button, the sign that the login
	/// succeeded.
	/// </summary>
	static readonly string[] Login = { "click Canvas/账号", "type Login(Clone)/账号 tester", "type Login(Clone)/密码 secret123", "key Return", "until Canvas/账号/登出 30", "wait 2" };
	// a save made from the local marks (1001 counts 2, 1002: 3 of the 4 iron ores), then chosen
	static readonly string[] SaveOfLocalMarks = { "click Canvas/账号/存档", "wait 2", "click " + Saves + "/新建存档", "click DoubleTips(Clone)/确认", "until " + Row + " 30", "click " + Row, "wait 1" };

	public CloudSaveTests() { web = "http://127.0.0.1:" + server.Start(0); }
	public void Dispose() => server.Stop();

	/// <summary>
	/// Seeds local marks for 1001 and 1002 and an empty time file, the state that SaveOfLocalMarks
	/// uploads.
	/// </summary>
	static string NewDataPathWithMarks()
	{
		string path = PlayerRun.NewDataPath();
		Directory.CreateDirectory(path + "/Resources");
		File.WriteAllText(path + "/Resources/item_selected.json", "[\"1001\",\"1002\"]");
		File.WriteAllText(path + "/Resources/item_time_selected.json", "{}");
		return path;
	}

	/// <summary>
	/// Every run starts with Loaded. The command groups follow in the order given, flattened into
	/// one list.
	/// </summary>
	PlayerRun Run(string path, params string[][] commands) => PlayerRun.Start(path, web, Loaded.Concat(commands.SelectMany(c => c)).ToArray());

	/// <summary>The tester's gists as the server holds them, asked with a token of its own.</summary>
	JArray Gists(Func<string, HttpRequestMessage> request = null)
	{
		using var http = new HttpClient();
		// Takes its own token by password grant, apart from the player's login, so the checks read
		// the server's state directly.
		string token = (string)JObject.Parse(http.PostAsync(web + "/gitee.com/oauth/token", new StringContent("grant_type=password&username=tester&password=secret123",
			Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result)["access_token"];
		// The optional request is built with that token and sent before the list is read, so the
		// returned list already includes its effect.
		if (request != null) http.Send(request(token));
		return JArray.Parse(http.GetStringAsync(web + "/gitee.com/api/v5/gists?access_token=" + token).Result);
	}

	/// <summary>
	/// Joins the mark contents of the save gists with |, in the server's order. The settings gist
	/// has no Data_MELTEVEL file and is skipped.
	/// </summary>
	static string Marks(JArray gists) => string.Join("|", gists.Where(g => g["files"]["Data_MELTEVEL"] != null).Select(g => (string)g["files"]["Data_MELTEVEL"]["content"]));

	/// <summary>
	/// The wrong password brings the Gitee tip. The right one closes the login window and shows the
	/// name. The password is never written to the prefs, yet the next start shows the name again.
	/// </summary>
	[Fact]
	public void AWrongPasswordShowsTheTipTheRightOneTheNameAndTheNextStartLogsInByItselfAndQuitsWhenTheUploadFails()
	{
		string path = PlayerRun.NewDataPath();
		PlayerRun run = Run(path, new[] { "click Canvas/账号", "type Login(Clone)/账号 tester", "type Login(Clone)/密码 wrong", "key Return", "wait 2", "tree Tips(Clone)",
			"type Login(Clone)/密码 secret123", "key Return", "wait 3", "tree Canvas/账号/用户名", "tree Login(Clone)" });
		Assert.Contains("向Gitee请求授权失败，登录失败！", run.Output);
		Assert.Contains("用户名 [Text] \"测试用户\"", run.Output);
		Assert.Contains("error: no object at Login(Clone)", run.Output);
		Assert.DoesNotContain("secret123", File.ReadAllText(path + "/PlayerPrefs.json"));
		Assert.Contains("用户名 [Text] \"测试用户\"", Run(path, new[] { "tree Canvas/账号/用户名" }).Output);

		// the settings upload on quit fails: the program still quits by itself
		string save = (string)Gists().Single(g => (string)g["description"] == "Save_MELTEVEL")["id"];
		// errors.json maps a request path to a status code, so requests to the settings gist now
		// answer 500.
		File.WriteAllText(Path.Combine(server.DataDir, "errors.json"), "{\"gitee.com/api/v5/gists/" + save + "\": 500}");
		// The output ends at quit refused, with nothing from the 10 s wait after it.
		Assert.EndsWith("quit refused\n", Run(path, new[] { "tree Canvas/账号/用户名", "quit", "wait 10" }).Output);
	}

	[Fact]
	public void OfflineTheLoginAtStartSaysTheConnectionFailed()
	{
		string path = PlayerRun.NewDataPath();
		// This first run leaves the account in the prefs. Stopping the server then makes the next
		// start offline.
		Run(path, Login);
		server.Stop();
		// the loader's offline tip comes first, then the login's
		PlayerRun run = PlayerRun.Start(path, web, "until Tips(Clone) 90 进入脱机模式", "until Tips(Clone) 90 登录失败", "tree Canvas/账号/用户名");
		// Each until prints ok when its tip appears, so the first two lines prove that both tips
		// came, in that order.
		Assert.Equal(new[] { "ok", "ok" }, run.Output.Split('\n').Take(2));
		Assert.Contains("用户名 [Text] \"注册/登录\"", run.Output);
	}

	/// <summary>
	/// The Index lines trace the switches. The local marks give 3/4, the empty second save made by
	/// 取消 gives 0/4, and switching back gives 3/4. Row 0 is copied, and the renamed row 1 is
	/// deleted with 确认, leaving the first save and its copy.
	/// </summary>
	[Fact]
	public void TheSaveManagerCreatesSwitchesRenamesCopiesAndDeletes()
	{
		PlayerRun run = Run(NewDataPathWithMarks(), Login, SaveOfLocalMarks, new[] {
			"click " + Saves + "/新建存档", "click DoubleTips(Clone)/取消", "until " + Row + "#1 30", "tree " + Entry + "/Index",
			"click " + Row + "#1", "wait 1", "tree " + Entry + "/Index", "click " + Row + "#0", "wait 1", "tree " + Entry + "/Index",
			"click " + Row + "#1/重命名", "type Input(Clone)/InputField 第二个", "click Input(Clone)/确认", "wait 2",
			"click " + Row + "#0/删除或复制", "wait 2", "click " + Row + "#1/删除或复制", "click DoubleTips(Clone)/确认", "wait 2", "tree " + Saves + "/Content" });
		Assert.Contains("Index [Text] \"3/4\"\n\nok\nIndex [Text] \"0/4\"\n\nok\nIndex [Text] \"3/4\"", run.Output);
		// The row described 新的存档 1 shows 复制 on its 删除或复制 button within the following lines.
		Assert.Matches("描述 \\[Text\\] \"新的存档 1\"\n(.*\n){3}.*删除或复制 .* \"复制\"", run.Output);
		Assert.Equal(new[] { "新的存档 1", "新的存档 1 复制" }, Gists().Where(g => g["files"]["Data_MELTEVEL"] != null).Select(g => (string)g["description"]));
		Assert.Equal("[\"1001\",\"1002\"]|[\"1001\",\"1002\"]", Marks(Gists()));
		Assert.DoesNotContain("Exception", run.Log);
	}

	[Fact]
	public void TheTwentiethSaveDimsTheNewSaveButtonAndADeletionBringsItBack()
	{
		// Nineteen saves with empty marks, described s0 to s18, are posted straight to the server,
		// so the player's new save is the twentieth.
		for (int i = 0; i < 19; i++)
			Gists(t => new HttpRequestMessage(HttpMethod.Post, web + "/gitee.com/api/v5/gists/") { Content = new StringContent(
				"{\"access_token\":\"" + t + "\",\"files\":{\"Data_MELTEVEL\":{\"content\":\"[]\"},\"Time_MELTEVEL\":{\"content\":\"{}\"}},\"description\":\"s" + i + "\"}") });
		PlayerRun run = Run(PlayerRun.NewDataPath(), Login, new[] { "click Canvas/账号/存档", "wait 2", "click " + Saves + "/新建存档", "click DoubleTips(Clone)/取消",
			"until " + Saves + "/新建存档 30 alpha=0.5", "wait 1", "tree " + Saves + "/新建存档", "tree DoubleTips(Clone)/Text", "click DoubleTips(Clone)/取消", "wait 1",
			"click " + Row + "/删除或复制", "click DoubleTips(Clone)/确认", "until " + Saves + "/新建存档 30 alpha=1", "tree " + Saves + "/新建存档" });
		Assert.Contains("新建存档 [Button, Image, CanvasGroup] alpha=0.5", run.Output);
		Assert.Contains("您要将当前存档上传并同步吗？", run.Output);
		// Searching only after the first alpha=0.5 proves the button returned to full alpha after
		// being dimmed.
		Assert.Contains("新建存档 [Button, Image, CanvasGroup] alpha=1", run.Output.Substring(run.Output.IndexOf("alpha=0.5")));
		// Twenty saves less the deleted one leaves 19.
		Assert.Equal(19, Gists().Count(g => g["files"]["Data_MELTEVEL"] != null));
	}

	[Fact]
	public void QuittingSendsTheSettingsAndAtTheNextStartANewerCloudOrLocalCopyIsAskedFor()
	{
		string path = NewDataPathWithMarks();
		Run(path, Login, SaveOfLocalMarks);
		// The settings gist holds JSON whose DicString.CurrentFileId names the chosen save, which
		// must be the only save gist.
		JObject settings = JObject.Parse((string)Gists().Single(g => (string)g["description"] == "Save_MELTEVEL")["files"]["Save_MELTEVEL"]["content"]);
		string id = (string)settings["DicString"]["CurrentFileId"];
		Assert.Equal((string)Gists().Single(g => g["files"]["Data_MELTEVEL"] != null)["id"], id);

		// the cloud changed elsewhere: its copy is newer, and "use the cloud save" takes it
		Gists(t => new HttpRequestMessage(HttpMethod.Patch, web + "/gitee.com/api/v5/gists/" + id) { Content = new StringContent(
			"{\"access_token\":\"" + t + "\",\"files\":{\"Data_MELTEVEL\":{\"content\":\"[\\\"1001\\\",\\\"1002\\\",\\\"1003\\\"]\"}}}") });
		// The cloud copy now marks 1001, 1002 and 1003, worth 2 + 1 + 1 = 4/4. Its tip shows the
		// cloud save time, and after 取消 the next tip's 确认 takes it.
		PlayerRun cloud = Run(path, new[] { "tree DoubleTips(Clone)/Text", "click DoubleTips(Clone)/取消", "wait 1", "click DoubleTips(Clone)/确认", "wait 1", "tree " + Entry + "/Index" });
		Assert.Contains("云端保存时间", cloud.Output);
		Assert.Contains("Index [Text] \"4/4\"", cloud.Output);

		// the local copy is newer: "use the local save" sends it up
		File.WriteAllText(path + "/Resources/WebFile/" + id + ".json", "[\"1001\"]");
		// Local marks plus a save time one hour ahead, in the yyyy-MM-dd HH:mm:ss form, make the
		// local copy the newer one.
		File.WriteAllText(path + "/Resources/WebFile/" + id + "_saveTime.json", "\"" + DateTime.Now.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss") + "\"");
		PlayerRun local = Run(path, new[] { "click DoubleTips(Clone)/确认", "wait 1", "click DoubleTips(Clone)/确认", "wait 3", "tree Tips(Clone)/Text", "tree " + Entry + "/Index" });
		Assert.Contains("上传并同步成功", local.Output);
		// Only 1001 is marked now, worth 2, so the index reads 2/4 and the cloud save holds the
		// same marks.
		Assert.Contains("Index [Text] \"2/4\"", local.Output);
		Assert.Equal("[\"1001\"]", Marks(Gists()));
	}

	[Fact]
	public void MarksOfACloudSaveComeBackAfterASwitchGoUpOnQuitAndARevertMakesANewCloudSave()
	{
		string path = PlayerRun.NewDataPath();
		string[] empty = { "click " + Saves + "/新建存档", "click DoubleTips(Clone)/取消" };
		// Two empty saves are made. The point marked on the first one is item 1001. Switching to
		// the second shows 0/4. Going back to the first brings the mismatch tip, and its two
		// confirmations restore 2/4.
		PlayerRun run = Run(path, Login, new[] { "click Canvas/账号/存档", "wait 2" }, empty, new[] { "until " + Row + " 30", "click " + Row, "wait 1",
			"click " + Entry, "wait 1", "rclick POICanvasSP(Clone)/PointSP(Clone)#0", "wait 1" }, empty, new[] { "until " + Row + "#1 30",
			"click " + Row + "#1", "wait 2", "tree " + Entry + "/Index", "click " + Row + "#0", "wait 2", "tree DoubleTips(Clone)/Text",
			"click DoubleTips(Clone)/确认", "wait 1", "click DoubleTips(Clone)/确认", "wait 2", "tree " + Entry + "/Index" });
		Assert.Contains("Index [Text] \"0/4\"\n\nok\nText [Text] \"检测到您上次登录的存档缓存与云存档版本不一致", run.Output);
		Assert.Contains("Index [Text] \"2/4\"", run.Output);
		// After the run the cloud holds 1001 for the first save and nothing for the second, so the
		// marks went up on quit.
		Assert.Equal("[\"1001\"]|[]", Marks(Gists()));

		// The next start shows 2/4 again. Picking a history entry in the revert panel creates a
		// new cloud save described 回溯存档.
		PlayerRun revert = Run(path, new[] { "tree " + Entry + "/Index", "click Canvas/账号/存档回溯", "wait 3",
			"click 存档回溯UI(Clone)/Content/某个存档(Clone)/Content/历史存档(Clone)", "click DoubleTips(Clone)/确认", "wait 3", "tree Tips(Clone)/Text" });
		Assert.Contains("Index [Text] \"2/4\"", revert.Output);
		Assert.Contains("新建回溯成功", revert.Output);
		Assert.Contains(Gists(), g => ((string)g["description"]).StartsWith("回溯存档"));
	}

	/// <summary>
	/// A cloud save holding 1003 is posted and chosen. Logout is confirmed, then keeping the save
	/// locally, which writes its marks into item_selected.json.
	/// </summary>
	[Fact]
	public void LogoutKeepsTheCloudMarksLocallyOnRequestSendsTheSettingsAndForgetsTheAccount()
	{
		string path = PlayerRun.NewDataPath();
		Gists(t => new HttpRequestMessage(HttpMethod.Post, web + "/gitee.com/api/v5/gists/") { Content = new StringContent(
			"{\"access_token\":\"" + t + "\",\"files\":{\"Data_MELTEVEL\":{\"content\":\"[\\\"1003\\\"]\"},\"Time_MELTEVEL\":{\"content\":\"{}\"}},\"description\":\"云\"}") });
		PlayerRun run = Run(path, Login, new[] { "click Canvas/账号/存档", "wait 2", "click " + Row, "wait 1", "click Canvas/账号", "wait 1", "tree DoubleTips(Clone)/Text",
			"click DoubleTips(Clone)/确认", "wait 1", "tree DoubleTips(Clone)/Text", "click DoubleTips(Clone)/确认", "wait 2", "tree Canvas/账号/用户名" });
		Assert.Contains("您确定要登出吗？", run.Output);
		Assert.Contains("您需要将存档保存到本地吗？", run.Output);
		Assert.Contains("用户名 [Text] \"注册/登录\"", run.Output);
		Assert.Equal("[\"1003\"]", File.ReadAllText(path + "/Resources/item_selected.json"));
		// No ACCOUNT key is left in the prefs, the settings gist is still a single one, and the
		// next start shows the login label.
		Assert.DoesNotContain("ACCOUNT", File.ReadAllText(path + "/PlayerPrefs.json"));
		Assert.Single(Gists(), g => (string)g["description"] == "Save_MELTEVEL");
		Assert.Contains("用户名 [Text] \"注册/登录\"", Run(path, new[] { "tree Canvas/账号/用户名" }).Output);
	}
}
