// The filter panel and the markers: an entry shows its item's POIs (pool, position, icon) and a chip, the
// second list with select-all, the found count, and the branches under them (a POI shared by two items,
// the placeholder icon, island forms).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Servers;
using Xunit;

public class MarkerTests : IDisposable
{
	readonly LocalServer server = new LocalServer(Path.Combine(AppContext.BaseDirectory, "data"));
	readonly string web;
	const string Entry = "Canvas/筛选/物品/筛选项(Clone)", Bx = "Canvas/筛选/宝箱", Chip = "Canvas/选中/Content/选中物品(Clone)";
	/// <summary>
	/// Every run first waits for the entries and then 8 more seconds before the test's own
	/// commands.
	/// </summary>
	static readonly string[] Loaded = { "until " + Entry + " 90", "wait 8" };

	public MarkerTests() { web = "http://127.0.0.1:" + server.Start(0); }
	public void Dispose() => server.Stop();

	static PlayerRun Run(string path, string web, params string[] commands) => PlayerRun.Start(path, web, Loaded.Concat(commands).ToArray());

	/// <summary>What each command printed: the part of the output after the n-th "ok" (the first is the start's "until").</summary>
	static string[] Parts(PlayerRun run) => Regex.Split(run.Output, "^ok$", RegexOptions.Multiline);

	/// <summary>The markers on the map (z 0) in a tree: position "x, y" -> (icon, alpha), in ordinal order of position.</summary>
	static SortedDictionary<string, (string icon, string alpha)> Markers(string tree) =>
		new SortedDictionary<string, (string, string)>(Regex.Matches(tree, @"PointSP\(Clone\) .* sprite=(\S+) a=(\S+) pos=\(([^)]*), 0\)", RegexOptions.Multiline)
			.ToDictionary(m => m.Groups[3].Value, m => (m.Groups[1].Value, m.Groups[2].Value)), StringComparer.Ordinal);

	/// <summary>
	/// Finds the chip whose Name line, five lines below its Icon line, has the given text and
	/// returns the Icon sprite; a failed Match yields an empty string.
	/// </summary>
	static string ChipIcon(string tree, string name) =>
		Regex.Match(tree, @"选中物品\(Clone\) .*\n\s+Icon \[Image\] sprite=(\S+)\n(.*\n){3}.*\n.*Name \[Text, TranslationText\] """ + name + "\"").Groups[1].Value;

	[Fact]
	public void AnEntryShowsItsItemsMarkersWithItsIconAndAChipAndHidesThemOnASecondClick()
	{
		// Clicks the iron ore entry twice, printing the whole tree after each click.
		PlayerRun run = Run(PlayerRun.NewDataPath(), web, "click " + Entry, "wait 1", "tree", "click " + Entry, "wait 1", "tree");
		string[] parts = Parts(run);
		// The last two parts are the trees after the first and the second click.
		string shown = parts[^2], hidden = parts[^1];
		string icon = ChipIcon(shown, "铁矿");
		// A downloaded icon shows up as a sprite name starting with #; the placeholder case below
		// reads -1(Clone) instead.
		Assert.StartsWith("#", icon);
		// The three iron ore markers in ordinal order: '-' sorts before digits, so negative x
		// comes first.
		Assert.Equal(new[] { "-26, -66", "-63, -13", "11, 41" }, Markers(shown).Keys);
		Assert.All(Markers(shown).Values, m => Assert.Equal((icon, "1"), m));
		// The second click removes both the markers and the chip.
		Assert.Empty(Markers(hidden));
		Assert.DoesNotContain("选中物品(Clone)", hidden);
		Assert.DoesNotContain("Exception", run.Log);
	}

	[Fact]
	public void TheSecondListSwitchesPerAreaAndSelectAllGoesFromNoneToHalfToAll()
	{
		// Opens the second list on MD, switches to LY and back, then picks one entry and presses
		// select-all twice.
		PlayerRun run = Run(PlayerRun.NewDataPath(), web, "click " + Bx, "wait 0.5", "tree " + Bx,
			"click Canvas/地区/列表/LY", "wait 2", "tree " + Bx, "click Canvas/地区/列表/MD", "wait 2", "tree " + Bx,
			"click " + Bx, "wait 0.5", "click " + Bx + "/Content/筛选项(Clone)#0", "tree " + Bx,
			"click " + Bx + "/全选", "tree " + Bx, "click " + Bx + "/全选", "tree " + Bx);
		string[] parts = Parts(run);
		// Joins every Title text of a tree with commas.
		string Titles(string tree) => string.Join(",", Regex.Matches(tree, "Title \\[.*\\] \"(.*)\"").Select(m => m.Groups[1].Value));
		// The list follows the area: 解谜机关 on MD, 普通宝箱 on LY, 解谜机关 again back on MD.
		Assert.Equal("解谜机关", Titles(parts[2]));
		Assert.Equal("普通宝箱", Titles(parts[3]));
		Assert.Equal("解谜机关", Titles(parts[4]));
		Assert.Equal("普通宝箱,精致宝箱", Titles(parts[6]));
		// One of two entries picked gives select_half; select-all then marks both, and pressing it
		// again clears them.
		Assert.Contains("sprite=select_half", parts[6]);
		Assert.Contains("sprite=select_all", parts[7]);
		Assert.Equal(2, Regex.Matches(parts[7], "sprite=item_selected").Count);
		Assert.Contains("sprite=select_not", parts[8]);
		Assert.DoesNotContain("sprite=item_selected", parts[8]);
	}

	[Fact]
	public void AnEntryCountsTheFoundPointsOfItsItem()
	{
		string path = PlayerRun.NewDataPath();
		Directory.CreateDirectory(Path.Combine(path, "Resources"));
		// Written before the start, so the program finds this list of ids in its data path.
		File.WriteAllText(Path.Combine(path, "Resources/item_selected.json"), "[\"1001\", \"1002\"]");
		PlayerRun run = Run(path, web, "tree Canvas/筛选/物品");
		// The iron ore entry reads 3/4 and the reset button is fully visible.
		Assert.Contains("Title [Text, ContentSizeFitter, TranslationText] \"铁矿\"\n    Index [Text] \"3/4\"", run.Output);
		Assert.Contains("重置 [Button, Image, CanvasGroup] alpha=1", run.Output);
	}

	[Fact]
	public void APoiSharedByTwoShownItemsCarriesBothIconsAndStaysUntilBothAreHiddenOrAllCleared()
	{
		// Shows a chest item and an item from the second list together, then clicks the second
		// chip, then 清空.
		PlayerRun run = Run(PlayerRun.NewDataPath(), web, "click Canvas/筛选/类型/宝箱", "click " + Entry + "#0", "click " + Bx, "wait 0.5",
			"click " + Bx + "/Content/筛选项(Clone)", "wait 1", "tree", "click " + Chip + "#1", "wait 1", "tree", "click Canvas/选中/清空", "wait 1", "tree");
		string[] parts = Parts(run);
		string both = parts[^3], chestOnly = parts[^2], none = parts[^1];
		string chest = ChipIcon(both, "普通宝箱"), puzzle = ChipIcon(both, "解谜机关");
		Assert.NotEqual(chest, puzzle);
		// The POI at (70, -10) belongs to both items: its own sprite has the chest icon and its
		// Inside child the puzzle icon.
		Assert.Matches(@"sprite=" + chest + @" a=\S+ pos=\(70, -10, 0\)[^\n]*\n\s+Inside \[SpriteRenderer\] sprite=" + puzzle, both);
		// Five markers with both items shown; after the chip click only 33, 43 and 70, -10 remain,
		// the shared one keeping the chest icon at alpha 1.
		Assert.Equal(new[] { "-108, 70", "-128, -90", "-93, -63", "33, 43", "70, -10" }, Markers(both).Keys);
		Assert.Equal(new[] { "33, 43", "70, -10" }, Markers(chestOnly).Keys);
		Assert.Equal((chest, "1"), Markers(chestOnly)["70, -10"]);
		// 清空 removes every marker and chip.
		Assert.Empty(Markers(none));
		Assert.DoesNotContain("选中物品(Clone)", none);
	}

	[Fact]
	public void AnIconThatCannotBeDownloadedFallsBackToThePlaceholderAndAPositionWithoutACommaToTheOrigin()
	{
		string icons = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data/public_new/icon.json"));
		// The iron icon's address is pointed at an unreachable host and one POI's position loses
		// its comma.
		server.SetFile("icon.json", icons.Replace("assets.map.example/icons/iron.png", "missing.example/iron.png"));
		string pois = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data/public_new/poi.json"));
		server.SetFile("poi.json", pois.Replace("\"position\": \"502,-2124\"", "\"position\": \"502\""));
		PlayerRun run = Run(PlayerRun.NewDataPath(), web, "click " + Entry, "wait 1", "tree");
		string tree = Parts(run)[^1];
		// The chip falls back to -1(Clone) and every marker to poi_default.
		Assert.Equal("-1(Clone)", ChipIcon(tree, "铁矿"));
		Assert.Equal(3, Markers(tree).Count);
		// The POI with the comma-less position is still placed, at -528, -2190, and the conversion
		// failure is logged.
		Assert.Contains("-528, -2190", Markers(tree).Keys);
		Assert.All(Markers(tree).Values, m => Assert.Equal("poi_default", m.icon));
		Assert.Contains("坐标转换失败", run.Log);
		Assert.DoesNotContain("Exception", run.Log);
	}

	[Fact]
	public void IslandPoisOfAnotherFormAreDimmedAndOnesOfAnUnknownIslandAreLeftOut()
	{
		PlayerRun run = Run(PlayerRun.NewDataPath(), web, "click " + Bx, "wait 0.5", "click " + Bx + "/Content/筛选项(Clone)", "wait 1", "tree");
		string tree = Parts(run)[^1];
		var markers = Markers(tree);
		// Four island markers: -108, 70 is dimmed to 0.4 while -128, -90 stays at 1.
		Assert.Equal(new[] { "-108, 70", "-128, -90", "-93, -63", "70, -10" }, markers.Keys);
		Assert.Equal("1", markers["-128, -90"].alpha);
		Assert.Equal("0.4", markers["-108, 70"].alpha);
		Assert.StartsWith("#", ChipIcon(tree, "解谜机关"));
		Assert.DoesNotContain("Exception", run.Log);
	}
}
