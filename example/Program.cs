// The start: builds the scene, prints what the screen shows, then runs one typed command a line until input ends.
using System;

var scene = new Scene();
Console.WriteLine(scene.View());
for (string line; (line = Console.ReadLine()) != null;)
    Console.WriteLine(scene.Run(line));
