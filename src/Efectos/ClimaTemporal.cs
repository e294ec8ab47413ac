using ConfigJuramento = JuramentoDioses.Configuracion.ConfigJuramento;
using UnityEngine;

namespace JuramentoDioses.Efectos
{
    /// <summary>
    /// Cambios del entorno pasajeros, como tener tormenta al estar Thor vivo.
    ///
    /// SetForceEnvironment cambia la meteorología sin declarar un evento, así que solo
    /// cambia el cielo. El ambiente nativo de tormenta es ThunderStorm y el de nieve SnowStorm.
    /// </summary>
    public static class ClimaTemporal
    {
        /// <summary>Ambiente nativo de tormenta.</summary>
        public const string Tormenta = "ThunderStorm";
        /// <summary>Ambiente nativo de nieve.</summary>
        public const string Nevada = "SnowStorm";

        private const string NombreRpc = "JD_Clima";

        /// <summary>
        /// Counts weather changes, so each pending restore can tell whether a later change has
        /// replaced it.
        /// </summary>
        private static int _turno;

        public static void RegistrarRpc()
        {
            // If this runs before ZRoutedRpc exists, nothing is registered and weather from other
            // clients is never received.
            if (ZRoutedRpc.instance == null) return;
            ZRoutedRpc.instance.Register<ZPackage>(NombreRpc, RPC_Clima);
        }

        /// <summary>Cambia el entorno en un radio y vuelve solo al cabo del tiempo indicado.</summary>
        public static void Aplicar(string entorno, Vector3 centro, float radio, float duracion)
        {
            AplicarLocal(entorno, centro, radio, duracion);
            if (ZRoutedRpc.instance == null) return;
            var pkg = new ZPackage();
            pkg.Write(entorno);
            pkg.Write(centro);
            pkg.Write(radio);
            pkg.Write(duracion);
            // The write order must match the read order in RPC_Clima. Target 0L sends to every
            // peer.
            ZRoutedRpc.instance.InvokeRoutedRPC(0L, NombreRpc, pkg);
        }

        private static void RPC_Clima(long remitente, ZPackage pkg)
        {
            // The sender already applied the change in Aplicar, so its own broadcast is ignored.
            if (remitente == ZNet.GetUID()) return;
            AplicarLocal(pkg.ReadString(), pkg.ReadVector3(), pkg.ReadSingle(), pkg.ReadSingle());
        }

        private static void AplicarLocal(string entorno, Vector3 centro, float radio, float duracion)
        {
            // With the setting off, or with no EnvMan or plugin to run the restore coroutine, the
            // weather is left unchanged.
            if (!ConfigJuramento.CambiarClima.Value || EnvMan.instance == null || Plugin.Instance == null) return;
            Player jugador = Player.m_localPlayer;
            // Each client checks its own player, so only players inside the radius see the change.
            if (jugador == null || Vector3.Distance(jugador.transform.position, centro) > radio) return;

            int turno = ++_turno;
            EnvMan.instance.SetForceEnvironment(entorno);
            Plugin.Instance.StartCoroutine(Restaurar(turno, duracion));
        }

        private static System.Collections.IEnumerator Restaurar(int turno, float duracion)
        {
            yield return new WaitForSeconds(duracion);
            // Solo restaura si no ha llegado otro cambio de clima después de este.
            if (turno == _turno && EnvMan.instance != null) EnvMan.instance.SetForceEnvironment("");
        }
    }
}
