// The start: opens the game's scene, then reads commands from standard input, one a line, and
// prints the screen after each; end of input or "quit" ends it. The log goes to standard error.
using System;

Game.Open();
Game.Frames(1);
Console.WriteLine(Game.Render());
for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
    Console.WriteLine(Game.Run(line) ? "> " + line + Environment.NewLine + Game.Render() : Game.Usage);
