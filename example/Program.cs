// The start: reads commands from standard input, one a line, and runs the game from the scene "Menu".
using System;

var host = new Host();
string line;
while (!host.Quit && (line = Console.ReadLine()) != null)
{
    if (line.Trim() == "" || line.TrimStart().StartsWith("#")) continue;
    Console.WriteLine("> " + line.Trim());
    try { host.Run(line); }
    catch (Exception e) { Console.WriteLine("command failed: " + e.Message); }
}
