// The start: the host's part of the game, on the stand-ins of stubs/. The config folder is the
// first argument, else JURAMENTO_CONFIG, else BepInEx/config under the current folder. Each line
// read from standard input is a host action or a line typed into the game's console.
using System;
using System.IO;

string carpeta = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("JURAMENTO_CONFIG") ?? Path.Combine("BepInEx", "config");
var anfitrion = new Example.Host(carpeta);
string linea;
while ((linea = System.Console.ReadLine()) != null) anfitrion.Run(linea);
