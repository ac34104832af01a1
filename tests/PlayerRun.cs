// Runs the program as its start command does (stubs/Player, scene 0 from src/Scenes) in a child process,
// with a fresh or given persistentDataPath, feeding it console commands and keeping what it printed.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

public sealed class PlayerRun
{
	public string Output = "", Log = "";

	public static string Root
	{
		get
		{
			string dir = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "Map.slnx"))) dir = Path.GetDirectoryName(dir);
			return dir;
		}
	}

	public static string NewDataPath() => Directory.CreateTempSubdirectory("map-test").FullName;

	public static PlayerRun Start(string dataPath, string webBase, params string[] commands)
	{
		string config = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
		string player = Path.Combine(Root, "stubs/Player/bin", config, "net10.0/Player.dll");
		var info = new ProcessStartInfo("dotnet", "\"" + player + "\"")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
		};
		info.Environment["UNITY_PERSISTENT_DATA_PATH"] = dataPath;
		info.Environment["UNITY_WEB_BASE"] = webBase;
		var run = new PlayerRun();
		using Process p = Process.Start(info);
		var err = p.StandardError.ReadToEndAsync();
		var output = p.StandardOutput.ReadToEndAsync();
		foreach (string c in commands.Append("quit")) p.StandardInput.WriteLine(c);
		p.StandardInput.Close();
		if (!p.WaitForExit(240_000)) p.Kill(true);
		run.Output = output.Result;
		run.Log = err.Result;
		return run;
	}
}
