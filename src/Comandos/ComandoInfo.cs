/*
 * Console command that only prints a fixed version and greeting line to the game console.
 */
using System;
using BepInEx;
using UnityEngine;
using Jotunn.Entities;
using JuramentoDioses.Clases;

namespace JuramentoDioses.Comandos
{
    class ComandoInfo : ConsoleCommand
    {
        public override string Name => "juramento_info";
        public override string Help => "Muestra la versión de Gods' Oath.";

        public override void Run(string[] args)
        {
            Console.instance.Print("Gods' Oath v1.2.0 activo. ¡Los dioses te observan!");
        }
    }
}
