using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The example's scene and host, run in a fresh copy of data/ so that data/ is never written.
/// </summary>
public sealed class Game : IDisposable
{
    public readonly string dir = Path.Combine(Path.GetTempPath(), "canyon-" + Guid.NewGuid().ToString("N"));
    public Host host;
    readonly string previous = Directory.GetCurrentDirectory();

    public Game() : this(null) { }

    /// <summary>prepare may change the copied files before the game starts.</summary>
    public Game(Action<string> prepare)
    {
        Directory.CreateDirectory(dir);
        foreach (string f in Directory.GetFiles(DataFolder()))
        {
            File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
        }
        if (prepare != null)
        {
            prepare(dir);
        }
        Directory.SetCurrentDirectory(dir);
        host = new Host();
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public string Run(params string[] commands) { return string.Concat(commands.Select(host.Run)); }

    public string Screen { get { return host.Run("screen"); } }

    public static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

    public static mManager Menu { get { return Find<mManager>("ControlCenter"); } }
    public static CarController Car { get { return Host.ActiveCar.GetComponent<CarController>(); } }

    /// <summary>Starts a race on track (1 to 8) against rival button ufo.</summary>
    public string Start(int track, string ufo)
    {
        return Run("click " + track, "click " + ufo, "click New Game", "frames 2");
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(previous);
        Directory.Delete(dir, true);
    }

    static string DataFolder()
    {
        for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
        {
            if (File.Exists(Path.Combine(d.FullName, "data", "trassa1.tr")))
            {
                return Path.Combine(d.FullName, "data");
            }
        }
        throw new DirectoryNotFoundException("data");
    }
}
