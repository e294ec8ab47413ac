/*
 * Console command that reports the local player's class when given no argument, or parses one,
 * assigns it through GestorClases and reports the result.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using UnityEngine;
using Jotunn.Entities;
using JuramentoDioses.Clases;

namespace JuramentoDioses.Comandos
{
    /// <summary>Muestra o cambia la clase del personaje.</summary>
    class ComandoClase : ConsoleCommand
    {
        public override string Name => "juramento_clase";
        public override string Help => "Muestra o cambia tu clase: juramento_clase [thor|skadi|freyja|surtr|odin|loki|njord|ninguna]";
        public override bool IsCheat => true;

        public override void Run(string[] args)
        {
            Player jugador = Player.m_localPlayer;
            if (jugador == null)
            {
                Escribir("Entra en un mundo primero.");
                return;
            }

            // With no argument nothing changes; a player without a class gets null from
            // CatalogoClases.Obtener and sees "ninguna".
            if (args.Length == 0)
            {
                ClaseDios actual = GestorClases.Obtener(jugador);
                DefinicionClase def = CatalogoClases.Obtener(actual);
                Escribir(def != null ? $"Clase actual: {def.NombreClase} ({def.Dios})" : "Clase actual: ninguna");
                return;
            }

            // Parsing also accepts aliases such as "odín" or "njordr" that the completion list
            // doesn't offer.
            if (!CatalogoClases.TryParse(args[0], out ClaseDios nueva))
            {
                Escribir($"Clase desconocida: '{args[0]}'. Usa thor, skadi, freyja, surtr, odin, loki, njord o ninguna.");
                return;
            }

            // Assigning the class the player already has fires no ClaseCambiada event.
            GestorClases.Asignar(jugador, nueva);
            DefinicionClase definicion = CatalogoClases.Obtener(nueva);
            // Ninguna has no catalogue entry, so a null definition means the class was cleared.
            Escribir(definicion != null ? $"Ahora eres {definicion.NombreClase} ({definicion.Dios})." : "Ya no tienes clase.");
        }

        public override List<string> CommandOptionList()
        {
            // Suggestions for the first argument in Jotunn's command completion.
            return new List<string> { "thor", "skadi", "freyja", "surtr", "odin", "loki", "njord", "ninguna" };
        }

        private static void Escribir(string texto) => Console.instance.Print(texto);
    }
}
