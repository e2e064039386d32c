// Starts the game in the engine stand-in and reads commands, one a line, from standard input
// (shared/jobs.md lists them). The end of input quits, as `quit` does.
using System;

var host = new Host();
host.Launch();
Console.WriteLine("Ready. Commands: seed, wait, axis, key escape, tap, joystick, tapmode, toggle, shadows on|off, store, close, buy N, coins, revive, watch, skip, x2, menu, shield, rate, pause, resume, leave, return, show, quit");
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
	string said = host.Do(line);
	if (said != "")
		Console.WriteLine(said.TrimEnd());
}
host.Do("quit");
