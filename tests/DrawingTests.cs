// Route drawing: canvases in the drawing panel, lines drawn with Alt+click over the map and a POI, their editing
// through the handles, the drawing file read at the start and written on completion, import through the file
// dialog; and the branches under them (a double click on the first segment, deleting the last points, no canvas).
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Servers;
using Xunit;

/// <summary>
/// Each test gets its own data path, seeded with a drawing file where the test needs one.
/// </summary>
public class DrawingTests : IDisposable
{
	readonly LocalServer server = new LocalServer(Path.Combine(AppContext.BaseDirectory, "data"));
	readonly string web;
	/// <summary>
	/// Entry addresses canvas entries in the drawing panel, Curve the drawn lines under the canvas
	/// 新的画布 in the map.
	/// </summary>
	const string Entry = "Canvas/绘制/Content/画布(Clone)", Curve = "Map/画布/新的画布/DrawCurve(Clone)";
	/// <summary>
	/// Waits, with a limit of 60, for the add-canvas button, then opens the drawing panel.
	/// </summary>
	static readonly string[] Started = { "until Canvas/绘制/Content/AddNewDraw(Clone) 60", "wait 3", "click Canvas/打开绘制" };
	/// <summary>The first canvas selected, edit mode on and the panel closed (Esc) to draw on the map.</summary>
	static readonly string[] Editing = Started.Concat(new[] { "click " + Entry, "click Canvas/绘制/编辑模式", "key Escape", "wait 0.5" }).ToArray();
	/// <summary>A line of two sections, A (0, 0) → B (1000, 0) bent by its control (0, 500), and B → C (2000, 0).</summary>
	const string Line = "{\"lineName\":\"路线\",\"curve_poi\":[{\"x\":0,\"y\":0,\"z\":0},{\"x\":0,\"y\":500,\"z\":0},{\"x\":1000,\"y\":0,\"z\":0},{\"x\":1000,\"y\":500,\"z\":0},"
		+ "{\"x\":1000,\"y\":0,\"z\":0},{\"x\":1000,\"y\":-500,\"z\":0},{\"x\":2000,\"y\":0,\"z\":0},{\"x\":1500,\"y\":0,\"z\":0}]}";

	public DrawingTests() { web = "http://127.0.0.1:" + server.Start(0); }
	public void Dispose() => server.Stop();

	/// <summary>A data path whose drawing file holds one canvas "新的画布" with these lines.</summary>
	static string Seeded(params string[] lines)
	{
		string path = PlayerRun.NewDataPath();
		Directory.CreateDirectory(Path.Combine(path, "Resources"));
		// The lines are inserted as raw text, so a test can also write unreadable JSON.
		File.WriteAllText(Path.Combine(path, "Resources/DrawCurve.json"), "[{\"curveName\":\"新的画布\",\"curve_list\":[" + string.Join(",", lines) + "]}]");
		return path;
	}

	static string Saved(string path) => File.ReadAllText(Path.Combine(path, "Resources/DrawCurve.json"));

	/// <summary>The anchors (square handles) in a tree, by world position.</summary>
	static string[] Anchors(string tree) => Regex.Matches(tree, @"AnchorPoint\(Clone\) .* pos=\(([^)]*)\)").Select(m => m.Groups[1].Value).ToArray();

	/// <summary>
	/// Output pieces are separated by lines holding only "ok"; the last piece is the output of the
	/// last command.
	/// </summary>
	static string LastTree(PlayerRun run) => Regex.Split(run.Output, "^ok$", RegexOptions.Multiline)[^1];

	[Fact]
	public void CanvasesAreAddedShownOneAtATimeAndDeletedOverAnUnreadableFile()
	{
		// "{" makes the seeded file unreadable; the run still adds, selects and deletes canvases.
		string path = Seeded("{");
		PlayerRun run = PlayerRun.Start(path, web, Started.Concat(new[] { "click Canvas/绘制/Content/AddNewDraw(Clone)", "click Canvas/绘制/Content/AddNewDraw(Clone)",
			"click " + Entry + "#0", "click " + Entry + "#1", "tree Map/画布", "click " + Entry + "#0/删除", "wait 0.3", "tree Canvas/绘制/Content" }).ToArray());
		string[] parts = Regex.Split(run.Output, "^ok$", RegexOptions.Multiline);
		// The two added canvases: only the one selected last sits at z 0, the other at z 1000.
		Assert.Contains("画布 pos=(0, 0, 0)\n  新的画布 pos=(0, 0, 1000)\n  新的画布 pos=(0, 0, 0)\n", parts[^2]);
		Assert.Single(Regex.Matches(parts[^1], "画布\\(Clone\\)"));
		// One canvas with an empty curve_list is saved: the unreadable content is not kept and the
		// deleted canvas is not written.
		Assert.Equal("[{\"curveName\":\"新的画布\",\"curve_list\":[]}]", Saved(path));
	}

	[Fact]
	public void ALineIsDrawnOverTheMapAndAPoiAndSavedWhenComplete()
	{
		string path = PlayerRun.NewDataPath();
		// With Alt held, clicks at screen points over the map and one on the first POI add points;
		// Return completes the line.
		PlayerRun run = PlayerRun.Start(path, web, "until Canvas/筛选/物品/筛选项(Clone) 90", "wait 8", "click Canvas/筛选/物品/筛选项(Clone)", "wait 1",
			"click Canvas/打开绘制", "click Canvas/绘制/Content/AddNewDraw(Clone)", "click " + Entry, "click Canvas/绘制/编辑模式", "key Escape", "wait 0.5",
			"hold LeftAlt", "clickat 400 300 Canvas/点击地图", "clickat 800 800 Canvas/点击地图", "click POICanvasSP(Clone)/PointSP(Clone)#0",
			"clickat 1500 500 Canvas/点击地图", "release LeftAlt", "key Return", "wait 0.3", "tree Map/画布");
		string[] anchors = Anchors(LastTree(run));
		Assert.Equal(4, anchors.Length);
		Assert.Equal("-63, -13, 0", anchors[2]);
		// Four anchors make three sections and six section ends, each stored as anchor plus
		// control: 6 × 2 = 12 points.
		Assert.Equal(12, Regex.Matches(Saved(path), "\"x\"").Count);
		Assert.Contains("{\"x\":-63.0,\"y\":-13.0,\"z\":0.0}", Saved(path));
	}

	[Fact]
	public void APointIsInsertedDraggedDeletedAndAHandleStraightened()
	{
		string path = Seeded(Line);
		// With Ctrl held, three clicks on anchor #1 insert a point; the new #1 is dragged onto A's
		// control, deleted with a right click, and A's control is right-clicked.
		PlayerRun run = PlayerRun.Start(path, web, Editing.Concat(new[] { "hold LeftControl", "click " + Curve + "/AnchorPoint(Clone)#1",
			"click " + Curve + "/AnchorPoint(Clone)#1", "click " + Curve + "/AnchorPoint(Clone)#1", "wait 0.3", "tree " + Curve,
			"drag " + Curve + "/AnchorPoint(Clone)#1 " + Curve + "/AnchorPoint(Clone)#0/ControlPoint(Clone)", "tree " + Curve,
			"rclick " + Curve + "/AnchorPoint(Clone)#1", "rclick " + Curve + "/AnchorPoint(Clone)#0/ControlPoint(Clone)", "key Return", "wait 0.3", "tree " + Curve }).ToArray());
		// Only pieces with pos= are trees; the plain "ok" pieces are dropped.
		string[] trees = Regex.Split(run.Output, "^ok$", RegexOptions.Multiline).Where(p => p.Contains("pos=")).ToArray();
		Assert.Equal(4, Anchors(trees[0]).Length);
		// The dragged anchor now sits where A's control was, (0, 500, 0).
		Assert.Equal("0, 500, 0", Anchors(trees[1])[1]);
		Assert.Equal(new[] { "0, 0, 0", "1000, 0, 0", "2000, 0, 0" }, Anchors(trees[2]));
		// After the right click A's control lies on the line to B, at 250, a quarter of the 1000
		// between them.
		Assert.Contains("AnchorPoint(Clone) [Image, CurvePointControl] sprite=AnchorPoint pos=(0, 0, 0)\n    ControlPoint(Clone) [Image, CurvePointControl] sprite=ControlPoint pos=(250, 0, 0)", trees[2]);
		Assert.StartsWith("[{\"curveName\":\"新的画布\",\"curve_list\":[{\"lineName\":\"路线\",\"curve_poi\":[{\"x\":0.0,\"y\":0.0,\"z\":0.0},{\"x\":250.0,\"y\":0.0,\"z\":0.0},", Saved(path));
		Assert.DoesNotContain("Exception", run.Log);
	}

	[Fact]
	public void TheDrawingFileIsReadAtTheStartAndItsLinesAreSelectableOnceTheCanvasIsShown()
	{
		string path = Seeded(Line);
		// The Map/画布 tree is printed before the panel is opened, showing what was read from the
		// drawing file.
		string[] start = { "until Canvas/绘制/Content/AddNewDraw(Clone) 60", "wait 3", "tree Map/画布" };
		// Skip(2) drops the wait commands of Started, which start already holds.
		PlayerRun run = PlayerRun.Start(path, web, start.Concat(Editing.Skip(2)).Concat(new[] { "click " + Curve + "/AnchorPoint(Clone)#2", "tree Canvas/编辑", "key Return", "wait 0.3" }).ToArray());
		string[] parts = Regex.Split(run.Output, "^ok$", RegexOptions.Multiline);
		// Read but not yet shown, the canvas and its anchors sit at z 1000.
		Assert.Equal(new[] { "0, 0, 1000", "1000, 0, 1000", "2000, 0, 1000" }, Anchors(parts[1]));
		Assert.Contains("  新的画布 pos=(0, 0, 1000)\n", parts[1]);
		Assert.Contains("完成 [Button, Image]", parts[^2]);
		// The saved text is Line with every whole number written as a float: ":0," and ":0}" gain
		// ".0", and "00," covers 1000, 500, -500 and 1500.
		Assert.Equal("[{\"curveName\":\"新的画布\",\"curve_list\":[" + Line.Replace(":0,", ":0.0,").Replace(":0}", ":0.0}").Replace("00,", "00.0,") + "]}]", Saved(path));
	}

	[Fact]
	public void ACanvasFileIsImportedThroughTheFileDialog()
	{
		string path = PlayerRun.NewDataPath(), file = Path.Combine(path, "canvas.json");
		File.WriteAllText(file, "{\"curveName\":\"导入的画布\",\"curve_list\":[" + Line + "]}");
		// Environment variables are process-wide, so the path is cleared in finally even if the
		// run throws.
		Environment.SetEnvironmentVariable("UNITY_FILE_DIALOG_PATH", file);
		PlayerRun run;
		try { run = PlayerRun.Start(path, web, Started.Concat(new[] { "click Canvas/绘制/导入", "wait 0.3", "tree Canvas/绘制/Content", "tree Map/画布" }).ToArray()); }
		finally { Environment.SetEnvironmentVariable("UNITY_FILE_DIALOG_PATH", null); }
		Assert.Contains("画布(Clone) [Button, Image, DrawCanvas]\n    Name [Text] \"导入的画布\"", run.Output);
		// The imported canvas is not selected, so its anchors sit at z 1000.
		Assert.Equal(new[] { "0, 0, 1000", "1000, 0, 1000", "2000, 0, 1000" }, Anchors(run.Output));
		Assert.Contains("\"curveName\":\"导入的画布\"", Saved(path));
	}

	[Fact]
	public void ADoubleClickOnTheFirstSegmentInsertsAPoint()
	{
		// Three clicks on anchor #0 without Ctrl are expected to insert a point on the first
		// segment, giving four anchors.
		PlayerRun run = PlayerRun.Start(Seeded(Line), web, Editing.Concat(new[] { "click " + Curve + "/AnchorPoint(Clone)#0",
			"click " + Curve + "/AnchorPoint(Clone)#0", "click " + Curve + "/AnchorPoint(Clone)#0", "wait 0.3", "tree " + Curve }).ToArray());
		Assert.Equal(4, Anchors(LastTree(run)).Length);
		Assert.DoesNotContain("Exception", run.Log);
	}

	[Fact]
	public void DeletingTheLastPointsOrTheSelectedLineRemovesTheLineFromTheFile()
	{
		// The first line keeps only A with its control and B with its control, one section; the
		// second line is the full Line.
		string path = Seeded(Line.Replace(",{\"x\":1000,\"y\":0,\"z\":0},{\"x\":1000,\"y\":-500,\"z\":0},{\"x\":2000,\"y\":0,\"z\":0},{\"x\":1500,\"y\":0,\"z\":0}", ""), Line);
		// The second line is selected through its C and deleted with 删除; then, with Ctrl, B of the
		// first line is right-clicked away, and finally its last anchor.
		PlayerRun run = PlayerRun.Start(path, web, Editing.Concat(new[] { "click " + Curve + "#1/AnchorPoint(Clone)#2", "click Canvas/编辑/删除", "hold LeftControl",
			"rclick " + Curve + "#0/AnchorPoint(Clone)#1", "wait 0.3", "tree " + Curve, "rclick " + Curve + "/AnchorPoint(Clone)", "wait 0.3", "tree Map/画布" }).ToArray());
		string[] parts = Regex.Split(run.Output, "^ok$", RegexOptions.Multiline);
		// After B is deleted only A is left.
		Assert.Equal(new[] { "0, 0, 0" }, Anchors(parts[^2]));
		// Once its last point is deleted the line is gone from the map.
		Assert.DoesNotContain("DrawCurve", parts[^1]);
		Assert.Equal("[{\"curveName\":\"新的画布\",\"curve_list\":[]}]", Saved(path));
	}

	[Fact]
	public void EditModeAsksForACanvasFirst()
	{
		PlayerRun run = PlayerRun.Start(PlayerRun.NewDataPath(), web, Started.Concat(new[] { "click Canvas/绘制/编辑模式", "tree Tips(Clone)", "tree Canvas/绘制/编辑模式" }).ToArray());
		Assert.Contains("\"请先选择画布！\"", run.Output);
		// Without a canvas, edit mode stays off and a tip asks for a canvas.
		Assert.Contains("sprite=edit_off", run.Output);
	}
}
