using System;
using System.IO;

/// <summary>
/// Starts the game: runs in the data folder (the argument, or the nearest folder named data that
/// holds the tracks), builds the scene and reads one command a line until quit or the end of input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Directory.SetCurrentDirectory(args.Length > 0 ? args[0] : FindData());
        Host host = new Host();
        string line;
        while (!host.finished && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0)
            {
                Console.Write(host.Run(line));
            }
        }
    }

    static string FindData()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                if (File.Exists(Path.Combine(d.FullName, "data", "trassa1.tr")))
                {
                    return Path.Combine(d.FullName, "data");
                }
            }
        }
        return Directory.GetCurrentDirectory();
    }
}
