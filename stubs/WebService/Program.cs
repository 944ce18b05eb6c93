// Starts the stand-in for the game's web service: dotnet run --project stubs/WebService [port]
using System;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
        using (var service = GameService.Start(port))
        {
            Console.WriteLine("Game web service stand-in: set WEB_SERVICES_URL=" + service.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
