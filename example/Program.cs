// Host example: builds the bakery scene, then plays one command a line from standard input and
// prints what the screen shows after each (see README.md for the commands).
using System;

BakeryScene scene = new BakeryScene();
Console.WriteLine(BakeryScene.Legend);
Console.Write(scene.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    if (Console.IsInputRedirected)
    {
        Console.WriteLine("> " + line);
    }
    Console.Write(scene.Run(line));
}
