// Stand-in for the phone app's back end, a directions service and a URL shortener:
// `dotnet run --project stubs/Server [--urls X]` listens on http://localhost:5080 unless told otherwise.
using EvnoTor.Routes.Stubs.Server;

int at = Array.IndexOf(args, "--urls");
string urls = args.FirstOrDefault(a => a.StartsWith("--urls="))?["--urls=".Length..]
    ?? (at >= 0 && at + 1 < args.Length ? args[at + 1] : "http://localhost:5080");
StubServer.Start(urls).WaitForShutdown();
