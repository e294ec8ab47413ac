/*
 * Stores and reads each player's class in that player's m_customData under a single key, and
 * raises ClaseCambiada whenever an assignment actually changes it.
 */
using System;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using UnityEngine;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;

namespace JuramentoDioses.Clases
{
    public static class GestorClases
    {
        // La clase de cada jugador se guarda en los datos del propio Player (m_customData), de modo
        // que persiste con la partida.
        public const string ClaveDatos = "JuramentoDioses.Clase";

        public static event Action<Player, ClaseDios, ClaseDios> ClaseCambiada;

        public static ClaseDios Obtener(Player jugador)
        {
            if (jugador == null || jugador.m_customData == null) return ClaseDios.Ninguna;
            // Enum.TryParse also accepts numbers, so IsDefined rejects a stored "42"; a missing
            // key or unreadable text likewise yields Ninguna.
            return jugador.m_customData.TryGetValue(ClaveDatos, out var valor) &&
                   Enum.TryParse(valor, out ClaseDios clase) && Enum.IsDefined(typeof(ClaseDios), clase)
                   ? clase : ClaseDios.Ninguna;
        }

        public static void Asignar(Player jugador, ClaseDios nueva)
        {
            if (jugador == null || jugador.m_customData == null) return;
            var anterior = Obtener(jugador);
            // Ninguna removes the key instead of storing its name; the old value was read first so
            // the event receives it.
            if (nueva == ClaseDios.Ninguna) jugador.m_customData.Remove(ClaveDatos);
            else jugador.m_customData[ClaveDatos] = nueva.ToString();

            if (anterior != nueva)
            {
                Registro.Depurar($"{jugador.GetPlayerName()}: clase {anterior} -> {nueva}");
                ClaseCambiada?.Invoke(jugador, anterior, nueva);
            }
        }
    }
}
