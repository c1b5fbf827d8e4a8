/*
 * Starts the host, then reads standard input one line at a time, runs each command and prints the
 * host's replies. It stops when input ends, quit is given or the engine requests a quit.
 */
using System;
using System.Globalization;
using UnityEngine;

// The player: starts scene 0 and reads one command a line from standard input.
public static class Program {

	public static void Main () {
		Host.Start ();
		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine ()) != null) {
			string[] words = line.Trim ().Split (new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			// rest is the trimmed line without its first word, the whole argument for click, look
			// and a named tap.
			string rest = line.Trim ().Substring (words [0].Length).Trim ();
			// A bad number or a missing word only prints a message, and the loop goes on to the
			// next line.
			try {
				Run (words, rest);
			} catch (FormatException) {
				Console.WriteLine ("bad number in: " + line);
			} catch (IndexOutOfRangeException) {
				Console.WriteLine ("missing argument in: " + line);
			}
			if (words [0] == "quit") break;
		}
	}

	static float F (string s) {
		return float.Parse (s, CultureInfo.InvariantCulture);
	}

	static void Run (string[] w, string rest) {
		switch (w [0]) {
		case "wait": Host.Wait (F (w [1]), true); break;
		case "click": Console.WriteLine (Host.Click (rest)); break;
		case "tap":
			float x;
			// tap with exactly two numbers taps that point, so tap 100 200 is (100, 200); anything
			// else is passed on as text.
			if (w.Length == 3 && float.TryParse (w [1], NumberStyles.Float, CultureInfo.InvariantCulture, out x))
				Console.WriteLine (Host.Tap (new Vector2 (x, F (w [2]))));
			else
				Console.WriteLine (Host.Tap (rest));
			break;
		case "key": Console.WriteLine (Host.Key (w [1])); break;
		case "focus": Host.Send ("OnApplicationFocus", w [1] == "on"); break;
		case "pause": Host.Send ("OnApplicationPause", w [1] == "on"); break;
		case "screen": Host.SetScreen ((int)F (w [1]), (int)F (w [2]), w.Length > 3 ? F (w [3]) : 0); break;
		case "look": Console.Write (Host.Look (rest)); break;
		case "quit": break;
		default: Console.WriteLine ("unknown command: " + w [0]); break;
		}
	}
}
