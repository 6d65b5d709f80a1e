using System;

// The program's start: it plays Unity's part for the scenes of the two parts.
public static class Program
{
    public static int Main(string[] args)
    {
        Console.Error.WriteLine("usage: dotnet run --project example -- SCENE ARGS");
        return 2;
    }
}
