// The start: builds the game's prefabs and scenes, loads the title screen and reads commands from standard input,
// one a line, printing what the screen would show after each. Usage:
//   dotnet run --project example [-- SEED] [-screen-width W -screen-height H]
using System;
using UnityEngine;

int? seed = args.Length > 0 && int.TryParse(args[0], out int number) ? number : null;
Game.Start(seed);
int width = Array.IndexOf(args, "-screen-width"), height = Array.IndexOf(args, "-screen-height");
if (width >= 0) Screen.width = int.Parse(args[width + 1]);
if (height >= 0) Screen.height = int.Parse(args[height + 1]);
Console.WriteLine(Game.Status());
string line;
while (!Application.quitRequested && (line = Console.ReadLine()) != null)
{
    Game.Command(line);
    Console.WriteLine(Game.Status());
}
