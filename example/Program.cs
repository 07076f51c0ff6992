// Starts the game on the stand-in engine and plays it from typed commands, one a line, printing after each
// what a player would see. PlayerPrefs are kept in playerprefs.txt in the working folder.
using System;
using UnityEngine;

PlayerPrefs.Load("playerprefs.txt");
var scene = new Scene();
Console.Write(scene);
for (string line; (line = Console.ReadLine()) != null;)
{
    scene.Run(line);
    Console.Write(scene);
}
