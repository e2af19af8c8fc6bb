// The program that starts the game: it plays the engine's own part (loads scene "logo", runs frames, passes on a
// command as a button would) and reads one command a line on standard input (see README.md).
using System;

public static class Program
{
    public static int Main()
    {
        var host = new GameHost();
        host.Start();
        string line;
        while (!host.Quit && (line = Console.ReadLine()) != null)
        {
            string answer = host.Command(line);
            if (answer != null) Console.WriteLine(answer);
        }
        if (!host.Quit) host.Command("quit");
        return 0;
    }
}
