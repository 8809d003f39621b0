// The start: does Unity's part. It builds the scenes that the scripts expect, runs their frames about 30 times
// a second, and takes the user's input from standard input, one command a line (see Player.Do); the end of
// the input ends the run.
//   dotnet run --project Player -- [SCENE] [field=value ...]
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program {
	public static void Main(string[] args) {
		Player.Setup(Environment.CurrentDirectory);
		string scene = args.FirstOrDefault(a => !a.Contains('=')) ?? "PasswordScene";
		Player.Open(scene, args.Where(a => a.Contains('=')).ToArray());
		BlockingCollection<string> lines = new BlockingCollection<string>();
		new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null)
				lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();
		while (!lines.IsCompleted) {
			if (lines.TryTake(out string line, Player.FrameMilliseconds))
				Console.Write(Player.Do(line));
			else
				Host.Frame();
		}
	}
}
