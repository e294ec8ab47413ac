namespace JuramentoDioses
{
    using JuramentoDioses.Configuracion;
    using Logger = Jotunn.Logger;

    /// <summary>
    /// Envoltorio del registrador de Jotunn: los mensajes de depuración solo se escriben
    /// cuando la configuración «ModoDepuracion» está activada.
    /// </summary>
    internal static class Registro
    {
        /// <summary>
        /// Envía un mensaje informativo al registro estándar de Jotunn.
        /// </summary>
        public static void Info(string msg) => Logger.LogInfo(msg);

        /// <summary>
        /// Envía un aviso real al registro estándar de Jotunn.
        /// </summary>
        public static void Aviso(string msg) => Logger.LogWarning(msg);

        /// <summary>
        /// Envía un error real al registro estándar de Jotunn.
        /// </summary>
        public static void Error(string msg) => Logger.LogError(msg);

        /// <summary>
        /// Escribe un mensaje de depuración, solo si «ModoDepuracion» está activado.
        /// </summary>
        public static void Depurar(string msg)
        {
            // Depurar may run before the config is bound. Its messages are dropped until then.
            if (ConfigJuramento.ModoDepuracion != null && ConfigJuramento.ModoDepuracion.Value)
            {
                // Written at Info level with a prefix, so it shows without changing BepInEx log
                // levels.
                Logger.LogInfo("[Depuración] " + msg);
            }
        }
    }
}
