// The start of the program: it does the host's part that Unity would do. It builds the first scene that
// APP_SETTINGS names, steps the frame loop and reads one command a line from standard input:
//   tap <path | x y>                 press and release on an object (by its path) or at a screen point
//   drag <path | x y> <path | x y> [steps]  press, move to the point (or object) in steps, release
//   pinch <x y> <from> <to> [steps]  two fingers, their distance going from one value to another
//   js <message>                     the page in the in-app browser sends the game a message
//   type <text> | done | cancel      the on-screen keyboard
//   key <Escape|Return|...>          a key for this frame (Escape is Android's back key)
//   pause                            the app goes to the background and comes back
//   wait <seconds>                   run frames
//   show [path]                      the scene's objects, or one object with its components' fields
//   quit
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Host.Start();
		string line;
		Console.Write("> ");
		while ((line = Console.ReadLine()) != null)
		{
			if (!Host.Execute(line)) break;
			Console.Write("> ");
		}
		Engine.Quit();
	}
}
