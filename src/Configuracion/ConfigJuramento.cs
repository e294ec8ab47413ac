/*
 * Binds the mod's tunable settings as static BepInEx ConfigEntry fields and moves older config
 * files up to the current defaults. Inicializar binds the general, offering, unlock, favor,
 * status, key and interface entries. It then points six ultimate-duration fields at the single
 * DuracionDefinitivas entry, calls one initializer per god or topic, and binds the PvP flag last.
 * Most entries go through Servidor, which tags the description and sets IsAdminOnly; keys,
 * interface settings and the debug flag are bound plainly. Migrar binds VersionConfig and runs
 * numbered reset steps over fields that Inicializar must already have filled. ObtenerOfrenda maps
 * a god to its offering.
 */
using BepInEx.Configuration;
using JuramentoDioses.Clases;
using UnityEngine;

namespace JuramentoDioses.Configuracion
{
    // Configuración del mod. Todas las constantes de gameplay son editables aquí.
    public static class ConfigJuramento
    {
        // --- General ---
        public static ConfigEntry<bool> ModoDepuracion;

        // --- Favor y desbloqueos ---
        public static ConfigEntry<string> OfrendaThor;
        /// <summary>
        /// The seven offering entries store prefab names as strings and are read back through
        /// ObtenerOfrenda, which returns the entry's current Value on every call, so an edited
        /// value is picked up without binding again. OfrendaNjord is also reset to its default by
        /// version step 5 of Migrar.
        /// </summary>
        public static ConfigEntry<string> OfrendaSkadi;
        public static ConfigEntry<string> OfrendaFreyja;
        public static ConfigEntry<string> OfrendaSurtr;
        public static ConfigEntry<string> OfrendaOdin;
        public static ConfigEntry<string> OfrendaLoki;
        public static ConfigEntry<string> OfrendaNjord;
        /// <summary>
        /// Both unlock entries hold global boss key strings. They are bound in section "3 -
        /// Desbloqueos" under the shorter keys ClaveHabilidad2 and ClaveDefinitiva, so the key
        /// names in the file differ from these field names.
        /// </summary>
        public static ConfigEntry<string> ClaveDesbloqueoHabilidad2;
        public static ConfigEntry<string> ClaveDesbloqueoDefinitiva;
        /// <summary>
        /// Favor amounts share the 0 to 100 range created at the start of the favor block in
        /// Inicializar. Because BepInEx clamps on every set, including when a stored text value is
        /// loaded, a 250 in the file is held as 100.
        /// </summary>
        public static ConfigEntry<float> FavorPorGolpe;
        public static ConfigEntry<float> FavorPorGolpeHabilidad;
        public static ConfigEntry<float> FavorPorApoyo;
        /// <summary>
        /// CooldownDefinitivas is bound in section "4 - Favor divino" rather than next to the
        /// ultimates, with its own 0 to 600 range. Version step 4 of Migrar resets it to its
        /// default of 0.
        /// </summary>
        public static ConfigEntry<float> CooldownDefinitivas;

        public static ConfigEntry<float> FavorPorUsoHabilidad;
        public static ConfigEntry<float> FavorPorBloqueo;
        public static ConfigEntry<float> FavorPorMuerte;
        /// <summary>
        /// DanioGlobal sits in section "1 - General" next to ModoDepuracion, yet it goes through
        /// Servidor, so it carries the server tag and IsAdminOnly while ModoDepuracion does not.
        /// Its range is 0 to 10.
        /// </summary>
        public static ConfigEntry<float> DanioGlobal;
        /// <summary>
        /// The three status durations all use a 0.5 to 60 second range, so a stored 0 is raised to
        /// 0.5 by the range clamp instead of being kept.
        /// </summary>
        public static ConfigEntry<float> DuracionElectrificado;
        public static ConfigEntry<float> DuracionCongelado;
        public static ConfigEntry<float> DuracionRalentizado;
        /// <summary>
        /// Ralentizacion is capped at 0.95, not at 1. A stored 1.2 is clamped to 0.95, so the entry
        /// can never hold a value of 1 or more.
        /// </summary>
        public static ConfigEntry<float> Ralentizacion;

        // --- Thor ---
        public static ConfigEntry<float> GolpeCooldown;
        /// <summary>
        /// Thor's entries are bound in InicializarThor under section "8 - Thor", with keys prefixed
        /// GolpeTronante_, CargaTronante_ and IraDeThor_. GolpeAlcance and GolpeMultiplicador are
        /// among the entries reset by version step 2 of Migrar.
        /// </summary>
        public static ConfigEntry<float> GolpeCoste;
        public static ConfigEntry<float> GolpeAlcance;
        public static ConfigEntry<float> GolpeAngulo;
        public static ConfigEntry<float> GolpeMultiplicador;
        public static ConfigEntry<float> CargaCooldown;
        public static ConfigEntry<float> CargaCoste;
        public static ConfigEntry<float> CargaDistancia;
        public static ConfigEntry<float> CargaDuracion;
        public static ConfigEntry<float> CargaMultiplicador;
        // --- Carga Tronante (saltos del rayo) ---
        public static ConfigEntry<float> CargaRadioSalto;
        public static ConfigEntry<float> CargaMultiplicadorSalto;
        /// <summary>
        /// CargaSaltos is the only Thor entry bound without Servidor. It calls config.Bind directly
        /// with an int range of 0 to 10 and writes the same " [Servidor]" tag and IsAdminOnly
        /// attribute by hand, so it ends up configured the way Servidor would leave it.
        /// </summary>
        public static ConfigEntry<int> CargaSaltos;
        /// <summary>
        /// IraDuracion has no key of its own. Inicializar assigns it the same ConfigEntry object as
        /// DuracionDefinitivas, so reading or setting either one affects both, and the field stays
        /// null until that assignment runs.
        /// </summary>
        public static ConfigEntry<float> IraDuracion;
        public static ConfigEntry<float> IraRadio;
        public static ConfigEntry<float> IraIntervalo;
        public static ConfigEntry<float> IraMultiplicador;
        public static ConfigEntry<float> IraBonus;
        public static ConfigEntry<float> IraEscalaEfecto;
        /// <summary>
        /// IraEfectoRayo holds a prefab name string bound through Servidor with no range. Neither
        /// it nor IraEscalaEfecto appears in any step of Migrar, so an edited value is never reset
        /// by a version step.
        /// </summary>
        public static ConfigEntry<string> IraEfectoRayo;

        // --- Skadi ---
        public static ConfigEntry<float> FlechaCooldown;
        public static ConfigEntry<float> FlechaCoste;
        /// <summary>
        /// FlechaMultiplicador is listed in both version step 2 and step 4 of Migrar. A file with
        /// VersionConfig below 2 therefore has it reset twice, and the second reset writes the same
        /// default again.
        /// </summary>
        public static ConfigEntry<float> FlechaMultiplicador;
        public static ConfigEntry<float> FlechaVelocidad;
        public static ConfigEntry<float> FlechaRadioRalentizar;
        public static ConfigEntry<float> TrampaCooldown;
        public static ConfigEntry<float> TrampaCoste;
        public static ConfigEntry<float> TrampaDuracion;
        public static ConfigEntry<float> TrampaActivacion;
        public static ConfigEntry<float> TrampaRadio;
        public static ConfigEntry<float> TrampaMultiplicador;
        /// <summary>
        /// TrampaMaximo is bound directly with config.Bind as an int entry limited to 1 to 10.
        /// Unlike the float Skadi entries around it, whose range starts at 0, a stored 0 is clamped
        /// up to 1.
        /// </summary>
        public static ConfigEntry<int> TrampaMaximo;
        /// <summary>
        /// VentiscaDuracion is one of the six aliases of DuracionDefinitivas and is never bound
        /// under a Skadi key. Setting it through this field changes the shared
        /// "DuracionDefinitivas" value for every god that reads an alias.
        /// </summary>
        public static ConfigEntry<float> VentiscaDuracion;
        public static ConfigEntry<float> VentiscaRadio;
        public static ConfigEntry<float> VentiscaDanioPorSegundo;
        public static ConfigEntry<float> VentiscaTiempoCongelar;

        // --- Freyja ---
        public static ConfigEntry<float> LuzCooldown;
        public static ConfigEntry<float> LuzCoste;
        public static ConfigEntry<float> LuzRadio;
        /// <summary>
        /// LuzCura, LuzRegeneracion, EgidaAbsorcion, EgidaReflejo and BendicionRegeneracion use the
        /// 0 to 1 fraccion range of InicializarFreyja. The other Freyja entries use its 0 to 1000
        /// positivo range.
        /// </summary>
        public static ConfigEntry<float> LuzCura;
        public static ConfigEntry<float> LuzRegeneracion;
        public static ConfigEntry<float> LuzDuracionRegeneracion;
        public static ConfigEntry<float> EgidaCooldown;
        public static ConfigEntry<float> EgidaCoste;
        public static ConfigEntry<float> EgidaAlcance;
        public static ConfigEntry<float> EgidaAbsorcion;
        public static ConfigEntry<float> EgidaDuracion;
        public static ConfigEntry<float> EgidaRadioEstallido;
        /// <summary>
        /// BendicionDuracion is the same object as DuracionDefinitivas once Inicializar has run. It
        /// is not one of the Freyja keys, so InicializarFreyja never binds it, and BendicionRadio
        /// next to it is a separate key that version step 4 resets.
        /// </summary>
        public static ConfigEntry<float> BendicionDuracion;
        public static ConfigEntry<float> BendicionRadio;
        public static ConfigEntry<float> BendicionRegeneracion;
        public static ConfigEntry<float> LuzDanio;
        public static ConfigEntry<float> EgidaReflejo;
        public static ConfigEntry<float> EgidaDanioEstallido;
        public static ConfigEntry<float> BendicionNovaDanio;
        public static ConfigEntry<float> BendicionNovaRadio;
        public static ConfigEntry<float> BendicionPulsoDanio;
        public static ConfigEntry<float> BendicionPulsoRadio;
        public static ConfigEntry<float> RepresaliaDanio;
        public static ConfigEntry<float> RepresaliaRadio;
        /// <summary>
        /// The three Represalia entries are the last bound by InicializarFreyja, all with the
        /// positivo range. Only RepresaliaDanio is touched by Migrar, in version step 2.
        /// </summary>
        public static ConfigEntry<float> RepresaliaEnfriamiento;
        // --- PvP y combos ---
        public static ConfigEntry<bool> SinDanioEntreJugadores;
        /// <summary>
        /// The combo entries get their own positivo range of 0 to 10000, ten times the per-god
        /// limit. EstallidoPorcentajeVida is held to 0 to 1 and InspiracionBonus to 0 to 2 instead.
        /// </summary>
        public static ConfigEntry<float> EstallidoRadio;
        public static ConfigEntry<float> EstallidoDanioMinimo;
        public static ConfigEntry<float> EstallidoPorcentajeVida;
        public static ConfigEntry<float> EstallidoEnfriamiento;
        public static ConfigEntry<float> InspiracionDuracion;
        public static ConfigEntry<float> InspiracionBonus;

        // --- Surtr ---
        public static ConfigEntry<string> SurtrBastonFuego;
        /// <summary>
        /// The Surtr entries are bound in InicializarSurtr, which runs after InicializarCombos.
        /// SurtrBastonFuego, declared just above, stores an item name string with no range.
        /// </summary>
        public static ConfigEntry<float> BolaCooldown;
        public static ConfigEntry<float> BolaCoste;
        public static ConfigEntry<float> BolaMultiplicador;
        public static ConfigEntry<float> BolaVelocidad;
        public static ConfigEntry<float> BolaRadio;
        public static ConfigEntry<float> EmbestidaCooldown;
        public static ConfigEntry<float> EmbestidaCoste;
        public static ConfigEntry<float> EmbestidaDistancia;
        public static ConfigEntry<float> EmbestidaDuracion;
        public static ConfigEntry<float> EmbestidaMultiplicador;
        public static ConfigEntry<float> EmbestidaDuracionEstela;
        public static ConfigEntry<float> EmbestidaDanioEstela;
        public static ConfigEntry<float> EmbestidaRadioExplosion;
        /// <summary>
        /// LluviaDuracion is another alias of DuracionDefinitivas. Only the radius, interval,
        /// damage and meteor radius of the rain are bound under section "12 - Surtr" keys.
        /// </summary>
        public static ConfigEntry<float> LluviaDuracion;
        public static ConfigEntry<float> LluviaRadio;
        public static ConfigEntry<float> LluviaIntervalo;
        public static ConfigEntry<float> LluviaMultiplicador;
        public static ConfigEntry<float> LluviaRadioMeteoro;
        /// <summary>
        /// FuriaBonus is limited to 0 to 2, unlike the 0 to 1000 range used by most other Surtr
        /// entries.
        /// </summary>
        public static ConfigEntry<float> FuriaBonus;

        // --- Odín ---
        public static ConfigEntry<float> OdinBonusEspiritual;
        /// <summary>
        /// DuracionMarcado uses InicializarOdin's 0 to 1000 range, while MarcadoBonus, bound right
        /// after it, is capped at 5 and is reset by version step 5.
        /// </summary>
        public static ConfigEntry<float> DuracionMarcado;
        public static ConfigEntry<float> MarcadoBonus;
        public static ConfigEntry<float> ProyectilCooldown;
        public static ConfigEntry<float> ProyectilCoste;
        public static ConfigEntry<float> ProyectilMultiplicador;
        public static ConfigEntry<float> ProyectilVelocidad;
        public static ConfigEntry<float> ProyectilAlcance;
        public static ConfigEntry<float> GungnirCooldown;
        public static ConfigEntry<float> GungnirCoste;
        public static ConfigEntry<float> GungnirMultiplicador;
        public static ConfigEntry<float> GungnirDistancia;
        public static ConfigEntry<float> GungnirVelocidad;
        /// <summary>
        /// OcasoMultiplicador and OcasoIntervalo are both listed in version steps 4 and 5 of
        /// Migrar, so a file below version 4 has them reset twice to the same defaults.
        /// </summary>
        public static ConfigEntry<float> OcasoMultiplicador;
        public static ConfigEntry<float> OcasoRadio;
        public static ConfigEntry<float> OcasoAlcance;
        public static ConfigEntry<float> OcasoAviso;
        public static ConfigEntry<float> OcasoIntervalo;
        public static ConfigEntry<float> OcasoFinal;

        // --- Jefes ---
        public static ConfigEntry<float> JefesDuracionControl;
        /// <summary>
        /// The boss entries share one 0 to 1 fraction range in InicializarJefes. The exception is
        /// JefesVenOcultos, a bool bound through Servidor with no range.
        /// </summary>
        public static ConfigEntry<float> JefesCongeladoRalentiza;
        public static ConfigEntry<float> JefesRalentizacion;
        public static ConfigEntry<float> JefesBonusDanio;
        public static ConfigEntry<bool> JefesVenOcultos;

        // --- Njörðr ---
        public static ConfigEntry<float> DuracionMojado;
        /// <summary>
        /// The Descarga entries are bound in InicializarNjord next to DuracionMojado.
        /// DescargaPorcentajeVida uses the same 0 to 1000 positivo range as the rest of that method
        /// rather than a 0 to 1 fraction range.
        /// </summary>
        public static ConfigEntry<float> DescargaPorcentajeVida;
        public static ConfigEntry<float> DescargaDanioMinimo;
        public static ConfigEntry<float> DescargaRadio;
        public static ConfigEntry<float> GeiserCooldown;
        public static ConfigEntry<float> GeiserCoste;
        public static ConfigEntry<float> GeiserMultiplicador;
        public static ConfigEntry<float> GeiserAlcance;
        public static ConfigEntry<float> GeiserRadio;
        public static ConfigEntry<float> GeiserRetardo;
        public static ConfigEntry<float> GeiserLanzamiento;
        public static ConfigEntry<float> OleadaCooldown;
        public static ConfigEntry<float> OleadaCoste;
        public static ConfigEntry<float> OleadaMultiplicador;
        public static ConfigEntry<float> OleadaDistancia;
        public static ConfigEntry<float> OleadaAncho;
        public static ConfigEntry<float> OleadaVelocidad;
        public static ConfigEntry<float> OleadaEmpuje;
        public static ConfigEntry<float> OleadaRompiente;
        /// <summary>
        /// FuriaMarDuracion is the Njörðr alias of DuracionDefinitivas. InicializarNjord binds the
        /// whirlpool's radius, reach, damage, interval and pull, but never a duration.
        /// </summary>
        public static ConfigEntry<float> FuriaMarDuracion;
        public static ConfigEntry<float> FuriaMarRadio;
        public static ConfigEntry<float> FuriaMarAlcance;
        public static ConfigEntry<float> FuriaMarMultiplicador;
        public static ConfigEntry<float> FuriaMarIntervalo;
        public static ConfigEntry<float> FuriaMarTiron;
        /// <summary>
        /// The three Viento entries are the last bound by InicializarNjord and use its 0 to 1000
        /// positivo range. None of them is reset by Migrar.
        /// </summary>
        public static ConfigEntry<float> VientoDuracion;
        public static ConfigEntry<float> VientoAceleracion;
        public static ConfigEntry<float> VientoVelocidadMaxima;

        /// <summary>
        /// Each Armas entry is one comma-separated string per god, bound in section "16 - Armas
        /// obligatorias". Migrar resets ArmasThor in steps 6 and 7, ArmasSkadi and ArmasOdin in
        /// step 6, and ArmasLoki in step 7; the others are never reset.
        /// </summary>
        public static ConfigEntry<string> ArmasThor;
        public static ConfigEntry<string> ArmasSkadi;
        public static ConfigEntry<string> ArmasFreyja;
        public static ConfigEntry<string> ArmasSurtr;
        public static ConfigEntry<string> ArmasOdin;
        public static ConfigEntry<string> ArmasLoki;
        public static ConfigEntry<string> ArmasNjord;
        /// <summary>
        /// FreyjaRequiereEscudo is a bool bound through Servidor inside InicializarArmas, in the
        /// weapons section rather than with the other Freyja settings.
        /// </summary>
        public static ConfigEntry<bool> FreyjaRequiereEscudo;

        // --- Loki ---
        public static ConfigEntry<float> GolpeSombrioBonus;
        public static ConfigEntry<float> GolpeSombrioDuracion;
        /// <summary>
        /// DuracionConfundido is bound in section "15 - Loki" under the key Confundido_Duracion,
        /// with the 0 to 1000 range shared by the other Loki floats.
        /// </summary>
        public static ConfigEntry<float> DuracionConfundido;
        public static ConfigEntry<float> PasoCooldown;
        public static ConfigEntry<float> PasoCoste;
        public static ConfigEntry<float> PasoMultiplicador;
        public static ConfigEntry<float> PasoVeneno;
        public static ConfigEntry<float> PasoAlcance;
        public static ConfigEntry<float> SenueloCooldown;
        public static ConfigEntry<float> SenueloCoste;
        public static ConfigEntry<float> SenueloVeneno;
        public static ConfigEntry<float> SenueloRadio;
        public static ConfigEntry<float> SenueloRetardo;
        public static ConfigEntry<float> SenueloOculto;
        /// <summary>
        /// RostrosDuracion is the Loki alias of DuracionDefinitivas. RostrosDuracionCopias, bound
        /// separately under MilRostros_DuracionCopias, is a different entry and is the one version
        /// step 5 resets.
        /// </summary>
        public static ConfigEntry<float> RostrosDuracion;
        public static ConfigEntry<float> RostrosRadio;
        public static ConfigEntry<float> RostrosBonus;
        public static ConfigEntry<float> RostrosVeneno;
        public static ConfigEntry<float> RostrosDuracionCopias;
        /// <summary>
        /// RostrosCopias is an int entry because Servidor infers T from the literal 4. Its range is
        /// typed AcceptableValueRange&lt;int&gt; to match, limiting the count to 0 to 12.
        /// </summary>
        public static ConfigEntry<int> RostrosCopias;
        // --- Devoción ---
        public static ConfigEntry<float> DevocionMinimo;
        /// <summary>
        /// The Devoción multipliers and gains share a 0 to 10 range in InicializarDevocion, the
        /// narrowest positivo range among the per-topic initializers.
        /// </summary>
        public static ConfigEntry<float> DevocionMaximo;
        public static ConfigEntry<float> DevocionPorHabilidad;
        public static ConfigEntry<float> DevocionPorDefinitiva;

        /// <summary>
        /// VersionConfig is bound in Migrar, not in Inicializar, so it stays null until Migrar
        /// runs. Its default of 0 makes a file without the key pass through every version step.
        /// </summary>
        public static ConfigEntry<int> VersionConfig;
        /// <summary>
        /// DuracionDefinitivas is the single entry behind IraDuracion, VentiscaDuracion,
        /// BendicionDuracion, LluviaDuracion, FuriaMarDuracion and RostrosDuracion, and is limited
        /// to 3 to 60 seconds. Version step 5 resets it, which changes all six aliases at once.
        /// </summary>
        public static ConfigEntry<float> DuracionDefinitivas;
        /// <summary>
        /// CambiarClima is bound plainly in the interface section, so it carries neither the server
        /// tag nor IsAdminOnly.
        /// </summary>
        public static ConfigEntry<bool> CambiarClima;

        // --- Teclas y HUD ---
        public static ConfigEntry<KeyCode> TeclaHabilidad1;
        /// <summary>
        /// The four keys are bound plainly as KeyCode entries with no acceptable-value limit, so
        /// any KeyCode stored in the file is kept.
        /// </summary>
        public static ConfigEntry<KeyCode> TeclaHabilidad2;
        public static ConfigEntry<KeyCode> TeclaDefinitiva;
        public static ConfigEntry<KeyCode> TeclaLibro;
        public static ConfigEntry<float> HudPosicionX;
        public static ConfigEntry<float> HudPosicionY;
        /// <summary>
        /// HudEscala and HudPosicionY are the only interface entries Migrar changes, and version
        /// step 6 changes them only when they still hold 1 and 10.
        /// </summary>
        public static ConfigEntry<float> HudEscala;
        public static ConfigEntry<bool> EfectosUnityThor;
        public static ConfigEntry<bool> EfectosUnityNjord;
        /// <summary>
        /// IdiomaMod is a string restricted by an AcceptableValueList, so it can only hold one of
        /// the three listed labels.
        /// </summary>
        public static ConfigEntry<string> IdiomaMod;
        public static ConfigEntry<float> IntensidadTemblor;
        public static ConfigEntry<float> VolumenEfectos;
        public static ConfigEntry<bool> UsarIconosDelJuego;

        /// <summary>
        /// Binds every field declared above except VersionConfig, which Migrar binds. Order matters
        /// in one place: DuracionDefinitivas must be bound before the six alias assignments copy
        /// its reference, or those fields would receive null. The per-god initializers each build
        /// their own range objects and bind their own sections, so their order among themselves
        /// does not change any value.
        /// </summary>
        public static void Inicializar(ConfigFile config)
        {
            // ModoDepuracion defaults to true and is bound plainly, so it is neither tagged nor
            // marked IsAdminOnly.
            ModoDepuracion = config.Bind("1 - General", "ModoDepuracion", true,
                "Muestra mensajes extra en el log de BepInEx para depurar.");

            // The offerings go through Servidor with no acceptable-value argument, so
            // valoresAceptados stays null and any string is stored.
            OfrendaThor = Servidor(config, "2 - Clases y ofrendas", "OfrendaThor", "Flint",
                "Prefab del objeto que hay que ofrecer en un altar de jefe para jurar lealtad a Thor.");
            OfrendaSkadi = Servidor(config, "2 - Clases y ofrendas", "OfrendaSkadi", "Feathers",
                "Prefab del objeto que hay que ofrecer en un altar de jefe para jurar lealtad a Skadi.");
            OfrendaFreyja = Servidor(config, "2 - Clases y ofrendas", "OfrendaFreyja", "Dandelion",
                "Prefab del objeto que hay que ofrecer en un altar de jefe para jurar lealtad a Freyja.");
            OfrendaSurtr = Servidor(config, "2 - Clases y ofrendas", "OfrendaSurtr", "Resin",
                "Prefab del objeto que hay que ofrecer en un altar de jefe para jurar lealtad a Surtr.");
            OfrendaOdin = Servidor(config, "2 - Clases y ofrendas", "OfrendaOdin", "GreydwarfEye",
                "Prefab del objeto que hay que ofrecer en un altar de jefe para jurar lealtad a Odín.");
            OfrendaLoki = Servidor(config, "2 - Clases y ofrendas", "OfrendaLoki", "Mushroom",
                "Prefab del objeto que hay que ofrecer en un altar de jefe para jurar lealtad a Loki.");
            OfrendaNjord = Servidor(config, "2 - Clases y ofrendas", "OfrendaNjord", "Blueberries",
                "Prefab del objeto que hay que ofrecer en un altar de jefe para jurar lealtad a Njörðr.");
            // Both unlock entries default to a boss key string and carry no range, so any text is
            // accepted.
            ClaveDesbloqueoHabilidad2 = Servidor(config, "3 - Desbloqueos", "ClaveHabilidad2", "defeated_gdking",
                "Clave global de jefe que desbloquea la segunda habilidad (defeated_gdking = El Anciano). Vacío = siempre desbloqueada.");
            ClaveDesbloqueoDefinitiva = Servidor(config, "3 - Desbloqueos", "ClaveDefinitiva", "defeated_dragon",
                "Clave global de jefe que desbloquea la definitiva (defeated_dragon = Moder). Vacío = siempre desbloqueada.");

            // This positivo range is local to Inicializar and caps favor at 100. Each per-god
            // initializer declares its own positivo with another upper bound, such as 1000, 10 or
            // 10000.
            AcceptableValueRange<float> positivo = new AcceptableValueRange<float>(0f, 100f);
            FavorPorGolpe = Servidor(config, "4 - Favor divino", "PorGolpe", 2f, "Favor ganado por cada golpe de arma o flecha a un enemigo.", positivo);
            // FavorPorGolpeHabilidad defaults to 0 and is reset by version step 4, so a file below
            // version 4 gets 0 back even if it held another amount.
            FavorPorGolpeHabilidad = Servidor(config, "4 - Favor divino", "PorGolpeHabilidad", 0f,
                "Favor por cada enemigo alcanzado por una habilidad (0 = desactivado; el favor de las habilidades va por uso).", positivo);
            FavorPorUsoHabilidad = Servidor(config, "4 - Favor divino", "PorUsoHabilidad", 4f,
                "Favor por usar una habilidad (Z o X) con enemigos cerca, sin importar a cuántos alcance.", positivo);
            FavorPorBloqueo = Servidor(config, "4 - Favor divino", "PorBloqueo", 2f, "Favor por bloquear un golpe con el escudo o el arma.", positivo);
            FavorPorMuerte = Servidor(config, "4 - Favor divino", "PorMuerte", 5f, "Favor por rematar a un enemigo.", positivo);
            FavorPorApoyo = Servidor(config, "4 - Favor divino", "PorApoyo", 5f,
                "Favor ganado por cada aliado curado o protegido (Freyja).",
                positivo);
            // CooldownDefinitivas gets its own 0 to 600 range instead of the 0 to 100 favor range
            // used by the entries just above it.
            CooldownDefinitivas = Servidor(config, "4 - Favor divino", "CooldownDefinitivas", 0f,
                "Segundos de espera extra de las definitivas (C). 0 = sin espera: basta con tener el favor lleno.",
                new AcceptableValueRange<float>(0f, 600f));

            // DanioGlobal is bound through Servidor in section "1 - General" with a range of 0 to
            // 10; a stored 12 is clamped to 10.
            DanioGlobal = Servidor(config, "1 - General", "DanioGlobal", 0.6f,
                "Multiplicador de daño de TODAS las habilidades (para ajustar el equilibrio de golpe).",
                new AcceptableValueRange<float>(0f, 10f));

            // Binding DuracionDefinitivas here, before the six assignments below, is what gives
            // those fields a non-null entry. Its range keeps every shared ultimate duration
            // between 3 and 60 seconds.
            DuracionDefinitivas = Servidor(config, "1 - General", "DuracionDefinitivas", 15f,
                "Segundos que duran TODAS las definitivas (C). El daño de cada una está repartido en pulsos a lo largo de este tiempo.",
                new AcceptableValueRange<float>(3f, 60f));
            // These assignments copy a reference, not a value. The six fields become the same
            // ConfigEntry as DuracionDefinitivas, so a change made through any one of them is read
            // by all seven and written under the one "DuracionDefinitivas" key.
            RostrosDuracion = DuracionDefinitivas;
            FuriaMarDuracion = DuracionDefinitivas;
            LluviaDuracion = DuracionDefinitivas;
            BendicionDuracion = DuracionDefinitivas;
            VentiscaDuracion = DuracionDefinitivas;
            IraDuracion = DuracionDefinitivas;

            // Each status duration is clamped to 0.5 to 60 seconds.
            DuracionElectrificado = Servidor(config, "5 - Estados", "DuracionElectrificado", 5f, "Segundos que dura Electrificado.", new AcceptableValueRange<float>(0.5f, 60f));
            DuracionCongelado = Servidor(config, "5 - Estados", "DuracionCongelado", 2.5f, "Segundos que dura Congelado.", new AcceptableValueRange<float>(0.5f, 60f));
            DuracionRalentizado = Servidor(config, "5 - Estados", "DuracionRalentizado", 3f, "Segundos que dura Ralentizado.", new AcceptableValueRange<float>(0.5f, 60f));
            // Ralentizacion allows 0 to 0.95, so 0.4 is kept as written while a stored 0.99
            // becomes 0.95.
            Ralentizacion = Servidor(config, "5 - Estados", "Ralentizacion", 0.4f, "Velocidad que se pierde con Ralentizado (0.4 = -40 %).", new AcceptableValueRange<float>(0f, 0.95f));

            // Keys are bound with plain config.Bind, with no server tag or IsAdminOnly, and
            // default to Z, X, C and L.
            TeclaHabilidad1 = config.Bind("6 - Teclas", "Habilidad1", KeyCode.Z, "Tecla de la primera habilidad.");
            TeclaHabilidad2 = config.Bind("6 - Teclas", "Habilidad2", KeyCode.X, "Tecla de la segunda habilidad.");
            TeclaDefinitiva = config.Bind("6 - Teclas", "Definitiva", KeyCode.C, "Tecla de la definitiva.");
            TeclaLibro = config.Bind("6 - Teclas", "LibroDeLosDioses", KeyCode.L, "Tecla para abrir y cerrar el Libro de los Dioses.");

            // HudPosicionX has no range. HudPosicionY is stored under the key "HudAltura", not its
            // field name, and version step 6 compares it against 10.
            HudPosicionX = config.Bind("7 - Interfaz", "HudPosicionX", 0f, "Desplazamiento horizontal del HUD de habilidades (píxeles).");
            HudPosicionY = config.Bind("7 - Interfaz", "HudAltura", 45f, "Altura del HUD de habilidades desde el borde inferior (píxeles).");

            // AcceptableValueList clamps an unknown string to its first item, so a stored value
            // other than the three listed labels is read back as "Auto".
            IdiomaMod = config.Bind("7 - Interfaz", "Idioma", "Auto",
                new ConfigDescription("Idioma de los textos del mod. Auto = el del juego (español si Valheim está en español; si no, inglés). / Language of the mod's texts. Auto = the game's language.",
                    new AcceptableValueList<string>("Auto", "Español", "English")));
            // Both effect switches are plain bools in the interface section, with no server tag.
            EfectosUnityThor = config.Bind("7 - Interfaz", "EfectosUnity_Thor", true, "Rayos de la Ira de Thor hechos para el mod, por encima de los efectos del juego. Desactívalo para ver solo los del juego.");
            EfectosUnityNjord = config.Bind("7 - Interfaz", "EfectosUnity_Njord", true, "Ola, géiser y remolino de Njörðr hechos para el mod. Desactívalo para ver solo los efectos del juego.");
            // HudEscala is kept between 0.4 and 1.5. Version step 6 replaces a stored 1 with the
            // 0.75 default.
            HudEscala = config.Bind("7 - Interfaz", "HudEscala", 0.75f, new ConfigDescription("Tamaño del HUD de habilidades (1 = tamaño original).", new AcceptableValueRange<float>(0.4f, 1.5f)));
            // IntensidadTemblor is kept between 0 and 2; a stored 3 becomes 2.
            IntensidadTemblor = config.Bind("7 - Interfaz", "IntensidadTemblor", 1f, new ConfigDescription("Multiplicador del temblor de cámara (0 = sin temblor).", new AcceptableValueRange<float>(0f, 2f)));
            UsarIconosDelJuego = config.Bind("7 - Interfaz", "UsarIconosDelJuego", true, "Usa iconos de objetos y poderes del propio Valheim para las habilidades (desactívalo para usar los PNG del mod).");
            // VolumenEfectos is kept between 0 and 1.5.
            VolumenEfectos = config.Bind("7 - Interfaz", "VolumenEfectos", 0.6f, new ConfigDescription("Volumen de los sonidos de las habilidades (1 = volumen original del juego).", new AcceptableValueRange<float>(0f, 1.5f)));
            // CambiarClima is a plain bool, so it carries no server tag or IsAdminOnly.
            CambiarClima = config.Bind("7 - Interfaz", "CambiarClima", true, "Las definitivas cambian el clima unos segundos para quien está cerca (tormenta con Thor, nevada con Skadi).");

            // The eleven helpers bind disjoint sections, and none of them reads an entry bound by
            // another. DuracionDefinitivas and the aliases are already set at this point, so the
            // Skadi, Freyja, Surtr, Loki, Njörðr and Thor helpers never need to bind a duration.
            InicializarThor(config);
            InicializarSkadi(config);
            InicializarFreyja(config);
            InicializarCombos(config);
            InicializarSurtr(config);
            InicializarDevocion(config);
            InicializarOdin(config);
            InicializarLoki(config);
            InicializarArmas(config);
            InicializarNjord(config);
            InicializarJefes(config);

            // SinDanioEntreJugadores is bound last, with config.Bind, a null range and a
            // hand-written " [Servidor]" tag plus IsAdminOnly. The result matches what Servidor
            // would produce for a bool.
            SinDanioEntreJugadores = config.Bind("1 - General", "SinDanioEntreJugadores", true,
                new ConfigDescription("Los jugadores no se dañan a sí mismos ni a otros jugadores sin el PvP activado (habilidades, explosiones, fuego…). [Servidor]",
                    null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
        }

        /// <summary>
        /// Binds section "14 - Odin" with a local 0 to 1000 range. Speeds and timings get tighter
        /// ranges of their own.
        /// </summary>
        private static void InicializarOdin(ConfigFile config)
        {
            // This range object is local to InicializarOdin and reused for most Odín entries, each
            // of which is clamped to 0 to 1000.
            AcceptableValueRange<float> positivo = new AcceptableValueRange<float>(0f, 1000f);

            // OdinBonusEspiritual uses the 0 to 1000 range, so values well above 1 are accepted.
            OdinBonusEspiritual = Servidor(config, "14 - Odin", "BonusEspiritual", 0.5f,
                "Daño espiritual extra de todas las habilidades de Odín (0.5 = +50 %). Solo afecta a no-muertos.", positivo);
            DuracionMarcado = Servidor(config, "14 - Odin", "Marcado_Duracion", 8f, "Segundos que dura Marcado.", positivo);
            // MarcadoBonus is capped at 5 instead of 1000, so a stored 8 is read back as 5.
            MarcadoBonus = Servidor(config, "14 - Odin", "Marcado_Bonus", 0.35f,
                "Daño extra que reciben de los jugadores los enemigos marcados (0.2 = +20 %).", new AcceptableValueRange<float>(0f, 5f));

            ProyectilCooldown = Servidor(config, "14 - Odin", "ProyectilRunico_Cooldown", 2.5f, "Segundos de espera de Proyectil Rúnico.", positivo);
            ProyectilCoste = Servidor(config, "14 - Odin", "ProyectilRunico_Estamina", 12f, "Estamina que cuesta Proyectil Rúnico.", positivo);
            ProyectilMultiplicador = Servidor(config, "14 - Odin", "ProyectilRunico_Danio", 1f, "Daño = daño del arma × este valor.", positivo);
            // ProyectilVelocidad starts its range at 1, so a stored 0 is raised to 1. Versions
            // steps 3 and 5 both reset it.
            ProyectilVelocidad = Servidor(config, "14 - Odin", "ProyectilRunico_Velocidad", 30f, "Velocidad de la runa (m/s).", new AcceptableValueRange<float>(1f, 500f));
            ProyectilAlcance = Servidor(config, "14 - Odin", "ProyectilRunico_Alcance", 35f, "Metros que recorre la runa.", positivo);

            GungnirCooldown = Servidor(config, "14 - Odin", "Gungnir_Cooldown", 12f, "Segundos de espera de Gungnir.", positivo);
            GungnirCoste = Servidor(config, "14 - Odin", "Gungnir_Estamina", 30f, "Estamina que cuesta Gungnir.", positivo);
            GungnirMultiplicador = Servidor(config, "14 - Odin", "Gungnir_Danio", 1.4f, "Daño a cada enemigo atravesado = daño del arma × este valor.", positivo);
            GungnirDistancia = Servidor(config, "14 - Odin", "Gungnir_Distancia", 25f, "Metros que recorre la lanza.", positivo);
            // GungnirVelocidad shares the 1 to 500 range of the runic projectile speed, so neither
            // speed can be set to 0.
            GungnirVelocidad = Servidor(config, "14 - Odin", "Gungnir_Velocidad", 45f, "Velocidad de la lanza (m/s).", new AcceptableValueRange<float>(1f, 500f));

            // OcasoMultiplicador is reset by version steps 4 and 5 of Migrar.
            OcasoMultiplicador = Servidor(config, "14 - Odin", "OcasoRunico_Danio", 0.11f,
                "Daño de cada oleada = daño del arma × este valor (hay una oleada cada intervalo durante toda la definitiva).", positivo);
            // OcasoIntervalo cannot drop below 0.1, so a stored 0 becomes 0.1.
            OcasoIntervalo = Servidor(config, "14 - Odin", "OcasoRunico_Intervalo", 0.5f, "Segundos entre oleadas.", new AcceptableValueRange<float>(0.1f, 10f));
            // OcasoRadio is reset together with ProyectilVelocidad in version step 3.
            OcasoRadio = Servidor(config, "14 - Odin", "OcasoRunico_Radio", 12f, "Radio del círculo de runas.", positivo);
            OcasoAlcance = Servidor(config, "14 - Odin", "OcasoRunico_Alcance", 30f, "Distancia máxima a la que se puede colocar el círculo.", positivo);
            OcasoFinal = Servidor(config, "14 - Odin", "OcasoRunico_DanioFinal", 1.5f, "Daño de la explosión final = daño del arma × este valor.", positivo);
            // OcasoAviso allows 0 to 10 seconds, so unlike the interval a 0 is kept. Version step
            // 5 resets it.
            OcasoAviso = Servidor(config, "14 - Odin", "OcasoRunico_Aviso", 1f, "Segundos de aviso antes de la primera oleada.", new AcceptableValueRange<float>(0f, 10f));
        }

        /// <summary>
        /// Binds section "18 - Jefes". Four fractions share one 0 to 1 range, and one bool needs no
        /// range.
        /// </summary>
        private static void InicializarJefes(ConfigFile config)
        {
            // The fraccion range means every boss float below stays between 0 and 1, so a stored
            // 1.5 is read back as 1.
            AcceptableValueRange<float> fraccion = new AcceptableValueRange<float>(0f, 1f);

            JefesDuracionControl = Servidor(config, "18 - Jefes", "DuracionControl", 0.5f,
                "Los efectos de control (Congelado, Ralentizado) duran esta fracción en los jefes (0.5 = la mitad).", fraccion);
            JefesCongeladoRalentiza = Servidor(config, "18 - Jefes", "CongeladoRalentiza", 0.3f,
                "Un jefe nunca se congela del todo: Congelado solo lo ralentiza este porcentaje (0.3 = 30 %).", fraccion);
            JefesRalentizacion = Servidor(config, "18 - Jefes", "Ralentizacion", 0.5f,
                "Ralentizado afecta a los jefes con esta fracción de su fuerza (0.5 = la mitad).", fraccion);
            JefesBonusDanio = Servidor(config, "18 - Jefes", "BonusDanio", 0.5f,
                "Los daños extra de Marcado (Odín) y Golpe Sombrío (Loki) contra jefes se multiplican por este valor.", fraccion);
            // JefesVenOcultos goes through Servidor with valoresAceptados left null, the only way
            // a bool is bound there.
            JefesVenOcultos = Servidor(config, "18 - Jefes", "VenOcultos", true,
                "Los jefes ven a los jugadores Ocultos (Loki): la invisibilidad no sirve contra ellos.");
        }

        /// <summary>
        /// Binds section "17 - Njord" with a local 0 to 1000 range. Interval, delay and speed
        /// entries get narrower ranges of their own.
        /// </summary>
        private static void InicializarNjord(ConfigFile config)
        {
            AcceptableValueRange<float> positivo = new AcceptableValueRange<float>(0f, 1000f);

            DuracionMojado = Servidor(config, "17 - Njord", "Mojado_Duracion", 10f, "Segundos que dura Mojado.", positivo);

            // DescargaPorcentajeVida and DescargaDanioMinimo are separate keys. The minimum is an
            // absolute amount, while the percentage defaults to 0.05.
            DescargaPorcentajeVida = Servidor(config, "17 - Njord", "Descarga_PorcentajeVida", 0.05f,
                "Daño de la Descarga (Mojado + Electrificado) = vida máxima del enemigo × este valor.", positivo);
            DescargaDanioMinimo = Servidor(config, "17 - Njord", "Descarga_DanioMinimo", 20f, "Daño mínimo de la Descarga.", positivo);
            DescargaRadio = Servidor(config, "17 - Njord", "Descarga_Radio", 8f, "Radio de la Descarga en cadena.", positivo);

            GeiserCooldown = Servidor(config, "17 - Njord", "GeiserDeMarea_Cooldown", 6f, "Segundos de espera del Géiser de Marea.", positivo);
            GeiserCoste = Servidor(config, "17 - Njord", "GeiserDeMarea_Estamina", 20f, "Estamina que cuesta el Géiser de Marea.", positivo);
            GeiserMultiplicador = Servidor(config, "17 - Njord", "GeiserDeMarea_Danio", 1.1f, "Daño = daño del arma × este valor.", positivo);
            GeiserAlcance = Servidor(config, "17 - Njord", "GeiserDeMarea_Alcance", 20f, "Distancia máxima a la que brota el géiser.", positivo);
            GeiserRadio = Servidor(config, "17 - Njord", "GeiserDeMarea_Radio", 3.5f, "Radio del géiser.", positivo);
            // GeiserRetardo is limited to 0 to 5 seconds, so a stored 8 becomes 5.
            GeiserRetardo = Servidor(config, "17 - Njord", "GeiserDeMarea_Aviso", 0.5f, "Segundos desde que burbujea el suelo hasta que brota.", new AcceptableValueRange<float>(0f, 5f));
            GeiserLanzamiento = Servidor(config, "17 - Njord", "GeiserDeMarea_Lanzamiento", 18f, "Fuerza con la que el géiser lanza a los enemigos por los aires.", positivo);

            // Version step 8 resets five of the Oleada entries: the damage, distance, width, speed
            // and push. It leaves cooldown, cost and breaking damage as they are.
            OleadaCooldown = Servidor(config, "17 - Njord", "Oleada_Cooldown", 14f, "Segundos de espera de Oleada.", positivo);
            OleadaCoste = Servidor(config, "17 - Njord", "Oleada_Estamina", 35f, "Estamina que cuesta Oleada.", positivo);
            OleadaMultiplicador = Servidor(config, "17 - Njord", "Oleada_Danio", 1.1f, "Daño = daño del arma × este valor.", positivo);
            OleadaDistancia = Servidor(config, "17 - Njord", "Oleada_Distancia", 20f, "Metros que avanza la ola.", positivo);
            OleadaAncho = Servidor(config, "17 - Njord", "Oleada_Ancho", 9f, "Anchura de la ola.", positivo);
            // OleadaVelocidad has a floor of 1 and a cap of 200, narrower than the 0 to 1000
            // positivo range used by its neighbours.
            OleadaVelocidad = Servidor(config, "17 - Njord", "Oleada_Velocidad", 12f, "Velocidad de la ola (m/s).", new AcceptableValueRange<float>(1f, 200f));
            OleadaEmpuje = Servidor(config, "17 - Njord", "Oleada_Empuje", 90f, "Fuerza con la que la ola empuja.", positivo);
            OleadaRompiente = Servidor(config, "17 - Njord", "Oleada_DanioRompiente", 0.8f, "Daño del estallido final cuando la ola rompe = daño del arma × este valor.", positivo);

            // FuriaMarRadio starts the whirlpool entries; the duration comes from the
            // FuriaMarDuracion alias instead of a key here.
            FuriaMarRadio = Servidor(config, "17 - Njord", "FuriaDelMar_Radio", 10f, "Radio del remolino.", positivo);
            FuriaMarAlcance = Servidor(config, "17 - Njord", "FuriaDelMar_Alcance", 25f, "Distancia máxima a la que se abre el remolino.", positivo);
            FuriaMarMultiplicador = Servidor(config, "17 - Njord", "FuriaDelMar_Danio", 0.06f, "Daño de cada pulso = daño del arma × este valor.", positivo);
            // FuriaMarIntervalo cannot go below 0.1 seconds, matching the interval floors used by
            // Thor, Surtr and Odín.
            FuriaMarIntervalo = Servidor(config, "17 - Njord", "FuriaDelMar_Intervalo", 0.3f, "Segundos entre pulsos del remolino.", new AcceptableValueRange<float>(0.1f, 10f));
            FuriaMarTiron = Servidor(config, "17 - Njord", "FuriaDelMar_Tiron", 25f, "Fuerza con la que el remolino arrastra al centro.", positivo);

            // The Viento entries all use the positivo range; VientoVelocidadMaxima accepts 0 to
            // 1000.
            VientoDuracion = Servidor(config, "17 - Njord", "VientoAFavor_Duracion", 60f, "Segundos de viento a favor al usar la definitiva en un barco.", positivo);
            VientoAceleracion = Servidor(config, "17 - Njord", "VientoAFavor_Aceleracion", 2f, "Aceleración extra hacia delante del barco (m/s²).", positivo);
            VientoVelocidadMaxima = Servidor(config, "17 - Njord", "VientoAFavor_VelocidadMaxima", 12f,
                "Velocidad a partir de la cual el viento ya no empuja más (m/s).", positivo);
        }

        // Armas con las que cada dios puede usar sus habilidades (tipos de arma separados por comas, vacío = cualquiera)
        private static void InicializarArmas(ConfigFile config)
        {
            // Every Armas entry is a free string bound with no range, so the comma-separated list
            // is stored as typed and never checked here. Version steps 6 and 7 write the default
            // strings back over ArmasThor.
            ArmasThor = Servidor(config, "16 - Armas obligatorias", "Thor", "Axes, Clubs, Unarmed, Pickaxes, Throwing",
                "Armas con las que Thor puede usar sus habilidades. Tipos válidos: Axes, Clubs, Swords, Knives, Spears, Polearms, Bows, Crossbows, ElementalMagic, BloodMagic, Unarmed, Pickaxes, y los tipos que añaden otros mods por su nombre (p. ej. Throwing y Scythes de Therzie Warfare). El comando de consola juramento_armas lista todas las armas cargadas y su tipo. Separados por comas; vacío = cualquier arma.");
            ArmasSkadi = Servidor(config, "16 - Armas obligatorias", "Skadi", "Bows, Crossbows",
                "Armas con las que Skadi puede usar sus habilidades. Tipos válidos: Axes, Clubs, Swords, Knives, Spears, Polearms, Bows, Crossbows, ElementalMagic, BloodMagic, Unarmed, Pickaxes, y los tipos que añaden otros mods por su nombre (p. ej. Throwing y Scythes de Therzie Warfare). El comando de consola juramento_armas lista todas las armas cargadas y su tipo. Separados por comas; vacío = cualquier arma.");
            ArmasFreyja = Servidor(config, "16 - Armas obligatorias", "Freyja", "Swords, Clubs, Axes, Spears, Knives",
                "Armas con las que Freyja puede usar sus habilidades. Tipos válidos: Axes, Clubs, Swords, Knives, Spears, Polearms, Bows, Crossbows, ElementalMagic, BloodMagic, Unarmed, Pickaxes, y los tipos que añaden otros mods por su nombre (p. ej. Throwing y Scythes de Therzie Warfare). El comando de consola juramento_armas lista todas las armas cargadas y su tipo. Separados por comas; vacío = cualquier arma.");
            // FreyjaRequiereEscudo defaults to true and is bound between the Freyja and Surtr
            // weapon lists, in the same section.
            FreyjaRequiereEscudo = Servidor(config, "16 - Armas obligatorias", "FreyjaRequiereEscudo", true,
                "Freyja necesita además un escudo en la otra mano.");
            ArmasSurtr = Servidor(config, "16 - Armas obligatorias", "Surtr", "Swords",
                "Armas con las que Surtr puede usar sus habilidades. Tipos válidos: Axes, Clubs, Swords, Knives, Spears, Polearms, Bows, Crossbows, ElementalMagic, BloodMagic, Unarmed, Pickaxes, y los tipos que añaden otros mods por su nombre (p. ej. Throwing y Scythes de Therzie Warfare). El comando de consola juramento_armas lista todas las armas cargadas y su tipo. Separados por comas; vacío = cualquier arma.");
            ArmasOdin = Servidor(config, "16 - Armas obligatorias", "Odin", "Spears, ElementalMagic, BloodMagic",
                "Armas con las que Odín puede usar sus habilidades. Tipos válidos: Axes, Clubs, Swords, Knives, Spears, Polearms, Bows, Crossbows, ElementalMagic, BloodMagic, Unarmed, Pickaxes, y los tipos que añaden otros mods por su nombre (p. ej. Throwing y Scythes de Therzie Warfare). El comando de consola juramento_armas lista todas las armas cargadas y su tipo. Separados por comas; vacío = cualquier arma.");
            ArmasLoki = Servidor(config, "16 - Armas obligatorias", "Loki", "Knives, Scythes",
                "Armas con las que Loki puede usar sus habilidades. Tipos válidos: Axes, Clubs, Swords, Knives, Spears, Polearms, Bows, Crossbows, ElementalMagic, BloodMagic, Unarmed, Pickaxes, y los tipos que añaden otros mods por su nombre (p. ej. Throwing y Scythes de Therzie Warfare). El comando de consola juramento_armas lista todas las armas cargadas y su tipo. Separados por comas; vacío = cualquier arma.");
            ArmasNjord = Servidor(config, "16 - Armas obligatorias", "Njord", "Spears, Polearms",
                "Armas con las que Njörðr puede usar sus habilidades. Tipos válidos: Axes, Clubs, Swords, Knives, Spears, Polearms, Bows, Crossbows, ElementalMagic, BloodMagic, Unarmed, Pickaxes, y los tipos que añaden otros mods por su nombre (p. ej. Throwing y Scythes de Therzie Warfare). El comando de consola juramento_armas lista todas las armas cargadas y su tipo. Separados por comas; vacío = cualquier arma.");
        }

        /// <summary>
        /// Binds section "15 - Loki" with a local 0 to 1000 range for its floats. The copy count is
        /// an int with its own range.
        /// </summary>
        private static void InicializarLoki(ConfigFile config)
        {
            AcceptableValueRange<float> positivo = new AcceptableValueRange<float>(0f, 1000f);

            // GolpeSombrioBonus defaults to 1 and accepts up to 1000.
            GolpeSombrioBonus = Servidor(config, "15 - Loki", "GolpeSombrio_Bonus", 1f,
                "Daño extra del siguiente golpe tras Paso Sombrío (1 = +100 %).", positivo);
            GolpeSombrioDuracion = Servidor(config, "15 - Loki", "GolpeSombrio_Duracion", 5f, "Segundos para aprovechar el Golpe Sombrío.", positivo);
            DuracionConfundido = Servidor(config, "15 - Loki", "Confundido_Duracion", 3f, "Segundos que un enemigo se queda confundido.", positivo);

            PasoCooldown = Servidor(config, "15 - Loki", "PasoSombrio_Cooldown", 6f, "Segundos de espera de Paso Sombrío.", positivo);
            PasoCoste = Servidor(config, "15 - Loki", "PasoSombrio_Estamina", 20f, "Estamina que cuesta Paso Sombrío.", positivo);
            PasoMultiplicador = Servidor(config, "15 - Loki", "PasoSombrio_Danio", 1f, "Daño perforante = daño del arma × este valor.", positivo);
            PasoVeneno = Servidor(config, "15 - Loki", "PasoSombrio_Veneno", 0.6f, "Veneno = daño del arma × este valor.", positivo);
            PasoAlcance = Servidor(config, "15 - Loki", "PasoSombrio_Alcance", 12f, "Distancia máxima al enemigo.", positivo);

            SenueloCooldown = Servidor(config, "15 - Loki", "Senuelo_Cooldown", 15f, "Segundos de espera de Señuelo.", positivo);
            SenueloCoste = Servidor(config, "15 - Loki", "Senuelo_Estamina", 30f, "Estamina que cuesta Señuelo.", positivo);
            SenueloVeneno = Servidor(config, "15 - Loki", "Senuelo_Veneno", 1.5f, "Veneno de la explosión = daño del arma × este valor.", positivo);
            SenueloRadio = Servidor(config, "15 - Loki", "Senuelo_Radio", 6f, "Radio de la explosión de veneno.", positivo);
            SenueloRetardo = Servidor(config, "15 - Loki", "Senuelo_Retardo", 2.5f, "Segundos hasta que estalla el señuelo.", positivo);
            SenueloOculto = Servidor(config, "15 - Loki", "Senuelo_Oculto", 3f, "Segundos que Loki queda Oculto al dejar el señuelo.", positivo);

            // The Mil Rostros block binds radius, bonus, count, copy duration and poison, but no
            // duration of its own, which comes from the RostrosDuracion alias.
            RostrosRadio = Servidor(config, "15 - Loki", "MilRostros_Radio", 15f, "Radio en el que las copias confunden a los enemigos.", positivo);
            RostrosBonus = Servidor(config, "15 - Loki", "MilRostros_Bonus", 4f, "Daño extra del primer golpe al salir de las sombras (4 = +400 %).", positivo);
            // RostrosCopias is typed int through the literal 4, and its int range clamps a stored
            // 20 down to 12.
            RostrosCopias = Servidor(config, "15 - Loki", "MilRostros_Copias", 4, "Número de copias de Loki que aparecen.", new AcceptableValueRange<int>(0, 12));
            RostrosDuracionCopias = Servidor(config, "15 - Loki", "MilRostros_DuracionCopias", 15f, "Segundos que duran las copias.", positivo);
            RostrosVeneno = Servidor(config, "15 - Loki", "MilRostros_Veneno", 0.8f, "Veneno de cada nube = daño del arma × este valor.", positivo);
        }

        /// <summary>
        /// Binds section "13 - Devocion". All four entries share a 0 to 10 range.
        /// </summary>
        private static void InicializarDevocion(ConfigFile config)
        {
            AcceptableValueRange<float> positivo = new AcceptableValueRange<float>(0f, 10f);

            DevocionMinimo = Servidor(config, "13 - Devocion", "MultiplicadorNivel0", 0.75f, "Multiplicador del daño de las habilidades con Devoción a nivel 0.", positivo);
            DevocionMaximo = Servidor(config, "13 - Devocion", "MultiplicadorNivel100", 1.5f, "Multiplicador del daño de las habilidades con Devoción a nivel 100.", positivo);
            DevocionPorHabilidad = Servidor(config, "13 - Devocion", "SubidaPorHabilidad", 2f, "Cuánto sube Devoción al usar una habilidad.", positivo);
            DevocionPorDefinitiva = Servidor(config, "13 - Devocion", "SubidaPorDefinitiva", 6f, "Cuánto sube Devoción al usar una definitiva.", positivo);
        }

        // Actualiza el archivo de configuración con los valores de versiones anteriores del mod
        public static void Migrar(ConfigFile config)
        {
            // Binding here rather than in Inicializar means VersionConfig only exists once Migrar
            // has run. A file lacking the key gets 0, so every step below runs.
            VersionConfig = config.Bind("1 - General", "VersionConfig", 0,
                "Uso interno: versión de la configuración. No hace falta tocarlo.");

            // Each step tests the stored number, resets its list of entries, writes its own number
            // and saves. A file at 5 runs steps 6, 7 and 8, while a file at 8 runs none.
            if (VersionConfig.Value < 2)
            {
                // Nuevo equilibrio de daño (0.6): se resetean las multiplicaciones a su nuevo valor por defecto
                ConfigEntryBase[] reseteadas = new ConfigEntryBase[]
                {
                    GolpeAlcance, GolpeMultiplicador, CargaMultiplicador, CargaMultiplicadorSalto,
                    IraMultiplicador, FlechaMultiplicador, TrampaMultiplicador, VentiscaDanioPorSegundo,
                    BolaMultiplicador, EmbestidaMultiplicador, EmbestidaDanioEstela, LluviaMultiplicador,
                    LuzDanio, BendicionNovaDanio, BendicionPulsoDanio, RepresaliaDanio,
                    EstallidoDanioMinimo, EstallidoPorcentajeVida
                };
                // The array is typed ConfigEntryBase, so float, int and string entries can share
                // one reset loop through BoxedValue.
                foreach (ConfigEntryBase entrada in reseteadas)
                {
                    // BoxedValue takes the entry's DefaultValue, which is the value passed to Bind
                    // in the initializers, so these initializers must have run first.
                    entrada.BoxedValue = entrada.DefaultValue;
                }
                // Raising the number inside the block lets the next test see the new value. A file
                // starting below 2 falls straight into step 3.
                VersionConfig.Value = 2;
                // Saving after each step writes the new number to disk, so if a later step throws,
                // the finished steps are not repeated on the next run.
                config.Save();
                Registro.Info("Configuración actualizada a la versión 2 (nuevo equilibrio de daño).");
            }

            // Step 3 resets only OcasoRadio and ProyectilVelocidad, each set directly through
            // BoxedValue without an array.
            if (VersionConfig.Value < 3)
            {
                // Odín: nuevos valores predeterminados del radio del círculo de runas y de la
                // velocidad de la runa
                OcasoRadio.BoxedValue = OcasoRadio.DefaultValue;
                ProyectilVelocidad.BoxedValue = ProyectilVelocidad.DefaultValue;

                VersionConfig.Value = 3;
                config.Save();
                Registro.Info("Configuración actualizada a la versión 3 (Odín).");
            }

            // Step 4 repeats several step 2 entries. A file below 2 has IraMultiplicador, for
            // example, reset in both steps.
            if (VersionConfig.Value < 4)
            {
                // Equilibrio y favor: se resetean a su nuevo valor por defecto
                ConfigEntryBase[] reseteadas = new ConfigEntryBase[]
                {
                    IraMultiplicador, FlechaCooldown, FlechaMultiplicador, TrampaMultiplicador,
                    VentiscaDanioPorSegundo, BolaMultiplicador, EmbestidaMultiplicador,
                    EmbestidaDanioEstela, LluviaMultiplicador, BendicionNovaDanio,
                    BendicionPulsoDanio, BendicionRadio, OcasoMultiplicador, OcasoIntervalo,
                    FavorPorGolpe, FavorPorGolpeHabilidad, CooldownDefinitivas
                };
                foreach (ConfigEntryBase entrada in reseteadas)
                {
                    entrada.BoxedValue = entrada.DefaultValue;
                }
                VersionConfig.Value = 4;
                config.Save();
                Registro.Info("Configuración actualizada a la versión 4 (nuevo equilibrio y favor).");
            }

            // Including DuracionDefinitivas resets all six alias fields in one assignment.
            // OfrendaNjord shows that string entries are reset the same way as floats.
            if (VersionConfig.Value < 5)
            {
                // Todas las definitivas duran lo mismo y se retocan Odín y Njörðr
                ConfigEntryBase[] reseteadas = new ConfigEntryBase[]
                {
                    DuracionDefinitivas, IraIntervalo, IraMultiplicador, LluviaIntervalo,
                    LluviaMultiplicador, VentiscaDanioPorSegundo, BendicionRegeneracion,
                    BendicionPulsoDanio, FuriaMarIntervalo, FuriaMarMultiplicador, OcasoMultiplicador,
                    OcasoIntervalo, OcasoAviso, RostrosDuracionCopias,
                    RostrosBonus, MarcadoBonus, ProyectilMultiplicador, ProyectilCooldown,
                    GungnirMultiplicador, OfrendaNjord, ProyectilVelocidad
                };
                foreach (ConfigEntryBase entrada in reseteadas)
                {
                    entrada.BoxedValue = entrada.DefaultValue;
                }
                VersionConfig.Value = 5;
                config.Save();
                Registro.Info("Configuración actualizada a la versión 5 (definitivas iguales, Odín y Njörðr).");
            }

            // Step 6 resets three weapon lists and then conditionally changes two HUD values
            // instead of resetting them outright.
            if (VersionConfig.Value < 6)
            {
                // Armas por clase: se retocan las listas y el HUD
                ConfigEntryBase[] reseteadas = new ConfigEntryBase[] { ArmasThor, ArmasSkadi, ArmasOdin };
                foreach (ConfigEntryBase entrada in reseteadas)
                {
                    entrada.BoxedValue = entrada.DefaultValue;
                }
                // El HUD pasa a su nuevo tamaño y altura si aún tenía los valores anteriores
                if (Mathf.Approximately(HudEscala.Value, 1f))
                {
                    // DefaultValue is typed object, so it is cast to float before assigning Value.
                    // A stored 1 becomes 0.75, while a user's 0.9 is left alone.
                    HudEscala.Value = (float)HudEscala.DefaultValue;
                }
                if (Mathf.Approximately(HudPosicionY.Value, 10f))
                {
                    // Same test for the height: a stored 10 becomes the 45 default, and any other
                    // height, such as 30, is kept.
                    HudPosicionY.Value = (float)HudPosicionY.DefaultValue;
                }
                VersionConfig.Value = 6;
                config.Save();
                Registro.Info("Configuración actualizada a la versión 6 (armas de todas las clases y HUD).");
            }

            // Step 7 resets ArmasThor and ArmasLoki. ArmasThor was already reset in step 6, so a
            // file below 6 gets it reset twice.
            if (VersionConfig.Value < 7)
            {
                // Armas añadidas de mods: Throwing para Thor y Scythes para Loki
                ConfigEntryBase[] reseteadas = new ConfigEntryBase[] { ArmasThor, ArmasLoki };
                foreach (ConfigEntryBase entrada in reseteadas)
                {
                    entrada.BoxedValue = entrada.DefaultValue;
                }
                VersionConfig.Value = 7;
                config.Save();
                Registro.Info("Configuración actualizada a la versión 7 (armas arrojadizas y guadañas).");
            }

            // Step 8 is the last step, so a file ends with VersionConfig 8 after Migrar.
            if (VersionConfig.Value < 8)
            {
                // Oleada de Njörðr: nuevos valores por defecto
                ConfigEntryBase[] reseteadas = new ConfigEntryBase[]
                {
                    OleadaMultiplicador, OleadaDistancia, OleadaAncho, OleadaVelocidad, OleadaEmpuje
                };
                foreach (ConfigEntryBase entrada in reseteadas)
                {
                    entrada.BoxedValue = entrada.DefaultValue;
                }
                VersionConfig.Value = 8;
                config.Save();
                Registro.Info("Configuración actualizada a la versión 8 (Oleada de Njörðr).");
            }
        }

        /// <summary>
        /// Binds section "12 - Surtr" with a local 0 to 1000 range. The dash duration and rain
        /// interval get narrower ranges of their own.
        /// </summary>
        private static void InicializarSurtr(ConfigFile config)
        {
            AcceptableValueRange<float> positivo = new AcceptableValueRange<float>(0f, 1000f);

            // SurtrBastonFuego is a free string bound through Servidor with no range.
            SurtrBastonFuego = Servidor(config, "12 - Surtr", "ArmaOrigenBolaDeFuego", "StaffFireball",
                "Objeto del juego del que se toma el proyectil de la bola de fuego (si no existe, se busca otro con 'fireball' en el nombre).");

            BolaCooldown = Servidor(config, "12 - Surtr", "BolaDeFuego_Cooldown", 8f, "Segundos de espera de Bola de Fuego.", positivo);
            BolaCoste = Servidor(config, "12 - Surtr", "BolaDeFuego_Estamina", 20f, "Estamina que cuesta Bola de Fuego.", positivo);
            BolaMultiplicador = Servidor(config, "12 - Surtr", "BolaDeFuego_Danio", 0.8f, "Daño de fuego = daño del arma × este valor.", positivo);
            BolaVelocidad = Servidor(config, "12 - Surtr", "BolaDeFuego_Velocidad", 30f, "Velocidad de la bola de fuego.", positivo);
            BolaRadio = Servidor(config, "12 - Surtr", "BolaDeFuego_RadioExplosion", 3f, "Radio de la explosión.", positivo);

            EmbestidaCooldown = Servidor(config, "12 - Surtr", "EmbestidaIgnea_Cooldown", 18f, "Segundos de espera de Embestida Ígnea.", positivo);
            EmbestidaCoste = Servidor(config, "12 - Surtr", "EmbestidaIgnea_Estamina", 30f, "Estamina que cuesta Embestida Ígnea.", positivo);
            EmbestidaDistancia = Servidor(config, "12 - Surtr", "EmbestidaIgnea_Distancia", 8f, "Metros que recorre la embestida.", positivo);
            // EmbestidaDuracion is held to 0.05 to 3 seconds, the same range as CargaDuracion for
            // Thor.
            EmbestidaDuracion = Servidor(config, "12 - Surtr", "EmbestidaIgnea_Duracion", 0.3f, "Segundos que dura la embestida.", new AcceptableValueRange<float>(0.05f, 3f));
            EmbestidaMultiplicador = Servidor(config, "12 - Surtr", "EmbestidaIgnea_Danio", 0.5f, "Daño de fuego a los atravesados = daño del arma × este valor.", positivo);
            EmbestidaDuracionEstela = Servidor(config, "12 - Surtr", "EmbestidaIgnea_DuracionEstela", 3f, "Segundos que arde la estela de fuego.", positivo);
            EmbestidaDanioEstela = Servidor(config, "12 - Surtr", "EmbestidaIgnea_DanioEstela", 0.1f, "Daño de fuego por cada medio segundo en la estela = daño del arma × este valor.", positivo);
            EmbestidaRadioExplosion = Servidor(config, "12 - Surtr", "EmbestidaIgnea_RadioExplosion", 3f, "Radio de la explosión al final de la embestida.", positivo);

            LluviaRadio = Servidor(config, "12 - Surtr", "LluviaDeMuspelheim_Radio", 15f, "Radio alrededor de Surtr.", positivo);
            // LluviaIntervalo has a 0.1 second floor, so a stored 0 becomes 0.1.
            LluviaIntervalo = Servidor(config, "12 - Surtr", "LluviaDeMuspelheim_Intervalo", 0.4f, "Segundos entre meteoros.", new AcceptableValueRange<float>(0.1f, 10f));
            LluviaMultiplicador = Servidor(config, "12 - Surtr", "LluviaDeMuspelheim_Danio", 0.28f, "Daño de fuego de cada meteoro = daño del arma × este valor.", positivo);
            LluviaRadioMeteoro = Servidor(config, "12 - Surtr", "LluviaDeMuspelheim_RadioMeteoro", 3f, "Radio de la explosión de cada meteoro.", positivo);
            // FuriaBonus is capped at 2 instead of 1000.
            FuriaBonus = Servidor(config, "12 - Surtr", "FuriaDeSurtr_Bonus", 0.2f, "Bonus de daño y velocidad de Surtr durante la lluvia (0.2 = +20 %).", new AcceptableValueRange<float>(0f, 2f));
        }

        /// <summary>
        /// Binds section "9 - Skadi" with a local 0 to 1000 range. TrampaMaximo is bound separately
        /// as an int.
        /// </summary>
        private static void InicializarSkadi(ConfigFile config)
        {
            AcceptableValueRange<float> positivo = new AcceptableValueRange<float>(0f, 1000f);

            FlechaCooldown = Servidor(config, "9 - Skadi", "FlechaGlacial_Cooldown", 7f, "Segundos de espera de Flecha Glacial.", positivo);
            FlechaCoste = Servidor(config, "9 - Skadi", "FlechaGlacial_Estamina", 20f, "Estamina que cuesta Flecha Glacial.", positivo);
            // FlechaMultiplicador is reset by version steps 2 and 4.
            FlechaMultiplicador = Servidor(config, "9 - Skadi", "FlechaGlacial_Danio", 1.5f, "Daño = (daño del arco + flecha) × este valor (mitad perforante, mitad hielo).", positivo);
            FlechaVelocidad = Servidor(config, "9 - Skadi", "FlechaGlacial_Velocidad", 60f, "Velocidad de la flecha.", positivo);
            FlechaRadioRalentizar = Servidor(config, "9 - Skadi", "FlechaGlacial_RadioRalentizar", 4f, "Radio alrededor del impacto donde se ralentiza a los enemigos.", positivo);

            TrampaCooldown = Servidor(config, "9 - Skadi", "TrampaEscarcha_Cooldown", 20f, "Segundos de espera de Trampa de Escarcha.", positivo);
            TrampaCoste = Servidor(config, "9 - Skadi", "TrampaEscarcha_Estamina", 25f, "Estamina que cuesta Trampa de Escarcha.", positivo);
            TrampaDuracion = Servidor(config, "9 - Skadi", "TrampaEscarcha_Duracion", 60f, "Segundos que la trampa espera en el suelo.", positivo);
            TrampaActivacion = Servidor(config, "9 - Skadi", "TrampaEscarcha_RadioActivacion", 2f, "Distancia a la que un enemigo activa la trampa.", positivo);
            TrampaRadio = Servidor(config, "9 - Skadi", "TrampaEscarcha_RadioExplosion", 4f, "Radio de la explosión de hielo.", positivo);
            TrampaMultiplicador = Servidor(config, "9 - Skadi", "TrampaEscarcha_Danio", 1f, "Daño de hielo = (daño del arco + flecha) × este valor.", positivo);
            // TrampaMaximo is bound with config.Bind and a hand-written server tag. Its int range
            // of 1 to 10 turns a stored 0 into 1.
            TrampaMaximo = config.Bind("9 - Skadi", "TrampaEscarcha_Maximo", 2,
                new ConfigDescription("Trampas activas a la vez como máximo. [Servidor]",
                    new AcceptableValueRange<int>(1, 10), new ConfigurationManagerAttributes { IsAdminOnly = true }));

            VentiscaRadio = Servidor(config, "9 - Skadi", "Ventisca_Radio", 12f, "Radio de la ventisca.", positivo);
            VentiscaDanioPorSegundo = Servidor(config, "9 - Skadi", "Ventisca_DanioPorSegundo", 0.17f, "Daño de hielo por segundo = (daño del arco + flecha) × este valor.", positivo);
            // VentiscaTiempoCongelar uses the 0 to 1000 positivo range.
            VentiscaTiempoCongelar = Servidor(config, "9 - Skadi", "Ventisca_SegundosParaCongelar", 3f, "Segundos seguidos dentro de la ventisca para quedar Congelado.", positivo);
        }

        /// <summary>
        /// Binds section "10 - Freyja" with two local ranges: positivo, 0 to 1000, for amounts and
        /// times, and fraccion, 0 to 1, for shares of maximum health or absorbed damage.
        /// </summary>
        private static void InicializarFreyja(ConfigFile config)
        {
            AcceptableValueRange<float> positivo = new AcceptableValueRange<float>(0f, 1000f);
            // The fraccion range clamps LuzCura, LuzRegeneracion, EgidaAbsorcion,
            // BendicionRegeneracion and EgidaReflejo, so a stored 1.2 becomes 1.
            AcceptableValueRange<float> fraccion = new AcceptableValueRange<float>(0f, 1f);

            LuzCooldown = Servidor(config, "10 - Freyja", "LuzDeFreyja_Cooldown", 15f, "Segundos de espera de Luz de Freyja.", positivo);
            LuzCoste = Servidor(config, "10 - Freyja", "LuzDeFreyja_Estamina", 30f, "Estamina que cuesta Luz de Freyja.", positivo);
            LuzRadio = Servidor(config, "10 - Freyja", "LuzDeFreyja_Radio", 10f, "Radio de la curación.", positivo);
            LuzCura = Servidor(config, "10 - Freyja", "LuzDeFreyja_Cura", 0.2f, "Curación instantánea (fracción de la vida máxima de cada aliado).", fraccion);
            LuzRegeneracion = Servidor(config, "10 - Freyja", "LuzDeFreyja_Regeneracion", 0.1f, "Curación extra repartida en el tiempo (fracción de la vida máxima).", fraccion);
            LuzDuracionRegeneracion = Servidor(config, "10 - Freyja", "LuzDeFreyja_DuracionRegeneracion", 5f, "Segundos de la regeneración.", positivo);

            EgidaCooldown = Servidor(config, "10 - Freyja", "Egida_Cooldown", 20f, "Segundos de espera de Égida.", positivo);
            EgidaCoste = Servidor(config, "10 - Freyja", "Egida_Estamina", 25f, "Estamina que cuesta Égida.", positivo);
            EgidaAlcance = Servidor(config, "10 - Freyja", "Egida_Alcance", 20f, "Distancia máxima al aliado apuntado.", positivo);
            EgidaAbsorcion = Servidor(config, "10 - Freyja", "Egida_Absorcion", 0.25f, "Daño que absorbe (fracción de la vida máxima del protegido).", fraccion);
            EgidaDuracion = Servidor(config, "10 - Freyja", "Egida_Duracion", 10f, "Segundos que dura el escudo.", positivo);
            EgidaRadioEstallido = Servidor(config, "10 - Freyja", "Egida_RadioEstallido", 5f, "Radio del empuje al romperse.", positivo);

            BendicionRadio = Servidor(config, "10 - Freyja", "Bendicion_Radio", 22f, "Radio de la Bendición.", positivo);
            BendicionRegeneracion = Servidor(config, "10 - Freyja", "Bendicion_RegeneracionPorSegundo", 0.035f, "Curación por segundo (fracción de la vida máxima).", fraccion);

            LuzDanio = Servidor(config, "10 - Freyja", "LuzDeFreyja_Danio", 0.55f, "Daño de luz a los enemigos del pulso = daño del arma × este valor.", positivo);
            EgidaReflejo = Servidor(config, "10 - Freyja", "Egida_Reflejo", 0.3f, "Parte del daño absorbido que se devuelve al atacante (0.3 = 30 %).", fraccion);
            EgidaDanioEstallido = Servidor(config, "10 - Freyja", "Egida_DanioEstallido", 0.5f, "Daño del estallido al romperse = daño total absorbido × este valor.", positivo);
            BendicionNovaDanio = Servidor(config, "10 - Freyja", "Bendicion_DanioNova", 0.6f, "Daño de la nova inicial = daño del arma × este valor.", positivo);
            BendicionNovaRadio = Servidor(config, "10 - Freyja", "Bendicion_RadioNova", 8f, "Radio de la nova inicial.", positivo);
            BendicionPulsoDanio = Servidor(config, "10 - Freyja", "Bendicion_DanioPulso", 0.1f, "Daño de cada pulso (uno por segundo) = daño del arma × este valor.", positivo);
            BendicionPulsoRadio = Servidor(config, "10 - Freyja", "Bendicion_RadioPulso", 6f, "Radio de los pulsos alrededor de Freyja.", positivo);
            RepresaliaDanio = Servidor(config, "10 - Freyja", "Represalia_Danio", 0.35f, "Pasiva: daño del destello al bloquear = daño del arma × este valor.", positivo);
            RepresaliaRadio = Servidor(config, "10 - Freyja", "Represalia_Radio", 3f, "Pasiva: radio del destello al bloquear.", positivo);
            RepresaliaEnfriamiento = Servidor(config, "10 - Freyja", "Represalia_Enfriamiento", 4f, "Pasiva: segundos mínimos entre dos destellos.", positivo);
        }

        /// <summary>
        /// Binds section "11 - Combos". Its positivo range goes up to 10000, and two entries use
        /// tighter ranges.
        /// </summary>
        private static void InicializarCombos(ConfigFile config)
        {
            // This positivo range is local to InicializarCombos and caps EstallidoRadio,
            // EstallidoDanioMinimo, EstallidoEnfriamiento and InspiracionDuracion at 10000.
            AcceptableValueRange<float> positivo = new AcceptableValueRange<float>(0f, 10000f);

            EstallidoRadio = Servidor(config, "11 - Combos", "Estallido_Radio", 5f, "Radio del Estallido (Electrificado + Congelado).", positivo);
            EstallidoDanioMinimo = Servidor(config, "11 - Combos", "Estallido_DanioMinimo", 30f, "Daño mínimo del Estallido.", positivo);
            // EstallidoPorcentajeVida is a fraction held to 0 to 1. Version step 2 resets it
            // together with EstallidoDanioMinimo.
            EstallidoPorcentajeVida = Servidor(config, "11 - Combos", "Estallido_PorcentajeVida", 0.10f,
                "Daño del Estallido como fracción de la vida máxima del enemigo que lo provoca (jefes: la cuarta parte).", new AcceptableValueRange<float>(0f, 1f));
            EstallidoEnfriamiento = Servidor(config, "11 - Combos", "Estallido_Enfriamiento", 5f, "Segundos antes de que el mismo enemigo pueda volver a estallar.", positivo);
            InspiracionDuracion = Servidor(config, "11 - Combos", "LuzInspiradora_Duracion", 8f, "Segundos de Luz inspiradora tras ser curado por Freyja.", positivo);
            InspiracionBonus = Servidor(config, "11 - Combos", "LuzInspiradora_Bonus", 0.25f, "Daño extra de las habilidades con Luz inspiradora (0.25 = +25 %).", new AcceptableValueRange<float>(0f, 2f));
        }

        /// <summary>
        /// Binds section "8 - Thor" with a local 0 to 1000 range. The angle, dash duration,
        /// interval, effect scale and bonus get tighter ranges, and the jump count is a direct int
        /// binding.
        /// </summary>
        private static void InicializarThor(ConfigFile config)
        {
            AcceptableValueRange<float> positivo = new AcceptableValueRange<float>(0f, 1000f);

            GolpeCooldown = Servidor(config, "8 - Thor", "GolpeTronante_Cooldown", 12f, "Segundos de espera de Golpe Tronante.", positivo);
            GolpeCoste = Servidor(config, "8 - Thor", "GolpeTronante_Estamina", 25f, "Estamina que cuesta Golpe Tronante.", positivo);
            GolpeAlcance = Servidor(config, "8 - Thor", "GolpeTronante_Alcance", 5f, "Metros que alcanza la onda.", positivo);
            // GolpeAngulo is held to 10 to 360 degrees, so a stored 0 becomes 10 and a stored 400
            // becomes 360.
            GolpeAngulo = Servidor(config, "8 - Thor", "GolpeTronante_AnguloOnda", 360f, "Ángulo de la onda en grados (360 = círculo completo alrededor de Thor; menos = cono hacia delante).", new AcceptableValueRange<float>(10f, 360f));
            GolpeMultiplicador = Servidor(config, "8 - Thor", "GolpeTronante_Danio", 1.0f, "Daño de rayo = daño del arma × este valor.", positivo);

            CargaCooldown = Servidor(config, "8 - Thor", "CargaTronante_Cooldown", 18f, "Segundos de espera de Carga Tronante.", positivo);
            CargaCoste = Servidor(config, "8 - Thor", "CargaTronante_Estamina", 30f, "Estamina que cuesta Carga Tronante.", positivo);
            CargaDistancia = Servidor(config, "8 - Thor", "CargaTronante_Distancia", 8f, "Metros que recorre la embestida.", positivo);
            CargaDuracion = Servidor(config, "8 - Thor", "CargaTronante_Duracion", 0.3f, "Segundos que dura la embestida.", new AcceptableValueRange<float>(0.05f, 3f));
            CargaMultiplicador = Servidor(config, "8 - Thor", "CargaTronante_Danio", 0.7f, "Daño a los atravesados = daño del arma × este valor.", positivo);
            // CargaSaltos uses config.Bind with an int range of 0 to 10 and a hand-written server
            // tag instead of Servidor.
            CargaSaltos = config.Bind("8 - Thor", "CargaTronante_Saltos", 3,
                new ConfigDescription("A cuántos enemigos extra salta el rayo. [Servidor]",
                    new AcceptableValueRange<int>(0, 10), new ConfigurationManagerAttributes { IsAdminOnly = true }));
            CargaRadioSalto = Servidor(config, "8 - Thor", "CargaTronante_RadioSalto", 6f, "Metros que puede saltar el rayo.", positivo);
            CargaMultiplicadorSalto = Servidor(config, "8 - Thor", "CargaTronante_DanioSalto", 0.4f, "Daño de cada salto = daño del arma × este valor.", positivo);
            IraRadio = Servidor(config, "8 - Thor", "IraDeThor_Radio", 15f, "Radio de la tormenta alrededor de Thor.", positivo);
            IraIntervalo = Servidor(config, "8 - Thor", "IraDeThor_Intervalo", 0.45f, "Segundos entre rayos.", new AcceptableValueRange<float>(0.1f, 10f));
            IraMultiplicador = Servidor(config, "8 - Thor", "IraDeThor_Danio", 0.28f, "Daño de cada rayo = daño del arma × este valor.", positivo);
            // IraEfectoRayo stores a prefab name string through Servidor with no range, so any
            // text is kept.
            IraEfectoRayo = Servidor(config, "8 - Thor", "IraDeThor_Rayo", "fx_JotunWitch_LightningBolt_Explosion", "Prefab del efecto de cada rayo (se puede cambiar en directo para probar otros efectos).");
            IraEscalaEfecto = Servidor(config, "8 - Thor", "IraDeThor_RayoEscala", 1.5f, "Tamaño del efecto de cada rayo.", new AcceptableValueRange<float>(0.1f, 10f));
            IraBonus = Servidor(config, "8 - Thor", "IraDeThor_Bonus", 0.2f, "Bonus de velocidad de movimiento y de daño de Thor durante la tormenta (0.2 = +20 %).", new AcceptableValueRange<float>(0f, 2f));
        }

        // Ofrenda de cada dios
        public static string ObtenerOfrenda(ClaseDios clase)
        {
            // The switch returns the current Value of the matching offering entry. All seven
            // entries must have been bound by Inicializar, or the matching case throws on a null
            // field.
            switch (clase)
            {
                case ClaseDios.Thor: return OfrendaThor.Value;
                case ClaseDios.Skadi: return OfrendaSkadi.Value;
                case ClaseDios.Freyja: return OfrendaFreyja.Value;
                case ClaseDios.Surtr: return OfrendaSurtr.Value;
                case ClaseDios.Odin: return OfrendaOdin.Value;
                case ClaseDios.Loki: return OfrendaLoki.Value;
                case ClaseDios.Njord: return OfrendaNjord.Value;
                // Any ClaseDios value without a case here gets null instead of an offering string.
                default: return null;
            }
        }

        // Configuración exclusiva del servidor: los jugadores no pueden cambiarla
        private static ConfigEntry<T> Servidor<T>(ConfigFile config, string seccion, string clave, T valor,
            string descripcion, AcceptableValueBase valoresAceptados = null)
        {
            // T is inferred from valor, so 2f binds a float entry, 4 an int and true a bool, and
            // the field receiving the result must have the same type. The description gains "
            // [Servidor]", and valoresAceptados is null unless a range is passed.
            return config.Bind(seccion, clave, valor,
                new ConfigDescription(descripcion + " [Servidor]", valoresAceptados,
                    new ConfigurationManagerAttributes { IsAdminOnly = true }));
        }
    }
}
