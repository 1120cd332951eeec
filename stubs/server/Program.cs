// Stand-in for the program's backend: runs the server on the address that ValdaTor/ValdaTor.settings.json names.
using ValdaTor.Server;

var app = StandInServer.Create(args.Length > 0 ? args[0] : "http://127.0.0.1:5080");
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("Stand-in server listening on " + app.BaseAddress()));
app.Run();
