using System;
using BepInEx;
using UnityEngine;
using Jotunn.Entities;
using JuramentoDioses.Clases;

namespace JuramentoDioses.Comandos
{
    /// <summary>
    /// Informe de diagnóstico: lista todas las armas cargadas por tipo y marca qué clase de dios puede
    /// usar cada una. Útil para ver qué añaden otros mods. Solo imprime; no cambia nada.
    /// </summary>
    class ComandoArmas : ConsoleCommand
    {
        public override string Name => "juramento_armas";
        public override string Help => "Lista las armas cargadas por tipo y con qué clase sirven (añade 'todo' para verlas todas).";

        public override void Run(string[] args)
        {
            bool todo = args.Length > 0 && args[0].ToLowerInvariant() == "todo";
            // Blank lines in the report are skipped for the console, but the log gets the report
            // unchanged.
            string informe = InformeArmas.Generar(todo);
            // Consola del juego
            foreach (var linea in informe.Split('\n'))
                if (!string.IsNullOrWhiteSpace(linea)) Console.instance.Print(linea);
            // Además al log, porque el informe es largo y sirve para revisarlo luego.
            Registro.Info("Armas por clase:\n" + informe);
        }
    }
}
