using System.Collections;
using System.Collections.Generic;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using JuramentoDioses.Estados;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Skadi
{
    /// <summary>
    /// Trampa de Escarcha: coloca una runa mágica en el suelo. Si un enemigo se acerca lo
    /// suficiente, estalla en hielo: lo deja Congelado y hace daño en un radio. La runa dura
    /// un rato y no puede haber más que cierto número a la vez.
    /// </summary>
    public class TrampaEscarcha : HabilidadSkadi
    {
        public override string Id => "skadi_trampa_escarcha";
        public override string Nombre => Habilidad.T("Trampa de Escarcha", "Frost Trap");
        public override string Descripcion =>
            Habilidad.T("Colocas una runa de escarcha en el suelo. Cuando un enemigo se acerca, estalla en hielo y lo deja Congelado.",
                        "You place a frost rune on the ground. When an enemy gets close, it bursts into ice and leaves it Frozen.");
        public override RanuraHabilidad Ranura => RanuraHabilidad.Segunda;
        public override float Cooldown => ConfigJuramento.TrampaCooldown.Value;
        public override float CosteEstamina => ConfigJuramento.TrampaCoste.Value;
        public override Sprite? Icono => Recursos.Icono("skadi_trampa");

        public override string Detalles =>
            $"Daño: {N(ConfigJuramento.TrampaMultiplicador.Value)} × (arco + flecha) (hielo) · Explosión {N(ConfigJuramento.TrampaRadio.Value)} m · Dura {N(ConfigJuramento.TrampaDuracion.Value)} s · Máximo {ConfigJuramento.TrampaMaximo.Value} a la vez";

        // Registro de runas activas, para respetar el máximo.
        private static int _siguienteId;
        /// <summary>
        /// Static, so the cap counts every trap in this process. Ids only ever go up, so a reused
        /// id never revives an old trap.
        /// </summary>
        private static readonly List<int> _activas = new List<int>();

        public override void Activar(Player jugador)
        {
            var mira = Combate.DireccionMirada(jugador);
            var punto = jugador.transform.position + mira * 2f;
            // Placed 2 m ahead and 0.1 m above the ground.
            punto.y = Combate.AlturaSuelo(punto, jugador.transform.position.y) + 0.1f;

            // TrampaMaximo must be at least 1; with an empty list, RemoveAt(0) throws. The dropped
            // rune's coroutine sees its id is gone at its next check and ends without exploding.
            if (_activas.Count >= ConfigJuramento.TrampaMaximo.Value)
            {
                // Fuera la más antigua para dejar sitio.
                _activas.RemoveAt(0);
            }
            int id = ++_siguienteId;
            _activas.Add(id);

            EfectosRed.Reproducir("fx_iceshard_hit", punto);
            EfectosRed.Reproducir("sfx_ice_hit", punto);
            Plugin.Instance.StartCoroutine(Esperar(jugador, id, punto));
        }

        private static IEnumerator Esperar(Player jugador, int id, Vector3 punto)
        {
            float fin = Time.time + ConfigJuramento.TrampaDuracion.Value;
            // Starting at 0 shows the marker on the first pass. Markers repeat every 2 s and last
            // 2.5 s, so they overlap by 0.5 s.
            float siguienteMarca = 0f;

            while (Time.time < fin && _activas.Contains(id) && jugador != null)
            {
                // De vez en cuando recuerda dónde está la runa, para que no se pierda de vista.
                if (Time.time >= siguienteMarca)
                {
                    siguienteMarca = Time.time + 2f;
                    EfectosRed.Reproducir("vfx_FrostOrbs", punto, Quaternion.identity, 1f, 2.5f);
                }

                // Checked every 0.15 s. The trigger radius is separate from the blast radius in
                // Explotar.
                if (Objetivos.EnemigosEnRadio(punto, ConfigJuramento.TrampaActivacion.Value).Count > 0)
                {
                    Explotar(jugador, punto);
                    break;
                }

                yield return new WaitForSeconds(0.15f);
            }

            // Runs whether the rune exploded, expired or lost its player. Removing an id that is
            // already gone does nothing.
            _activas.Remove(id);
        }

        private static void Explotar(Player jugador, Vector3 punto)
        {
            EfectosRed.Reproducir("fx_fenring_icenova", punto);
            EfectosRed.Reproducir("vfx_BombBlob_explode_frost", punto);
            EfectosRed.Reproducir("sfx_frozenking_spikerain_explosion", punto);
            Camara.Temblor(punto, 1f, 20f);

            float danio = Combate.DanioArco(jugador) * ConfigJuramento.TrampaMultiplicador.Value;
            // Every enemy inside the blast radius is damaged and frozen, not just the one that set
            // it off.
            foreach (var enemigo in new List<Character>(Objetivos.EnemigosEnRadio(punto, ConfigJuramento.TrampaRadio.Value)))
            {
                Combate.GolpeHielo(jugador, enemigo, danio, enemigo.transform.position - punto, 0f);
                EstadosJuramento.Aplicar(enemigo, EstadosJuramento.Congelado);
            }
        }
    }
}
