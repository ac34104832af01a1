// Map navigation (zoom by wheel, buttons and slider within the limits, the markers and labels that follow the
// zoom, drag to pan, popups holding the camera) and the area picker (camera flights, lists, map switches with
// each map's own selections, the last area after a restart).
using System;
using System.IO;
using System.Linq;
using Servers;
using Xunit;

public class MapNavigationTests : IDisposable
{
	/// <summary>
	/// Built on the bundled data folder, which this class does not modify.
	/// </summary>
	readonly LocalServer server = new LocalServer(Path.Combine(AppContext.BaseDirectory, "data"));
	readonly string web;
	/// <summary>
	/// Started waits up to 90 for JumpScene to report alpha=0; Entry is the first filter entry,
	/// clicked to show its markers.
	/// </summary>
	const string Started = "until JumpScene 90 alpha=0", Entry = "Canvas/筛选/物品/筛选项(Clone)";

	/// <summary>
	/// xUnit makes a new instance for each test, so each test has its own server, stopped in
	/// Dispose.
	/// </summary>
	public MapNavigationTests() { web = "http://127.0.0.1:" + server.Start(0); }
	public void Dispose() => server.Stop();

	/// <summary>The lines of the output that start (after indentation) with the text, in order.</summary>
	static string[] Lines(PlayerRun run, string start) =>
		run.Output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith(start)).ToArray();

	/// <summary>
	/// Moves the pointer to fromX on row 540, holds the left button across to toX, releases and
	/// prints the camera; Drag(1900, 20) pulls 1880 pixels to the left.
	/// </summary>
	static string[] Drag(int fromX, int toX) =>
		new[] { "mouse " + fromX + " 540", "hold Mouse0", "wait 0.2", "mouse " + toX + " 540", "wait 0.2", "release Mouse0", "wait 1", "tree Main Camera" };

	[Fact]
	public void ZoomByWheelButtonsAndSliderStopsAtTheLimitsMarkersAndLabelsFollowAndDragPansUnlessAPopupIsOpen()
	{
		// Printed after each zoom step: the camera, the MD area label, the MD static points and
		// the POI canvas.
		string[] look = { "tree Main Camera", "tree Map/地区/MD", "tree Map/静态点位/MD", "tree POICanvasSP(Clone)" };
		// Steps in order: one wheel notch at the centre, the zoom-in button, the slider set to 1,
		// then with the account popup open a wheel notch and a drag, and after Escape the same
		// drag.
		PlayerRun run = PlayerRun.Start(PlayerRun.NewDataPath(), web, new[] { Started, "click " + Entry, "wait 1" }.Concat(look)
			.Concat(new[] { "mouse 960 540", "scroll 1", "wait 1" }).Concat(look)
			.Concat(new[] { "click Canvas/缩放/放大", "wait 1" }).Concat(look)
			.Concat(new[] { "set Canvas/缩放 1", "wait 1" }).Concat(look)
			.Concat(new[] { "click Canvas/账号", "wait 1", "mouse 960 540", "scroll 1", "wait 1" }).Concat(Drag(1900, 20))
			.Concat(new[] { "key Escape", "wait 1" }).Concat(Drag(1900, 20)).ToArray());
		Assert.DoesNotContain("Exception", run.Log);
		// Camera sizes in that order: 2048 at start, 1448.2 after the wheel, 724.1 after the
		// button, 4096 at slider 1; with the popup open neither wheel nor drag changes it, and
		// only the drag after Escape moves x from -5 to 6000.
		Assert.Equal(new[] { "2048 pos=(-5, -16, -400)", "1448.2 pos=(-5, -16, -400)", "724.1 pos=(-5, -16, -400)", "4096 pos=(-5, -16, -400)",
				"4096 pos=(-5, -16, -400)", "4096 pos=(6000, -16, -400)" },
			Lines(run, "Main Camera").Select(l => l.Substring(l.IndexOf("size=") + 5)));
		// Keeping every third PointSP line leaves one marker scale per look; it follows the camera
		// size, 3.50 at 2048 and 7.00 at 4096.
		Assert.Equal(new[] { "(3.50, 3.50, 1.00)", "(2.47, 2.47, 1.00)", "(1.24, 1.24, 1.00)", "(7.00, 7.00, 1.00)" },
			Lines(run, "PointSP(Clone)").Where((l, i) => i % 3 == 0).Select(l => l.Substring(l.IndexOf("scale=") + 6)));
		// The area name's scale also changes with the zoom, but not in proportion: 4.93 at 2048
		// and 15.37 at 4096.
		Assert.Equal(new[] { "\"蒙德\" scale=(4.93, 4.93, 1.00)", "\"蒙德\" scale=(3.29, 3.29, 1.00)", "\"蒙德\" scale=(1.89, 1.89, 1.00)", "\"蒙德\" scale=(15.37, 15.37, 1.00)" },
			Lines(run, "名称").Select(l => l.Substring(l.IndexOf('"')).Replace(" pos=(-5, -16, 0)", "")));
		// The Outside sprite is shown (a=1) at marker scale 3.50 and hidden (a=0) at 7.00.
		Assert.Matches(@"Changesize\] .* scale=\(3\.50, 3\.50, 1\.00\)\n  Outside \[SpriteRenderer\] sprite=static a=1 ", run.Output);
		Assert.Matches(@"Changesize\] .* scale=\(7\.00, 7\.00, 1\.00\)\n  Outside \[SpriteRenderer\] sprite=static a=0 ", run.Output);
	}

	[Fact]
	public void AnAreaOfTheSameMapMovesCameraAndListsAnotherMapSwapsTheSelectionsAndBringsThemBack()
	{
		string path = PlayerRun.NewDataPath();
		// Clicks LY on the same map, then YXG on another map, selects a chest there and goes back
		// to MD.
		PlayerRun run = PlayerRun.Start(path, web, Started, "tree Canvas/地区/列表/LY", "click " + Entry, "wait 1",
			"click Canvas/地区/列表/LY", "wait 2", "tree Main Camera", "tree Canvas/筛选/物品", "tree Canvas/选中/Content",
			"click Canvas/地区/列表/YXG", "wait 3", "tree Main Camera", "tree Map", "tree Canvas/选中/Content",
			"click Canvas/筛选/类型/宝箱", "wait 1", "click " + Entry, "wait 1",
			"click Canvas/地区/列表/MD", "wait 3", "tree Map", "tree Canvas/选中/Content");
		Assert.DoesNotContain("Exception", run.Log);
		Assert.Contains("LY [Button, Image]\n  Text [Text, TranslationText] \"璃月\"", run.Output);
		// LY moves the camera to (318, -198) and YXG to (21, -33).
		Assert.Equal(new[] { "pos=(318, -198, -400)", "pos=(21, -33, -400)" }, Lines(run, "Main Camera").Select(l => l.Substring(l.IndexOf("pos="))));
		Assert.Equal(new[] { "Index [Text] \"0/3\"" }, Lines(run, "Index"));
		// The map not shown is pushed to z 1000: after YXG 提瓦特大陆 is at 1000 and 渊下宫 at 0, after MD
		// the other way round.
		Assert.Equal(new[] { "提瓦特大陆 pos=(0, 0, 1000)", "提瓦特大陆 pos=(0, 0, 0)", "渊下宫 pos=(0, 0, 0)", "渊下宫 pos=(0, 0, 1000)" }, Lines(run, "提瓦特大陆").Concat(Lines(run, "渊下宫")));
		// Only the 蒙德 iron ore chip appears, after LY and again after returning to MD; the chest
		// chosen on YXG is not shown on MD.
		Assert.Equal(new[] { "Area [Text, TranslationText] \"(蒙德)\"", "Area [Text, TranslationText] \"(蒙德)\"" }, Lines(run, "Area ["));
		// The chip list printed right after the switch to YXG is empty.
		Assert.Contains("\nContent\n\n", run.Output);
		Assert.Contains("\"Area\":\"MD\"", File.ReadAllText(Path.Combine(path, "PlayerPrefs.json")));
	}

	[Fact]
	public void AfterARestartTheLastAreaAndEachMapsSelectionsReturn()
	{
		string path = PlayerRun.NewDataPath();
		// First run: iron ore on MD, then a chest on YXG, which is left as the last area.
		PlayerRun.Start(path, web, Started, "click " + Entry, "wait 1", "click Canvas/地区/列表/YXG", "wait 3",
			"click Canvas/筛选/类型/宝箱", "wait 1", "click " + Entry, "wait 1");
		PlayerRun run = PlayerRun.Start(path, web, Started, "tree Main Camera", "tree Canvas/选中/Content",
			"click Canvas/地区/列表/MD", "wait 3", "tree Main Camera", "tree Canvas/选中/Content");
		Assert.DoesNotContain("Exception", run.Log);
		// The restart opens at YXG's camera position; switching to MD brings back the starting
		// (-5, -16).
		Assert.Equal(new[] { "pos=(21, -33, -400)", "pos=(-5, -16, -400)" }, Lines(run, "Main Camera").Select(l => l.Substring(l.IndexOf("pos="))));
		// Each map's own chip: the chest on YXG at start, iron ore after MD.
		Assert.Equal(new[] { "Name [Text, TranslationText] \"普通宝箱\"", "Name [Text, TranslationText] \"铁矿\"" }, Lines(run, "Name ["));
	}
}
