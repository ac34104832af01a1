// The help links, the dialog stack (PopTipsManager: the newest dialog takes Enter and Esc, the camera is
// locked while one is open) and the small UI behaviours of the map scene.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Servers;
using Xunit;

/// <summary>
/// The server reads the sample data folder itself, not a copy: no test here writes server files.
/// </summary>
public class DialogTests : IDisposable
{
	readonly LocalServer server = new LocalServer(Path.Combine(AppContext.BaseDirectory, "data"));
	readonly string web;
	/// <summary>
	/// First command of every run: wait, with a limit of 90, until a filter entry exists, i.e. the
	/// map scene has loaded.
	/// </summary>
	const string Map = "until Canvas/筛选/物品/筛选项(Clone) 90";

	public DialogTests() { web = "http://127.0.0.1:" + server.Start(0); }
	public void Dispose() => server.Stop();

	PlayerRun Run(params string[] commands) => PlayerRun.Start(PlayerRun.NewDataPath(), web, commands);

	[Fact]
	public void EachLinkAsksFirstAndOpensItsAddressWhenConfirmed()
	{
		string[] links = { "Canvas/账号/官网", "Canvas/账号/反馈", "Canvas/账号/教程", "Canvas/账号/注册", "Canvas/账号/账号设置",
			"Canvas/设置/窗口模式/窗口模式说明", "Canvas/自动追踪/自动追踪说明", "Canvas/账号", "Login(Clone)/注册", "Login(Clone)/登录问题" };
		// Canvas/账号 opens the login dialog rather than a confirm, so it gets no confirm click; the
		// two Login(Clone) links that follow are buttons inside that dialog.
		var commands = links.SelectMany(l => l == "Canvas/账号"
			? new[] { "click " + l, "wait 0.5" }
			: new[] { "click " + l, "wait 0.5", "click DoubleTips(Clone)/确认", "wait 0.5" });
		// The 悬浮窗 click comes first and its Tips tree is expected to carry the in-development
		// text.
		PlayerRun run = Run(new[] { Map, "click Canvas/账号/悬浮窗", "tree Tips(Clone)" }.Concat(commands).ToArray());
		Assert.DoesNotContain("Exception", run.Log);
		Assert.Contains("功能开发中，敬请期待！", run.Output);
		// One address per confirmed link in click order: ten links but nine addresses, since
		// Canvas/账号 opens none; the signup address appears twice, once from each 注册 button.
		Assert.Equal(new[]
		{
			"https://map.example/main.html", "https://feedback.example/products/000000/", "https://feedback.example/products/000000/faqs-more/?id=1001",
			"https://gitee.com/signup", "https://gitee.com/profile/account_information", "https://feedback.example/products/000000/faqs-more/?id=1002",
			"https://feedback.example/products/000000/faqs-more/?id=1003", "https://gitee.com/signup", "https://support.example/products/faq",
		}, run.Log.Split('\n').Where(l => l.StartsWith("OpenURL ")).Select(l => l.Substring(8).Trim()));
	}

	[Fact]
	public void DialogsStackTheNewestClosesFirstAndTheCameraWaitsUntilAllAreClosed()
	{
		// A confirm is opened on top of the login dialog and a scroll is tried while both are
		// open; one Escape closes only the confirm, a second closes the login, a later scroll
		// zooms, then a login is sent with Return.
		PlayerRun run = Run(Map, "wait 10", "click Canvas/账号", "wait 0.5", "click Login(Clone)/注册", "wait 0.5", "tree Canvas/缩放",
			"scroll 1", "wait 0.5", "tree Canvas/缩放",
			"key Escape", "wait 0.5", "tree DoubleTips(Clone)", "tree Login(Clone)/关闭",
			"key Escape", "wait 0.5", "tree Login(Clone)", "scroll 1", "wait 0.5", "tree Canvas/缩放",
			"click Canvas/账号", "wait 0.5", "type Login(Clone)/账号 tester", "type Login(Clone)/密码 secret123", "key Return", "wait 3",
			"tree Login(Clone)", "tree Canvas/账号/用户名");
		Assert.DoesNotContain("Exception", run.Log);
		// The zoom lines in tree order: unchanged by the scroll with dialogs open, changed by the
		// scroll after both closed.
		string[] zoom = run.Output.Split('\n').Where(l => l.StartsWith("缩放")).ToArray();
		Assert.Equal(zoom[0], zoom[1]);
		Assert.NotEqual(zoom[1], zoom[2]);
		// After the first Escape the confirm is gone while the login's close button is still
		// shown; after the second the login is gone too.
		Assert.Contains("\nok\nerror: no object at DoubleTips(Clone)\n关闭 [Button, Image, ArgCall]\n\nok\nerror: no object at Login(Clone)\n", run.Output);
		Assert.Contains("error: no object at Login(Clone)\n用户名 [Text] \"测试用户\"", run.Output);
		// The 注册 confirm was closed by Escape, so no address was opened.
		Assert.DoesNotContain("OpenURL", run.Log);
	}

	[Fact]
	public void OnAConfirmDialogOnlyTheConfirmButtonRunsTheCallbackAndEnterEscOrCancelClose()
	{
		// Return, Escape and 取消 each close the confirm; Escape on the login dialog closes it
		// without logging in; only the final 确认 should open the address.
		PlayerRun run = Run(Map, "wait 2",
			"click Canvas/账号/官网", "wait 0.5", "key Return", "wait 0.5", "tree DoubleTips(Clone)",
			"click Canvas/账号/官网", "wait 0.5", "key Escape", "wait 0.5", "tree DoubleTips(Clone)",
			"click Canvas/账号/官网", "wait 0.5", "click DoubleTips(Clone)/取消", "wait 0.5", "tree DoubleTips(Clone)",
			"click Canvas/账号", "wait 0.5", "type Login(Clone)/账号 tester", "type Login(Clone)/密码 secret123", "key Escape", "wait 3",
			"tree Login(Clone)", "tree Canvas/账号/用户名",
			"click Canvas/账号/官网", "wait 0.5", "click DoubleTips(Clone)/确认", "wait 0.5", "tree DoubleTips(Clone)");
		Assert.DoesNotContain("Exception", run.Log);
		// Five trees find nothing: four of DoubleTips and one of Login(Clone).
		Assert.Equal(5, run.Output.Split('\n').Count(l => l.StartsWith("error: no object at")));
		Assert.Contains("用户名 [Text] \"注册/登录\"", run.Output);
		Assert.Equal(1, run.Log.Split('\n').Count(l => l.StartsWith("OpenURL https://map.example/main.html")));
	}

	[Fact]
	public void LongNamesScrollHoverLabelsFadeInTabMovesBetweenLoginFieldsAndRipplesGo()
	{
		const string name = "tree Canvas/筛选/物品/筛选项(Clone)/Name";
		// The hover label is printed after 0.1 s, after 0.6 s, and after the hover has moved to
		// another link.
		var commands = new[] { Map, "wait 8",
			"hover Canvas/账号/官网", "wait 0.1", "tree Canvas/账号/官网/Text", "wait 0.5", "tree Canvas/账号/官网/Text",
			"hover Canvas/账号/反馈", "wait 0.5", "tree Canvas/账号/官网/Text",
			"click Canvas/账号", "wait 0.5", "click Login(Clone)/账号", "key Tab", "wait 0.1", "tree Login(Clone)/密码", "key Tab", "wait 0.1", "tree Login(Clone)/账号",
			"key Escape", "click Canvas/点击地图", "tree ClickedNull(Clone)", "wait 4", "tree ClickedNull(Clone)",
			name, "click Canvas/筛选/类型/地标", "wait 2" };
		// Six pairs of a 0.25 s wait and a tree of the entry's Name sample the name's scroll over
		// 1.5 s.
		PlayerRun run = Run(commands.Concat(Enumerable.Repeat(new[] { "wait 0.25", name }, 6).SelectMany(c => c)).ToArray());
		Assert.DoesNotContain("Exception", run.Log);
		Assert.Contains("Name [ScrollRect, TextScroll] scroll=0,1\n  Title [Text, ContentSizeFitter, TranslationText] \"铁矿\"", run.Output);
		// After the filter switches to 地标, the entry with the long name has moved its first scroll
		// value from 0 to 1.
		Assert.Contains("Name [ScrollRect, TextScroll] scroll=1,1\n  Title [Text, ContentSizeFitter, TranslationText] \"山洞洞口\"", run.Output);
		// The alpha values of the 官网 label in print order: partway in, then 1, then 0 once the
		// hover moved on.
		var label = run.Output.Split('\n').Where(l => l.StartsWith("Text [Text, TranslationText, CanvasGroup] \"官网\"")).Select(l => l.Split("alpha=")[1]).ToArray();
		Assert.True(float.Parse(label[0], CultureInfo.InvariantCulture) is > 0 and < 1);
		Assert.Equal(new[] { "1", "0" }, label.Skip(1));
		// Tab moves focus from the account field to the password field and back.
		Assert.Contains("密码 [InputField] focused", run.Output);
		Assert.Contains("账号 [InputField] focused", run.Output);
		Assert.Contains("ClickedNull(Clone) [ClickedNull, SpriteRenderer]", run.Output);
		// The ripple from clicking the map exists at first and is gone after four seconds, so the
		// last line naming it is the lookup error.
		Assert.Equal("error: no object at ClickedNull(Clone)", run.Output.Split('\n').Last(l => l.Contains("ClickedNull")));
	}
}
