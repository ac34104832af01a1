// Stand-in for the Unity player executable: starts the local server when asked (--with-server[=port]),
// loads scene 0 and runs about 60 frames a second in real time, reading one command a line from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Servers.LocalServer server = null;
		foreach (string arg in args)
			if (arg.StartsWith("--with-server"))
			{
				int port = arg.Contains('=') ? int.Parse(arg.Substring(arg.IndexOf('=') + 1)) : 5080;
				server = new Servers.LocalServer();
				server.GistsFile = System.IO.Path.Combine(server.DataDir, "gists.json");
				port = server.Start(port);
				Environment.SetEnvironmentVariable("UNITY_WEB_BASE", "http://127.0.0.1:" + port);
				Console.WriteLine("server on http://127.0.0.1:" + port);
			}
		var commands = new BlockingCollection<string>();
		var reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) commands.Add(line);
			commands.Add("quit");
		}) { IsBackground = true };
		Host.Start();
		reader.Start();
		var clock = Stopwatch.StartNew();
		double last = 0, resumeAt = 0;
		while (!Engine.quitRequested)
		{
			double now = clock.Elapsed.TotalSeconds;
			Host.Frame((float)Math.Min(now - last, 0.1));
			last = now;
			if (now >= resumeAt && commands.TryTake(out string command))
			{
				try
				{
					string output = Host.Run(command, out float wait);
					if (output != null) Console.WriteLine(output);
					resumeAt = now + wait;
				}
				catch (Exception e) { Console.WriteLine("error: " + e.Message); }
			}
			int sleep = (int)((last + 1.0 / 60 - clock.Elapsed.TotalSeconds) * 1000);
			if (sleep > 0) Thread.Sleep(sleep);
		}
		server?.Stop();
		return 0;
	}
}
