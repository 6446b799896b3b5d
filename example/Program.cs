// Starts the game: loads its scene on the stand-in engine and plays it from typed commands.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Commands.RealTime = true;
        Host.Load(GameScene.Build);
        // Runs one second of frames, so the scene's start-up handlers have run before the first
        // screen is printed.
        Commands.Wait(1f);
        Console.WriteLine(Commands.Display());

        string line;
        // The loop ends when the game asks to quit or when input runs out.
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "")
            {
                continue;
            }
            if (!Commands.Run(line))
            {
                Console.WriteLine("commands: click NAME | hold left|right SECONDS | wait SECONDS | back");
                continue;
            }
            // Once a command has led the game to quit, no screen is printed.
            if (!Host.QuitRequested)
            {
                Console.WriteLine(Commands.Display());
            }
        }
        Host.Unload();
    }
}
