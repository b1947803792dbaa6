using System;

/// <summary>
/// The start: builds the game's scene with its save in the folder given (default "save"), then reads
/// the player's commands from standard input, one a line, and prints what each shows.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var scene = GameScene.Build(args.Length > 0 ? args[0] : "save");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.Write(scene.Do(line));
        }
    }
}
