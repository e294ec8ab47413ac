/*
 * Casts a piercing spear line. It turns the caster toward the camera's horizontal aim and plays
 * the throw animation. It then plays three network effects at a point just ahead of the eyes and
 * starts ProyectilRunico.Linea as a coroutine on the plugin instance. With atraviesa and marcar
 * both true, the line deals pierce damage once to each enemy it touches, keeps going after every
 * hit and applies Marcado to each one.
 */
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using JuramentoDioses.Estados;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Odin
{
    public class Gungnir : HabilidadOdin
    {
        public override string Id => "odin_gungnir";
        public override string Nombre => T("Gungnir", "Gungnir");
        public override string Descripcion => T("Arrojas la lanza espectral de Odín: atraviesa a todos los enemigos en línea recta y los deja Marcados, recibiendo más daño de todo el grupo.", "You throw Odin's spectral spear: it pierces every enemy in a straight line and leaves them Marked, taking more damage from the whole group.");
        public override RanuraHabilidad Ranura => RanuraHabilidad.Segunda;

        public override float Cooldown => ConfigJuramento.GungnirCooldown.Value;
        public override float CosteEstamina => ConfigJuramento.GungnirCoste.Value;
        public override Sprite Icono => Recursos.Icono("odin_gungnir");
        public override string Detalles => "Daño: " + N(ConfigJuramento.GungnirMultiplicador.Value) + " × arma (perforante) + "
            + N(ConfigJuramento.OdinBonusEspiritual.Value * 100f) + " % espiritual · " + N(ConfigJuramento.GungnirDistancia.Value)
            + " m · Marcado " + N(ConfigJuramento.DuracionMarcado.Value) + " s: +" + N(ConfigJuramento.MarcadoBonus.Value * 100f) + " % daño recibido de jugadores";

        public override void Activar(Player jugador)
        {
            Vector3 dir = jugador.GetLookDir().normalized;
            // Mira adonde apunta la cámara: el personaje se gira ya aunque el ataque siga en cola
            Vector3 horiz = new Vector3(dir.x, 0f, dir.z);
            // The flattened vector is used only for facing. When looking almost straight up or
            // down it is near zero, so facing is left unchanged instead of normalizing it. The
            // spear itself still flies along the full 3D dir.
            if (horiz.sqrMagnitude > 0.001f) jugador.SetLookDir(horiz.normalized);
            // El lanzador hace SIEMPRE su animación (cada lanzamiento), aunque el ataque se demore o se encole
            Combate.AnimacionAtaqueSecundario(jugador);
            Vector3 origen = jugador.GetEyePoint() + dir * 0.6f;
            // This is the base damage before DanioRunico scales it. Weapon damage 50 with a
            // multiplier of 2 gives 100, which Rellenar then multiplies by the ability multiplier
            // and splits into pierce plus a spirit share.
            float danio = Combate.DanioArma(jugador) * ConfigJuramento.GungnirMultiplicador.Value;

            // Efecto espectral: lanzamiento de lanza + grito fantasmal + proyectil mágico
            EfectosRed.Reproducir("sfx_spear_throw", origen);
            EfectosRed.Reproducir("sfx_ghost_attack", origen);
            EfectosRed.Reproducir("fx_DvergerMage_Mistile_die", origen);
            Plugin.Instance.StartCoroutine(ProyectilRunico.Linea(jugador, origen, dir, ConfigJuramento.GungnirDistancia.Value, danio,
                atraviesa: true, marcar: true, velocidad: ConfigJuramento.GungnirVelocidad.Value, radio: 1.5f, espaciado: 2.5f));
        }
    }
}
