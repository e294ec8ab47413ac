/*
 * Creates the mod's status effects in code, registers them with Jotunn, and applies, checks and
 * removes them on characters through each character's SEMan. Registrar must run first. Until it
 * does, every static property is null, so Aplicar and AplicarAJugador return without effect and
 * the reference comparisons in Duracion and PrefabVisual match nothing. Applying a state writes
 * its duration into the registered instance's m_ttl and adds it by name hash. EfectoVisual then
 * plays a networked prefab for that state, and a per-target, per-state end time keeps it from
 * being replayed. Each SE_JD_Base subclass returns its registered instance, so Setup can resolve
 * its duration through Duracion and shorten control states on bosses.
 */
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;

namespace JuramentoDioses.Estados
{
    /// <summary>
    /// Los estados (status effects) del mod. Todos se crean por código y se registran con Jotunn.
    /// </summary>
    public static class EstadosJuramento
    {
        /// <summary>
        /// These hold the instances built by Registrar. Duracion, PrefabVisual and each subclass's
        /// EstadoRegistrado compare states against them by reference, not by name.
        /// </summary>
        public static StatusEffect Electrificado { get; private set; }
        public static StatusEffect Congelado { get; private set; }
        public static StatusEffect Ralentizado { get; private set; }
        public static StatusEffect IraDeThor { get; private set; }
        public static StatusEffect LuzRegeneracion { get; private set; }
        public static StatusEffect LuzInspiradora { get; private set; }
        public static StatusEffect Egida { get; private set; }
        public static StatusEffect Bendicion { get; private set; }
        public static StatusEffect FuriaDeSurtr { get; private set; }
        public static StatusEffect Marcado { get; private set; }
        public static StatusEffect Oculto { get; private set; }
        public static StatusEffect GolpeSombrio { get; private set; }
        public static StatusEffect Confundido { get; private set; }
        public static StatusEffect Mojado { get; private set; }
        public static StatusEffect VientoFavor { get; private set; }

        /// <summary>
        /// Each call builds new instances and adds them to _iconos, so the properties always point
        /// at the latest registration.
        /// </summary>
        public static void Registrar()
        {
            // The id becomes the effect's name, which gives the NameHash used by every SEMan call,
            // and its lowercase form gives the translation keys. For example,
            // "JD_SE_Electrificado" yields "jd_se_electrificado" and "jd_se_electrificado_desc".
            Electrificado = Crear<SE_JD_Electrificado>("JD_SE_Electrificado",
                "Electrificado", "Electrified", "Cargado con la energía de Thor.",
                "Charged with Thor's power.", "estado_electrificado");
            Congelado = Crear<SE_JD_Congelado>("JD_SE_Congelado",
                "Congelado", "Frozen", "Atrapado en el hielo de Skadi. No puede moverse ni atacar.",
                "Trapped in Skadi's ice. Can't move or attack.", "estado_congelado");
            Ralentizado = Crear<SE_JD_Ralentizado>("JD_SE_Ralentizado",
                "Ralentizado", "Slowed", "La escarcha entorpece sus movimientos.",
                "Frost hinders its movement.", "estado_ralentizado");
            IraDeThor = Crear<SE_JD_IraDeThor>("JD_SE_IraDeThor",
                "Ira de Thor", "Wrath of Thor", "La tormenta te acompaña: te mueves y golpeas con más fuerza.",
                "The storm is with you: you move faster and hit harder.", "thor_ira");
            LuzRegeneracion = Crear<SE_JD_LuzRegeneracion>("JD_SE_LuzRegeneracion",
                "Luz de Freyja", "Freyja's Light", "La luz de Freyja te cura poco a poco.",
                "Freyja's light slowly heals you.", "freyja_luz");
            LuzInspiradora = Crear<SE_JD_LuzInspiradora>("JD_SE_LuzInspiradora",
                "Luz inspiradora", "Inspiring Light", "Tus habilidades hacen más daño.",
                "Your abilities deal more damage.", "estado_inspiracion");
            Egida = Crear<SE_JD_Egida>("JD_SE_Egida",
                "Égida", "Aegis", "Un escudo dorado absorbe el daño. Al romperse, empuja a los enemigos.",
                "A golden shield absorbs damage. When it breaks, it pushes enemies away.", "freyja_egida");
            Bendicion = Crear<SE_JD_Bendicion>("JD_SE_Bendicion",
                "Bendición de Fólkvangr", "Blessing of Fólkvangr", "Tu vida no puede bajar y te regeneras.",
                "Your health can't drop and you regenerate.", "freyja_bendicion");
            FuriaDeSurtr = Crear<SE_JD_FuriaDeSurtr>("JD_SE_FuriaDeSurtr",
                "Furia de Surtr", "Surtr's Fury",
                "El fuego de Muspelheim arde en ti: te mueves y golpeas con más fuerza.",
                "The fire of Muspelheim burns in you: you move faster and hit harder.", "surtr_lluvia");
            Marcado = Crear<SE_JD_Marcado>("JD_SE_Marcado",
                "Marcado", "Marked", "Una runa de Odín lo señala: recibe más daño de los jugadores.",
                "One of Odin's runes marks it: it takes more damage from players.", "estado_marcado");
            Oculto = Crear<SE_JD_Oculto>("JD_SE_Oculto",
                "Oculto", "Hidden", "Los enemigos no pueden verte. Atacar te descubre.",
                "Enemies can't see you. Attacking reveals you.", "estado_oculto");
            GolpeSombrio = Crear<SE_JD_GolpeSombrio>("JD_SE_GolpeSombrio",
                "Golpe Sombrío", "Shadow Strike", "Tu siguiente golpe hace mucho más daño.",
                "Your next hit deals much more damage.", "loki_paso");
            Confundido = Crear<SE_JD_Confundido>("JD_SE_Confundido",
                "Confundido", "Confused", "Desorientado por los engaños de Loki: ha perdido a su objetivo.",
                "Bewildered by Loki's tricks: it has lost its target.", "loki_senuelo");
            Mojado = Crear<SE_JD_Mojado>("JD_SE_Mojado",
                "Mojado", "Wet", "Empapado por el mar de Njörðr: conduce el rayo y se congela al instante.",
                "Soaked by Njord's sea: it conducts lightning and freezes instantly.", "estado_mojado");
            VientoFavor = Crear<SE_JD_VientoFavor>("JD_SE_VientoFavor",
                "Viento a favor", "Favorable Wind", "Njörðr hincha tus velas: el barco navega más rápido.",
                "Njord fills your sails: your ship sails faster.", "estado_viento");
        }

        /// <summary>Aplica un estado a cualquier Character (enemigo o criatura).</summary>
        public static void Aplicar(Character objetivo, StatusEffect estado)
        {
            // Dead targets are skipped, and a null estado covers calls made before Registrar has
            // run.
            if (objetivo == null || estado == null || objetivo.IsDead()) return;
            float duracion = Duracion(estado);
            // Setup in SE_JD_Base recomputes m_ttl through Duracion and shortens control states
            // on bosses, so the visual takes the running effect's m_ttl.
            estado.m_ttl = duracion;
            // The true argument asks SEMan to restart the timer of a copy that is already running,
            // so reapplying refreshes the duration instead of being ignored.
            objetivo.GetSEMan().AddStatusEffect(estado.NameHash(), true);
            // Reads back the running effect so the visual follows any boss shortening done in
            // Setup. If the lookup returns nothing, the configured duration is used instead.
            StatusEffect activo = objetivo.GetSEMan().GetStatusEffect(estado.NameHash());
            EfectoVisual(objetivo, estado, activo != null ? activo.m_ttl : duracion);
        }

        /// <summary>Aplica un estado a un jugador (a sí mismo o a un aliado), con duración propia.</summary>
        public static void AplicarAJugador(Player jugador, StatusEffect estado, float duracion)
        {
            // There is no dead check here, and the visual always lasts the passed duracion.
            // SE_JD_Base.Setup still sets the running effect's m_ttl from Duracion, which for a
            // state with a configured value is that value and otherwise is the duracion written
            // just above.
            if (jugador == null || estado == null) return;
            estado.m_ttl = duracion;
            jugador.GetSEMan().AddStatusEffect(estado.NameHash(), true);
            EfectoVisual(jugador, estado, duracion);
        }

        // Efecto visual que acompaña a cada estado mientras dura.
        private static string PrefabVisual(StatusEffect estado)
        {
            // Seven states map to a prefab; any other state gets null, and EfectoVisual and
            // QuitarVisual then return at once. Marcado gets the rune prefab only when the
            // catalogue has the mod's own version. Otherwise SE_JD_Marcado flashes over the head
            // by itself.
            if (estado == Electrificado) return "fx_Lightning";   // chispazos de la skill Rayo
            if (estado == Congelado) return "vfx_Frost";
            if (estado == Ralentizado) return "vfx_Cold";
            if (estado == Egida) return "vfx_StaffShield";
            if (estado == Bendicion) return "fx_shaman_protect";
            if (estado == Mojado) return "vfx_Wet";
            if (estado == Marcado && CatalogoEfectos.TienePropio(Habilidades.Odin.ProyectilRunico.PrefabMarca)) return Habilidades.Odin.ProyectilRunico.PrefabMarca;
            return null;
        }

        /// <summary>
        /// Maps a "instanceID/stateName" key to the Time.time at which the last visual played for
        /// it ends. Only QuitarVisual removes entries.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, float> _visualHasta
            = new System.Collections.Generic.Dictionary<string, float>();

        private static void EfectoVisual(Character objetivo, StatusEffect estado, float duracion)
        {
            string prefab = PrefabVisual(estado);
            if (prefab == null) return;
            // For example, instance ID 1234 with Congelado gives the key "1234/JD_SE_Congelado".
            string clave = objetivo.GetInstanceID() + "/" + estado.name;
            float ahora = Time.time;
            // A repeat is skipped while the earlier visual has more than one second left. With an
            // end at 20 s, a call at 18.5 s finds 1.5 s left and skips without extending the end
            // time. A call at 19.2 s finds 0.8 s left, so it stores a new end and plays again.
            if (_visualHasta.TryGetValue(clave, out float hasta) && hasta - ahora > 1f) return;
            _visualHasta[clave] = ahora + duracion;
            EfectosRed.ReproducirEn(prefab, objetivo, duracion);
        }

        /// <summary>
        /// Clears the stored end time so the next application plays the visual immediately, then
        /// stops the prefab on the target. The Égida calls this when its shield breaks.
        /// </summary>
        public static void QuitarVisual(Character objetivo, StatusEffect estado)
        {
            string prefab = PrefabVisual(estado);
            if (prefab == null || objetivo == null) return;
            _visualHasta.Remove(objetivo.GetInstanceID() + "/" + estado.name);
            EfectosRed.QuitarDe(prefab, objetivo);
        }

        /// <summary>
        /// Returns false for a null target or state instead of throwing.
        /// </summary>
        public static bool Tiene(Character objetivo, StatusEffect estado)
        {
            return objetivo != null && estado != null && objetivo.GetSEMan().HaveStatusEffect(estado.NameHash());
        }

        /// <summary>
        /// This only removes the effect from SEMan. The visual and its entry in _visualHasta are
        /// cleared separately, through QuitarVisual.
        /// </summary>
        public static void Quitar(Character objetivo, StatusEffect estado)
        {
            if (objetivo == null || estado == null) return;
            objetivo.GetSEMan().RemoveStatusEffect(estado.NameHash());
        }

        /// <summary>
        /// Looks up each state's configuration entry by reference. Oculto, GolpeSombrio,
        /// VientoFavor and any unregistered state fall through to the instance's own m_ttl. For the
        /// registered instance, that is the value last written by Aplicar or AplicarAJugador, or
        /// the 5 s set in Crear.
        /// </summary>
        public static float Duracion(StatusEffect estado)
        {
            if (estado == Electrificado) return ConfigJuramento.DuracionElectrificado.Value;
            if (estado == Congelado) return ConfigJuramento.DuracionCongelado.Value;
            if (estado == Ralentizado) return ConfigJuramento.DuracionRalentizado.Value;
            if (estado == IraDeThor) return ConfigJuramento.IraDuracion.Value;
            if (estado == LuzRegeneracion) return ConfigJuramento.LuzDuracionRegeneracion.Value;
            if (estado == LuzInspiradora) return ConfigJuramento.InspiracionDuracion.Value;
            if (estado == Egida) return ConfigJuramento.EgidaDuracion.Value;
            if (estado == Bendicion) return ConfigJuramento.BendicionDuracion.Value;
            if (estado == FuriaDeSurtr) return ConfigJuramento.LluviaDuracion.Value;
            if (estado == Marcado) return ConfigJuramento.DuracionMarcado.Value;
            if (estado == Confundido) return ConfigJuramento.DuracionConfundido.Value;
            if (estado == Mojado) return ConfigJuramento.DuracionMojado.Value;
            return estado.m_ttl;
        }

        // Nombre del icono de cada estado, para poder refrescarlo.
        private static readonly System.Collections.Generic.Dictionary<StatusEffect, string> _iconos
            = new System.Collections.Generic.Dictionary<StatusEffect, string>();

        /// <summary>Vuelve a poner en cada estado su icono.</summary>
        public static void RefrescarIconos()
        {
            // Reloads each stored icon name through Recursos. When the lookup returns null, the
            // effect keeps the icon it already had.
            foreach (var par in _iconos)
            {
                Sprite sprite = Recursos.Icono(par.Value);
                if (sprite != null) par.Key.m_icon = sprite;
            }
        }

        /// <summary>
        /// Keeps the localized name, tooltip, icon and placeholder duration together, so every
        /// state is built the same way before it is handed to Jotunn.
        /// </summary>
        private static T Crear<T>(string id, string nombreEs, string nombreEn, string descripcionEs, string descripcionEn, string icono)
            where T : StatusEffect
        {
            // StatusEffect is a ScriptableObject, so it must be created through CreateInstance
            // rather than with new.
            T efecto = ScriptableObject.CreateInstance<T>();
            _iconos[efecto] = icono;
            // SEMan finds effects by the hash of this name, so the id must be unique among status
            // effects.
            efecto.name = id;
            string clave = id.ToLowerInvariant();
            efecto.m_name = Traducciones.Token(clave, nombreEs, nombreEn);
            efecto.m_tooltip = Traducciones.Token(clave + "_desc", descripcionEs, descripcionEn);
            efecto.m_icon = Recursos.Icono(icono);
            // This placeholder is only used until Aplicar, AplicarAJugador or Setup writes a real
            // duration.
            efecto.m_ttl = 5f;
            ItemManager.Instance.AddStatusEffect(new CustomStatusEffect(efecto, false));
            return efecto;
        }
    }

    /// <summary>
    /// Base de los estados: aplica la duración configurada al empezar.
    /// </summary>
    public abstract class SE_JD_Base : StatusEffect
    {
        /// <summary>
        /// Setup passes the returned instance to Duracion, which matches it by reference. A
        /// subclass returning the wrong property would get that other state's duration.
        /// </summary>
        protected abstract StatusEffect EstadoRegistrado();

        /// <summary>
        /// m_ttl is set before base.Setup so the effect starts with the final duration. For
        /// example, a boss hit by Congelado with a configured 4 s and a JefesDuracionControl of 0.5
        /// stays frozen for 2 s.
        /// </summary>
        public override void Setup(Character character)
        {
            m_ttl = EstadosJuramento.Duracion(EstadoRegistrado());
            // En los jefes, los estados de control duran menos según la configuración.
            if (character != null && character.IsBoss() && EsControl())
                m_ttl *= ConfigJuramento.JefesDuracionControl.Value;
            base.Setup(character);
        }

        /// <summary>
        /// Congelado and Ralentizado return true, so only they are shortened on bosses.
        /// </summary>
        protected virtual bool EsControl() => false;
    }

    /// <summary>Electrificado: sobrecargado.</summary>
    public class SE_JD_Electrificado : SE_JD_Base
    {
        protected override StatusEffect EstadoRegistrado() => EstadosJuramento.Electrificado;
    }

    /// <summary>Congelado: inmovilizado por el hielo.</summary>
    public class SE_JD_Congelado : SE_JD_Base
    {
        protected override StatusEffect EstadoRegistrado() => EstadosJuramento.Congelado;
        protected override bool EsControl() => true;

        public override void Setup(Character character)
        {
            // base.Setup runs first so that m_character is set before Congelar reads it.
            base.Setup(character);
            Congelar(true);
        }

        public override void Stop()
        {
            Congelar(false);
            base.Stop();
        }

        /// <summary>
        /// Falls back to m_character when no character is passed. Non-bosses are held at speed 0.
        /// For a boss with JefesCongeladoRalentiza at 0.3, speed is multiplied by 0.7.
        /// </summary>
        public override void ModifySpeed(float baseSpeed, ref float speed, Character character, Vector3 dir)
        {
            Character objetivo = character != null ? character : m_character;
            speed *= objetivo != null && objetivo.IsBoss()
                ? 1f - ConfigJuramento.JefesCongeladoRalentiza.Value
                : 0f;
        }

        /// <summary>
        /// Freezes the animator by setting its speed to 0, and Stop sets it back to 1. Bosses and
        /// players keep their animation, and a missing animator is passed over by the
        /// null-conditional call.
        /// </summary>
        private void Congelar(bool activo)
        {
            if (m_character == null || m_character.IsBoss() || m_character.IsPlayer()) return;
            Habilidades.Combate.Animacion(m_character)?.SetSpeed(activo ? 0f : 1f);
        }
    }

    /// <summary>Ralentizado: escarcha que entorpece los movimientos.</summary>
    public class SE_JD_Ralentizado : SE_JD_Base
    {
        protected override StatusEffect EstadoRegistrado() => EstadosJuramento.Ralentizado;
        protected override bool EsControl() => true;

        /// <summary>
        /// The reduction is scaled on bosses before it is applied. For example, a Ralentizacion of
        /// 0.4 times a JefesRalentizacion of 0.5 gives 0.2, so speed is multiplied by 0.8.
        /// </summary>
        public override void ModifySpeed(float baseSpeed, ref float speed, Character character, Vector3 dir)
        {
            Character objetivo = character != null ? character : m_character;
            float reduccion = ConfigJuramento.Ralentizacion.Value;
            if (objetivo != null && objetivo.IsBoss())
                reduccion *= ConfigJuramento.JefesRalentizacion.Value;
            speed *= 1f - reduccion;
        }
    }

    /// <summary>Ira de Thor: al jugador le sube la velocidad y el ataque.</summary>
    public class SE_JD_IraDeThor : SE_JD_Base
    {
        protected override StatusEffect EstadoRegistrado() => EstadosJuramento.IraDeThor;

        /// <summary>
        /// Speed and attack share the same bonus. An IraBonus of 0.25 makes both 1.25 times their
        /// base.
        /// </summary>
        public override void ModifySpeed(float baseSpeed, ref float speed, Character character, Vector3 dir)
        {
            speed *= 1f + ConfigJuramento.IraBonus.Value;
        }

        public override void ModifyAttack(Skills.SkillType skill, ref HitData hitData)
        {
            hitData.m_damage.Modify(1f + ConfigJuramento.IraBonus.Value);
        }
    }

    /// <summary>
    /// Marcado (runa de Odín): una marca brillante visible sobre la cabeza, y todo
    /// ataque de un jugador hace más daño al marcado.
    /// </summary>
    public class SE_JD_Marcado : SE_JD_Base
    {
        // Destellos cada cierto tiempo, no cada frame.
        private float _proximoDestello;

        protected override StatusEffect EstadoRegistrado() => EstadosJuramento.Marcado;

        /// <summary>
        /// The flash is throttled to once every 0.8 s. The run-time check returns before the
        /// rune-prefab check, so a marked target with the mod's own rune only pays the time check
        /// each frame.
        /// </summary>
        public override void UpdateStatusEffect(float dt)
        {
            base.UpdateStatusEffect(dt);
            if (m_character == null || m_character.IsDead() || Time.time < _proximoDestello) return;
            _proximoDestello = Time.time + 0.8f;
            // Si el mod trae runa propia no destella sobre la cabeza: ya se muestra la runa.
            if (CatalogoEfectos.TienePropio(Habilidades.Odin.ProyectilRunico.PrefabMarca)) return;
            // The flash sits 0.4 units above the character's top point so it is not hidden inside
            // the model.
            Vector3 sobreCabeza = m_character.GetTopPoint() + Vector3.up * 0.4f;
            EfectosRed.Reproducir("fx_DvergerMage_Mistile_die", sobreCabeza);
        }

        /// <summary>
        /// Only hits whose attacker is a Player are amplified. For example, a MarcadoBonus of 0.3
        /// on a boss with JefesBonusDanio at 0.5 gives a bonus of 0.15, so the hit is multiplied by
        /// 1.15.
        /// </summary>
        public override void OnDamaged(HitData hit, Character attacker)
        {
            base.OnDamaged(hit, attacker);
            if (hit == null || !(attacker is Player)) return;
            float bonus = ConfigJuramento.MarcadoBonus.Value;
            if (m_character != null && m_character.IsBoss())
                bonus *= ConfigJuramento.JefesBonusDanio.Value;
            hit.ApplyModifier(1f + bonus);
        }
    }

    /// <summary>
    /// Oculto (Loki): el jugador no tiene sigilo que perder y hace menos ruido.
    /// El estado se guarda en el ZDO del jugador para que lo vean también los
    /// enemigos que procesa el servidor.
    /// </summary>
    public class SE_JD_Oculto : SE_JD_Base
    {
        /// <summary>
        /// Marcar writes this key to the player's ZDO and EstaOculto reads it, so the hidden flag
        /// travels with the networked object and not with the local effect.
        /// </summary>
        private const string ClaveZdo = "JD_Oculto";
        private float _proximoHumo;

        protected override StatusEffect EstadoRegistrado() => EstadosJuramento.Oculto;

        /// <summary>
        /// Returns false when the player is null or the network view is missing or not valid.
        /// </summary>
        public static bool EstaOculto(Player jugador)
        {
            ZNetView nview = jugador != null ? jugador.GetComponent<ZNetView>() : null;
            return nview != null && nview.IsValid() && nview.GetZDO().GetBool(ClaveZdo);
        }

        /// <summary>
        /// Only the owner of the player's network view writes the flag, so peers that do not own
        /// the player leave it alone.
        /// </summary>
        private void Marcar(bool valor)
        {
            ZNetView nview = m_character != null ? m_character.GetComponent<ZNetView>() : null;
            if (nview != null && nview.IsValid() && nview.IsOwner())
                nview.GetZDO().Set(ClaveZdo, valor);
        }

        /// <summary>
        /// Marks the player as hidden after base.Setup, and shows the center-screen message only to
        /// the local player who is hiding.
        /// </summary>
        public override void Setup(Character character)
        {
            base.Setup(character);
            Marcar(true);
            if (character == Player.m_localPlayer)
                Player.m_localPlayer.Message(MessageHud.MessageType.Center, "<color=#b48cff>" + Idioma.T("Te ocultas en las sombras", "You hide in the shadows") + "</color>");
        }

        /// <summary>
        /// The flag is cleared first, so the player counts as visible even if the effect and
        /// message code that follows fails. base.Stop runs last.
        /// </summary>
        public override void Stop()
        {
            Marcar(false);
            if (m_character != null && m_character == Player.m_localPlayer)
            {
                // Solo se avisa si el ocultamiento no se acaba de delatar atacando.
                if (Time.time - Habilidades.Loki.GolpeSombrio.UltimoGolpe > 0.5f)
                    Player.m_localPlayer.Message(MessageHud.MessageType.Center, Idioma.T("Vuelves a ser visible", "You are visible again"));
                // Si queda bonus de golpe sombrío, se deja al menos 3 s para usarlo.
                var bonusSombra = Habilidades.Loki.GolpeSombrio.Bonus > 0f && EstadosJuramento.GolpeSombrio != null
                    ? Player.m_localPlayer.GetSEMan().GetStatusEffect(EstadosJuramento.GolpeSombrio.NameHash())
                    : null;
                // For example, a pending Golpe Sombrío with 1.2 s left is restarted with a 3 s
                // lifetime. ResetTime clears the elapsed time and m_ttl becomes 3, so exactly 3 s
                // remain.
                if (bonusSombra != null && bonusSombra.GetRemaningTime() < 3f)
                {
                    bonusSombra.ResetTime();
                    bonusSombra.m_ttl = 3f;
                }
                EfectosRed.Reproducir("fx_blobtar_tarball_hit", m_character.transform.position, Quaternion.identity, 1.3f, EfectosRed.VidaPorDefecto);
                EfectosRed.Reproducir("sfx_ghost_attack", m_character.transform.position);
            }
            base.Stop();
        }

        /// <summary>
        /// Replaces the stealth value with 0, whatever the base value is.
        /// </summary>
        public override void ModifyStealth(float baseStealth, ref float stealth)
        {
            stealth = 0f;
        }

        /// <summary>
        /// Cuts noise to a fifth; for example, 100 becomes 20.
        /// </summary>
        public override void ModifyNoise(float baseNoise, ref float noise)
        {
            noise *= 0.2f;
        }

        // Volutas de humo alrededor mientras dura.
        public override void UpdateStatusEffect(float dt)
        {
            // The smoke is throttled to once every 1.2 s. Unlike the flashes of Marcado and
            // Confundido, there is no dead check here.
            base.UpdateStatusEffect(dt);
            if (m_character == null || Time.time < _proximoHumo) return;
            _proximoHumo = Time.time + 1.2f;
            EfectosRed.Reproducir("fx_blobtar_tarball_hit", m_character.transform.position, Quaternion.identity, 0.6f, EfectosRed.VidaPorDefecto);
        }
    }
    /// <summary>
    /// Golpe sombrío: si el estado acaba antes de que el jugador pegue el golpe,
    /// el bonus de daño pendiente se pierde.
    /// </summary>
    public class SE_JD_GolpeSombrio : SE_JD_Base
    {
        protected override StatusEffect EstadoRegistrado() => EstadosJuramento.GolpeSombrio;

        /// <summary>
        /// The pending bonus is only cleared on the local player's copy, because the bonus is a
        /// single static value for that player.
        /// </summary>
        public override void Stop()
        {
            if (m_character == Player.m_localPlayer)
                Habilidades.Loki.GolpeSombrio.Bonus = 0f;
            base.Stop();
        }
    }

    /// <summary>
    /// Confundido: el enemigo desorientado muestra destellos sobre la cabeza mientras dura.
    /// </summary>
    public class SE_JD_Confundido : SE_JD_Base
    {
        private float _proximoDestello;

        protected override StatusEffect EstadoRegistrado() => EstadosJuramento.Confundido;

        /// <summary>
        /// The flash is throttled to once per second and sits 0.3 units above the top point.
        /// </summary>
        public override void UpdateStatusEffect(float dt)
        {
            base.UpdateStatusEffect(dt);
            if (m_character == null || m_character.IsDead() || Time.time < _proximoDestello) return;
            _proximoDestello = Time.time + 1f;
            EfectosRed.Reproducir("vfx_ghost_spawn", m_character.GetTopPoint() + Vector3.up * 0.3f);
        }
    }

    /// <summary>Mojado: empapado por el mar.</summary>
    public class SE_JD_Mojado : SE_JD_Base
    {
        protected override StatusEffect EstadoRegistrado() => EstadosJuramento.Mojado;
    }

    /// <summary>
    /// Viento a favor (Njörðr): mientras el jugador esté en el barco, este gana un empuje
    /// hacia adelante a cada instante. Solo el dueño del barco mete la fuerza;
    /// tope de velocidad para no volar.
    /// </summary>
    public class SE_JD_VientoFavor : SE_JD_Base
    {
        /// <summary>
        /// Built once through Harmony to read the ship's Rigidbody, which is stored in a field
        /// named m_body.
        /// </summary>
        private static readonly HarmonyLib.AccessTools.FieldRef<Ship, Rigidbody> _cuerpoBarco =
            HarmonyLib.AccessTools.FieldRefAccess<Ship, Rigidbody>("m_body");

        private float _proximaEspuma;

        protected override StatusEffect EstadoRegistrado() => EstadosJuramento.VientoFavor;

        /// <summary>
        /// Pushes the ship the player is standing on each update. Only the ship's owner applies the
        /// force, so peers do not each add their own push. The push only happens while forward
        /// speed is below the cap: with a cap of 10, a forward speed of 8 gets pushed and 10.5 does
        /// not. Foam is still spawned every 0.7 s, 4 units ahead of the ship.
        /// </summary>
        public override void UpdateStatusEffect(float dt)
        {
            base.UpdateStatusEffect(dt);
            Player jugador = m_character as Player;
            Ship barco = jugador != null ? jugador.GetStandingOnShip() : null;
            if (barco == null || !barco.IsOwner()) return;
            Rigidbody cuerpo = _cuerpoBarco(barco);
            if (cuerpo == null) return;
            Vector3 avante = barco.transform.forward;
            // Only the velocity along the bow counts, so sideways or backward drift does not block
            // the push.
            if (Vector3.Dot(cuerpo.linearVelocity, avante) < ConfigJuramento.VientoVelocidadMaxima.Value)
                cuerpo.AddForce(avante * ConfigJuramento.VientoAceleracion.Value, ForceMode.Acceleration);
            if (Time.time >= _proximaEspuma)
            {
                _proximaEspuma = Time.time + 0.7f;
                EfectosRed.Reproducir("fx_float_hitwater", barco.transform.position + avante * 4f);
            }
        }
    }
}
