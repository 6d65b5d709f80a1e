public static class SkyScene
{
    public static int Run(string[] args)
    {
        return 2;
    }
}
