using System.Collections.Generic;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Freyja
{
    /// <summary>Ayuda común a las habilidades de apoyo de Freyja.</summary>
    public static class Aliados
    {
        /// <summary>Aliados vivos cerca, contándote a ti.</summary>
        public static List<Player> EnRadio(Vector3 centro, float radio)
        {
            var encontrados = new List<Player>();
            Player.GetPlayersInRange(centro, radio, encontrados);
            // The result may include the caster, since only null and dead players are removed.
            encontrados.RemoveAll(p => p == null || p.IsDead());
            return encontrados;
        }

        /// <summary>A qué aliado apunta el jugador (o él mismo si no mira a nadie cercano).</summary>
        public static Player Apuntado(Player jugador, float alcance)
        {
            Vector3 ojo = jugador.GetEyePoint();
            Vector3 mira = jugador.GetLookDir().normalized;
            Player elegido = null;
            // Only allies within 15° of the look direction can be picked. The smallest angle wins,
            // not the shortest distance.
            float mejor = 15f;
            foreach (Player aliado in EnRadio(jugador.transform.position, alcance))
            {
                if (aliado == jugador) continue;
                float desviacion = Vector3.Angle(mira, aliado.GetCenterPoint() - ojo);
                if (desviacion < mejor)
                {
                    mejor = desviacion;
                    elegido = aliado;
                }
            }
            // If no ally falls inside that cone, the caster becomes the target.
            return elegido != null ? elegido : jugador;
        }
    }
}
