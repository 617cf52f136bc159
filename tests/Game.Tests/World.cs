using System;
using System.IO;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world with a save folder of its own, with the player's scenes registered.
/// </summary>
public abstract class World : IDisposable
{
    protected readonly string DataFolder;

    /// <summary>A level as the player builds them, with nothing to rescue: only blocks to place.</summary>
    protected const string PlainLevel = "Plain Level";

    protected World()
    {
        DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Driver.Reset(DataFolder);
        Scenes.RegisterAll();
        Driver.RegisterScene(PlainLevel, Scenes.BuildLevel);
    }

    public void Dispose()
    {
        Driver.Reset();
        try { Directory.Delete(DataFolder, true); } catch (IOException) { }
    }
}
