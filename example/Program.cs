using System;

/// <summary>
/// The program's start. It plays Unity's part: each scene is built in code from the project's own
/// classes, run for some frames through the stand-in, and what happened is printed.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "";
        string[] sceneArgs = args.Length > 0 ? args[1..] : args;
        switch (scene)
        {
            case "loading":
                return BusScenes.Loading(sceneArgs);
            case "level":
                return BusScenes.Level(sceneArgs);
            case "traffic":
                return BusScenes.Traffic(sceneArgs);
            case "sky":
                return SkyScene.Run(sceneArgs);
            default:
                Console.Error.WriteLine("usage: dotnet run --project example -- SCENE ARGS");
                Console.Error.WriteLine("  loading WIDTH HEIGHT");
                Console.Error.WriteLine("  level N");
                Console.Error.WriteLine("  traffic");
                Console.Error.WriteLine("  sky LOCALTIME LATITUDE LONGITUDE TIMEZONE [editor]");
                return 2;
        }
    }
}
