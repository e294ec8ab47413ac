/*
 * Entry point of the mod under BepInEx. Awake runs once and sets everything up in a fixed order:
 * it binds and migrates the configuration, registers the mod's subsystems, adds the console
 * commands, and applies the Harmony patches last. Update passes each frame to four subsystems in
 * turn. OnDestroy removes the patches again. The Harmony instance uses the plugin GUID as its id,
 * so the same id ties together patching and unpatching.
 */
namespace JuramentoDioses
{
    using BepInEx;
    using HarmonyLib;
    using JuramentoDioses.Comandos;
    using JuramentoDioses.Configuracion;
    using JuramentoDioses.Efectos;
    using JuramentoDioses.Estados;
    using JuramentoDioses.Habilidades;
    using JuramentoDioses.Habilidades.Odin;
    using JuramentoDioses.UI;
    using Jotunn.Entities;
    using Jotunn.Managers;
    using Jotunn.Utils;

    /// <summary>
    /// Punto de entrada del mod. Gestiona su ciclo de vida y la carga de recursos propios.
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency(Jotunn.Main.ModGuid)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
    internal class Plugin : BaseUnityPlugin
    {
        public const string PluginGUID = "juramentodioses.valheim";
        public const string PluginName = "Gods' Oath";
        public const string PluginVersion = "1.2.0";
        private readonly Harmony _harmony = new Harmony(PluginGUID);

        /// <summary>
        /// Instancia singleton del Plugin.
        /// </summary>
        public static Plugin Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
            ConfigJuramento.Inicializar(Config);
            // Migration runs on the already bound configuration, so it must stay after
            // Inicializar.
            ConfigJuramento.Migrar(Config);
            Devocion.Registrar();
            Recursos.CargarEfectosPropios();
            EstadosJuramento.Registrar();
            Traducciones.Enviar();
            // Subscribed to the event rather than called here, so the icons are refreshed each
            // time Jotunn reports that items have been registered.
            ItemManager.OnItemsRegistered += EstadosJuramento.RefrescarIconos;
            RegistroHabilidades.Inicializar();
            GestorHabilidades.Inicializar();
            FavorDivino.Inicializar();

            var comandos = CommandManager.Instance;
            comandos.AddConsoleCommand(new ComandoInfo());
            comandos.AddConsoleCommand(new ComandoArmas());
            comandos.AddConsoleCommand(new ComandoClase());
            comandos.AddConsoleCommand(new ComandoFavor());
            comandos.AddConsoleCommand(new ComandoCooldown());
            comandos.AddConsoleCommand(new ComandoDesbloquear());
            comandos.AddConsoleCommand(new ComandoEstado());
            comandos.AddConsoleCommand(new ComandoPrefabs());
            comandos.AddConsoleCommand(new ComandoProbarEfecto());
            comandos.AddConsoleCommand(new ComandoInspeccionar());
            // Placed last, so if any earlier step throws, Awake stops before any patch has been
            // applied.
            _harmony.PatchAll();
            Registro.Info("Gods' Oath 1.2.0 cargado correctamente.");
        }

        private void Update()
        {
            LibroDioses.Actualizar();
            SombraLoki.Actualizar();
            JaulaRunica.Actualizar();
            GestorHabilidades.Actualizar();
        }

        /// <summary>
        /// UnpatchAll with this instance's id removes only the patches made under that id and
        /// leaves other mods' Harmony patches in place.
        /// </summary>
        private void OnDestroy() => _harmony.UnpatchAll(_harmony.Id);
    }
}
