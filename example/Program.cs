// The example plays the Unity editor's part: the game's scenes and prefabs, which Unity would load
// from its assets, are built in code (Scenes.cs); then the stand-in engine runs its loop with the
// console as keyboard, mouse and screen.
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Scenes.Register();
		Engine.Run(System.Console.In);
	}
}
