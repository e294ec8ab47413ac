/*
 * Implements Loki's abilities. A shared base class supplies the helpers: pierce and poison hits,
 * the Golpe Sombrío grant, confusion, smoke effects and teleport movement. PasoSombrio finds the
 * nearest enemy in a forward cone and appears behind it to strike, or hops forward when no enemy
 * is found; both branches grant Golpe Sombrío. Senuelo leaves a shadow copy, confuses nearby
 * non-boss enemies and hides the player. It then starts a coroutine on the plugin instance that
 * releases a poison burst after a delay. GolpeSombrio's static fields are process-wide state, not
 * per player.
 */
using System.Collections;
using System.Collections.Generic;
using JuramentoDioses.Clases;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using JuramentoDioses.Estados;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Loki
{
    /// <summary>Estado compartido del Golpe Sombrío de Loki.</summary>
    public static class GolpeSombrio
    {
        public static float Bonus;
        public static float UltimoGolpe = -10f;
    }

    /// <summary>Habilidad de Loki: golpea con perforación y veneno. Algunas confunden al enemigo.</summary>
    public abstract class HabilidadLoki : Habilidad
    {
        public override ClaseDios Clase => ClaseDios.Loki;

        /// <summary>
        /// Reads the ability multiplier once, then hands Combate.Golpe a callback that overwrites
        /// the hit's pierce and poison amounts with the scaled values. For example, 20 physical and
        /// 10 poison with a multiplier of 1.5 become 30 pierce and 15 poison. Passing 0 physical
        /// gives a poison-only hit, as Senuelo's burst does.
        /// </summary>
        internal static void Golpe(Player jugador, Character objetivo, float danioFisico, float danioVeneno, Vector3 dir, float empuje)
        {
            float mult = Combate.MultiplicadorHabilidad(jugador);
            Combate.Golpe(jugador, objetivo, dir, empuje, hit =>
            {
                hit.m_damage.m_pierce = danioFisico * mult;
                hit.m_damage.m_poison = danioVeneno * mult;
            });
        }

        internal static void ConcederGolpeSombrio(Player jugador, float bonus, float duracion)
        {
            // Keeps the larger of the stored and new bonus, so a weaker grant never lowers a
            // stronger one already in place.
            GolpeSombrio.Bonus = Mathf.Max(GolpeSombrio.Bonus, bonus);
            EstadosJuramento.AplicarAJugador(jugador, EstadosJuramento.GolpeSombrio, duracion);
        }

        /// <summary>Confunde a los enemigos cercanos que no sean jefes.</summary>
        internal static void Confundir(Vector3 centro, float radio)
        {
            // Iterates a copy of the query result, so applying states inside the loop does not
            // depend on that collection staying unchanged. Bosses are skipped.
            foreach (Character enemigo in new List<Character>(Objetivos.EnemigosEnRadio(centro, radio)))
                if (!enemigo.IsBoss()) EstadosJuramento.Aplicar(enemigo, EstadosJuramento.Confundido);
        }

        /// <summary>Sombras y humo del propio Loki para cubrir el momento del corte.</summary>
        internal static void Humo(Vector3 punto, float escala = 1f)
        {
            Efectos.EfectosRed.Reproducir("fx_blobtar_tarball_hit", punto, Quaternion.identity, escala, Efectos.EfectosRed.VidaPorDefecto);
            // The second effect plays one metre above the first; escala scales both effects.
            Efectos.EfectosRed.Reproducir("fx_DvergerMage_Mistile_die", punto + Vector3.up, Quaternion.identity, escala, Efectos.EfectosRed.VidaPorDefecto);
        }

        internal static void Mover(Player jugador, Vector3 destino, Vector3 mirar)
        {
            Rigidbody cuerpo = Combate.Cuerpo(jugador);
            // Only the horizontal part of mirar is used. A near-zero vector (sqrMagnitude at or
            // below 0.001) keeps the current rotation, so LookRotation never gets a zero vector.
            Quaternion rotacion = mirar.sqrMagnitude > 0.001f ? Quaternion.LookRotation(new Vector3(mirar.x, 0f, mirar.z)) : jugador.transform.rotation;
            if (cuerpo != null)
            {
                cuerpo.position = destino;
                cuerpo.rotation = rotacion;
                // Velocity is zeroed so the player does not carry the old momentum past the
                // teleport.
                cuerpo.linearVelocity = Vector3.zero;
            }
            // The transform is set as well as the rigidbody, so the move also happens when no body
            // is found.
            jugador.transform.position = destino;
            jugador.transform.rotation = rotacion;
            if (mirar.sqrMagnitude > 0.001f)
                jugador.SetLookDir(new Vector3(mirar.x, 0f, mirar.z).normalized);
        }
    }

    /// <summary>
    /// Paso Sombrío: Loki se desvanece y aparece a la espalda del enemigo al que mira para apuñalarlo con veneno.
    /// Sin enemigo, da un salto corto en la dirección de la mirada. En ambos casos su siguiente golpe es un
    /// Golpe Sombrío.
    /// </summary>
    public class PasoSombrio : HabilidadLoki
    {
        public override string Id => "loki_paso";
        public override string Nombre => T("Paso Sombrío", "Shadow Step");

        public override string Descripcion => T(
            "Te desvaneces en sombras y apareces a la espalda del enemigo al que miras, apuñalándolo con veneno. Tu siguiente golpe es un Golpe Sombrío, que hace el doble de daño.",
            "You vanish into shadow and reappear behind the enemy you're looking at, stabbing it with poison. Your next hit is a Shadow Strike that deals double damage.");

        public override RanuraHabilidad Ranura => RanuraHabilidad.Primera;
        public override float Cooldown => ConfigJuramento.PasoCooldown.Value;
        public override float CosteEstamina => ConfigJuramento.PasoCoste.Value;
        public override Sprite Icono => Recursos.Icono(Id);

        public override string Detalles =>
            "Daño: " + N(ConfigJuramento.PasoMultiplicador.Value) + " × arma + veneno " + N(ConfigJuramento.PasoVeneno.Value) +
            " × arma · Alcance " + N(ConfigJuramento.PasoAlcance.Value) + " m · " +
            "Golpe Sombrío: +" + N(ConfigJuramento.GolpeSombrioBonus.Value * 100f) + " % al siguiente golpe (" + N(ConfigJuramento.GolpeSombrioDuracion.Value) + " s)";

        public override void Activar(Player jugador)
        {
            // The origin is captured before any movement, so the first smoke marks the departure
            // point and the second marks the arrival point.
            Vector3 origen = jugador.transform.position;
            Vector3 mirar = jugador.GetLookDir();
            Vector3 dir = new Vector3(mirar.x, 0f, mirar.z).normalized;
            Character objetivo = BuscarObjetivo(jugador, dir);
            Humo(origen);
            Efectos.EfectosRed.Reproducir("sfx_ghost_attack", origen);
            if (objetivo != null)
            {
                // A la espalda del enemigo; si algo lo impide, en el lado por el que se llega.
                float separacion = objetivo.GetRadius() + 1f;
                Vector3 espalda = -objetivo.transform.forward;
                Vector3 destino = objetivo.transform.position + espalda * separacion;
                // Checks from the target's centre to one metre above the spot behind it. If ground
                // geometry blocks that line, the player is placed on the approach side instead.
                // Example: target at (0,0,0), origin at (0,0,-5) and radius 0.5 give separacion
                // 1.5 and destino (0,0,-1.5).
                if (Physics.Linecast(objetivo.GetCenterPoint(), destino + Vector3.up, Combate.MascaraSuelo))
                    destino = objetivo.transform.position - (objetivo.transform.position - origen).normalized * separacion;
                destino.y = Combate.AlturaSuelo(destino, objetivo.transform.position.y);
                Vector3 haciaObjetivo = objetivo.transform.position - destino;
                Mover(jugador, destino, haciaObjetivo);
                Combate.AnimacionAtaqueSecundario(jugador);
                float arma = Combate.DanioArma(jugador);
                // Both damage parts scale from the same weapon damage, and the knockback of 5
                // pushes along the direction toward the target.
                Golpe(jugador, objetivo, arma * ConfigJuramento.PasoMultiplicador.Value, arma * ConfigJuramento.PasoVeneno.Value, haciaObjetivo.normalized, 5f);
                Efectos.EfectosRed.Reproducir("fx_BonemawSerpent_Spit_Hit", objetivo.GetCenterPoint());
            }
            else
            {
                // Sin enemigo, un salto corto hacia donde mira, sin atravesar obstáculos.
                float salto = ConfigJuramento.PasoAlcance.Value * 0.5f;
                // Casts from one metre above the feet and stops 0.8 m short of any hit, never
                // below 0. Example: with PasoAlcance 10 the hop is 5 m, but a wall at 3 m cuts it
                // to 2.2 m.
                if (Physics.Raycast(origen + Vector3.up, dir, out RaycastHit hit, salto, Combate.MascaraSuelo))
                    salto = Mathf.Max(0f, hit.distance - 0.8f);
                Vector3 destino = origen + dir * salto;
                destino.y = Combate.AlturaSuelo(destino, origen.y);
                Mover(jugador, destino, dir);
            }
            Humo(jugador.transform.position);
            // Granted in both branches, even when no enemy was struck.
            ConcederGolpeSombrio(jugador, ConfigJuramento.GolpeSombrioBonus.Value, ConfigJuramento.GolpeSombrioDuracion.Value);
        }

        private static Character BuscarObjetivo(Player jugador, Vector3 dir)
        {
            Character mejor = null;
            float distancia = float.MaxValue;
            Vector3 centro = jugador.transform.position;
            // If dir is zero (looking straight up or down), every dot product is 0, so no target
            // is chosen and the hop branch moves the player nowhere.
            foreach (Character enemigo in Objetivos.EnemigosEnRadio(centro, ConfigJuramento.PasoAlcance.Value))
            {
                Vector3 diferencia = enemigo.transform.position - centro;
                diferencia.y = 0f;
                float d = diferencia.magnitude;
                // Enemies closer than 0.5 m are skipped, which also avoids dividing by a near-zero
                // distance.
                if (d < 0.5f) continue;
                // A dot product of at least 0.7 accepts enemies within about 45 degrees of the
                // look direction. The closest accepted enemy wins, and null is returned when none
                // qualify.
                if (Vector3.Dot(diferencia / d, dir) < 0.7f) continue;  // dentro de su cono
                if (d < distancia) { distancia = d; mejor = enemigo; }
            }
            return mejor;
        }
    }

    /// <summary>
    /// Señuelo: deja en el sitio de Loki una copia de sombra, confunde a los enemigos cercanos y lo oculta unos
    /// segundos; pasado el retardo, el señuelo estalla en una nube de veneno.
    /// </summary>
    public class Senuelo : HabilidadLoki
    {
        public override string Id => "loki_senuelo";
        public override string Nombre => T("Señuelo", "Decoy");

        public override string Descripcion => T(
            "Dejas una copia de sombra en tu lugar y te desvaneces unos segundos. Los enemigos cercanos se desorientan y, poco después, el señuelo estalla en una nube de veneno.",
            "You leave a shadow copy in your place and vanish for a few seconds. Nearby enemies get confused and, shortly after, the decoy bursts into a cloud of poison.");

        public override RanuraHabilidad Ranura => RanuraHabilidad.Segunda;
        public override float Cooldown => ConfigJuramento.SenueloCooldown.Value;
        public override float CosteEstamina => ConfigJuramento.SenueloCoste.Value;
        public override Sprite Icono => Recursos.Icono(Id);

        public override string Detalles =>
            "Veneno: " + N(ConfigJuramento.SenueloVeneno.Value) + " × arma en " + N(ConfigJuramento.SenueloRadio.Value) +
            " m tras " + N(ConfigJuramento.SenueloRetardo.Value) + " s · Confunde " + N(ConfigJuramento.DuracionConfundido.Value) +
            " s · Oculto " + N(ConfigJuramento.SenueloOculto.Value) + " s";

        public override void Activar(Player jugador)
        {
            Vector3 punto = jugador.transform.position;
            Humo(punto, 1.3f);
            Efectos.EfectosRed.Reproducir("sfx_ghost_attack", punto);
            // The copy lives for SenueloRetardo, the same delay after which Estallar fires.
            SombraLoki.Copias(jugador, new List<Vector3> { punto }, ConfigJuramento.SenueloRetardo.Value, true);
            // Confusion reaches 1.5 times the poison radius, so some confused enemies are outside
            // the later burst.
            Confundir(punto, ConfigJuramento.SenueloRadio.Value * 1.5f);
            EstadosJuramento.AplicarAJugador(jugador, EstadosJuramento.Oculto, ConfigJuramento.SenueloOculto.Value);
            // Runs on the plugin instance so the delayed burst continues after Activar returns.
            Plugin.Instance.StartCoroutine(Estallar(jugador, punto));
        }

        private static IEnumerator Estallar(Player jugador, Vector3 punto)
        {
            yield return new WaitForSeconds(ConfigJuramento.SenueloRetardo.Value);
            // If the player is gone when the delay ends, no effects or damage happen.
            if (jugador == null) yield break;
            Efectos.EfectosRed.Reproducir("fx_Bonemass_aoe_start", punto, Quaternion.identity, 1.5f, Efectos.EfectosRed.VidaPorDefecto);
            Efectos.EfectosRed.Reproducir("fx_fallenvalkyrie_poisonbreath", punto + Vector3.up, Quaternion.LookRotation(Vector3.up), 1f, Efectos.EfectosRed.VidaPorDefecto);
            Efectos.EfectosRed.Reproducir("sfx_Poison_Start", punto);
            // Solo veneno, sin daño físico.
            float veneno = Combate.DanioArma(jugador) * ConfigJuramento.SenueloVeneno.Value;
            foreach (Character enemigo in new List<Character>(Objetivos.EnemigosEnRadio(punto, ConfigJuramento.SenueloRadio.Value)))
                Golpe(jugador, enemigo, 0f, veneno, enemigo.transform.position - punto, 10f);
        }
    }
}
