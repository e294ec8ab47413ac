using ConfigJuramento = JuramentoDioses.Configuracion.ConfigJuramento;
using System.Collections;
using UnityEngine;

namespace JuramentoDioses.Efectos
{
    /// <summary>
    /// Efectos de partículas compartidos en multijugador.
    ///
    /// Cada cliente monta su propia copia del efecto al recibir el RPC, de modo que todos
    /// los jugadores ven lo mismo. Los prefabs con ZNetView solo los crea quien lanza el efecto.
    /// </summary>
    public static class EfectosRed
    {
        /// <summary>
        /// These names must match on every client, or RPCs reach nobody.
        /// </summary>
        private const string NombreRpc = "JD_Efecto";
        private const string NombreRpcEn = "JD_EfectoEn";
        private const string NombreRpcQuitar = "JD_EfectoQuitar";

        /// <summary>Vida del efecto en segundos: tiempo aproximado que tarda en apagarse.</summary>
        public const float VidaPorDefecto = 6f;

        public static void RegistrarRpc()
        {
            // ZRoutedRpc.instance puede ser null si aún no se ha entrado a una partida.
            if (ZRoutedRpc.instance == null) return;
            // If called before ZRoutedRpc exists, effects sent by other clients are not received.
            ZRoutedRpc.instance.Register<ZPackage>(NombreRpc, RPC_Efecto);
            ZRoutedRpc.instance.Register<ZPackage>(NombreRpcEn, RPC_EfectoEn);
            ZRoutedRpc.instance.Register<ZPackage>(NombreRpcQuitar, RPC_Quitar);
        }

        /// <summary>Quita de alguien, en todos los clientes, los efectos de cierto tipo
        /// pegados a él.</summary>
        public static void QuitarDe(string prefab, Character objetivo)
        {
            if (objetivo == null) return;
            // Removes locally first, then broadcasts. Receivers find the target by ZDOID; a client
            // that hasn't loaded that character does nothing.
            QuitarLocal(prefab, objetivo.gameObject);
            if (ZRoutedRpc.instance == null) return;
            var pkg = new ZPackage();
            pkg.Write(prefab);
            pkg.Write(objetivo.GetZDOID());
            ZRoutedRpc.instance.InvokeRoutedRPC(0L, NombreRpcQuitar, pkg);
        }

        private static void RPC_Quitar(long remitente, ZPackage pkg)
        {
            if (remitente == ZNet.GetUID()) return;
            string nombre = pkg.ReadString();
            ZDOID zdo = pkg.ReadZDOID();
            GameObject go = ZNetScene.instance != null ? ZNetScene.instance.FindInstance(zdo) : null;
            if (go != null) QuitarLocal(nombre, go);
        }

        private static void QuitarLocal(string prefab, GameObject objetivo)
        {
            // Matches the "(Clone)" suffix Instantiate adds to names. Only direct children with
            // exactly this name are removed. Destroy is deferred to the end of the frame, so
            // iterating the children here is unaffected.
            string nombre = prefab + "(Clone)";
            foreach (Transform hijo in objetivo.transform)
            {
                if (hijo != null && hijo.name == nombre) Object.Destroy(hijo.gameObject);
            }
        }

        /// <summary>Activa un efecto pegado a alguien (aura, escudo, etiqueta) en todos los
        /// clientes. A diferencia de Reproducir no se queda suelto: va como hijo del
        /// objetivo, así que se mueve y se borra con él.</summary>
        public static void ReproducirEn(string prefab, Character objetivo, float vida)
        {
            if (objetivo == null) return;

            CrearPegado(prefab, objetivo.gameObject, vida, true);

            if (ZRoutedRpc.instance == null) return;
            var pkg = new ZPackage();
            pkg.Write(prefab);
            pkg.Write(objetivo.GetZDOID());
            pkg.Write(vida);
            ZRoutedRpc.instance.InvokeRoutedRPC(0L, NombreRpcEn, pkg);
        }

        private static void RPC_EfectoEn(long remitente, ZPackage pkg)
        {
            if (remitente == ZNet.GetUID()) return;
            string nombre = pkg.ReadString();
            ZDOID id = pkg.ReadZDOID();
            float vida = pkg.ReadSingle();
            GameObject objetivo = ZNetScene.instance != null ? ZNetScene.instance.FindInstance(id) : null;
            if (objetivo != null) CrearPegado(nombre, objetivo, vida, false);
        }

        private static void CrearPegado(string prefab, GameObject objetivo, float vida, bool esCreador)
        {
            var ef = CatalogoEfectos.Prefab(prefab);
            if (ef == null) return;
            var personaje = objetivo.GetComponent<Character>();
            var comportamiento = CatalogoEfectos.Comportamiento(prefab);
            // Characters use their centre point, or 0.6 m above their top point for SobreCabeza.
            // Other objects use their own position.
            Vector3 punto = personaje == null ? objetivo.transform.position :
                comportamiento != null && comportamiento.SobreCabeza
                    ? personaje.GetTopPoint() + Vector3.up * 0.6f
                    : personaje.GetCenterPoint();

            // Networked prefabs are not parented. Only the creator spawns a loose copy at the
            // point, which does not follow the target, and the network shows it to the others.
            if (ef.GetComponent<ZNetView>() != null)
            {
                if (esCreador) CrearLocal(prefab, punto, Quaternion.identity, 1f, vida, true);
                return;
            }

            // Hijo del personaje en vez de al mundo: se lo lleva si echa a correr.
            var go = Object.Instantiate(ef, punto, Quaternion.identity, objetivo.transform);
            if (comportamiento != null) go.AddComponent<EfectoPropio>().Iniciar(comportamiento, vida);
            AjustarVolumen(go);
            if (Plugin.Instance != null)
                Plugin.Instance.StartCoroutine(DestruirTras(go, vida, false));
        }


        /// <summary>Reproduce el efecto en una posición del mundo, en todos los clientes.</summary>
        public static void Reproducir(string prefab, Vector3 posicion)
        {
            Reproducir(prefab, posicion, Quaternion.identity, 1f, VidaPorDefecto);
        }

        /// <summary>Igual que Reproducir pero con orientación y tamaño. Quaternion.identity y
        /// escala 1 dejan el efecto como estaba prefabricado.</summary>
        public static void Reproducir(string prefab, Vector3 posicion, Quaternion rotacion,
            float escala = 1f, float vida = VidaPorDefecto)
        {
            CrearLocal(prefab, posicion, rotacion, escala, vida, true);

            if (ZRoutedRpc.instance == null) return;
            var pkg = new ZPackage();
            pkg.Write(prefab);
            pkg.Write(posicion);
            pkg.Write(rotacion);
            pkg.Write(escala);
            pkg.Write(vida);
            // The write order must match the read order in RPC_Efecto.
            ZRoutedRpc.instance.InvokeRoutedRPC(0L, NombreRpc, pkg);
        }

        private static void RPC_Efecto(long remitente, ZPackage pkg)
        {
            if (remitente == ZNet.GetUID()) return; // el de origen ya lo mostró en local

            string prefab = pkg.ReadString();
            Vector3 posicion = pkg.ReadVector3();
            Quaternion rotacion = pkg.ReadQuaternion();
            float escala = pkg.ReadSingle();
            float vida = pkg.ReadSingle();
            CrearLocal(prefab, posicion, rotacion, escala, vida, false);
        }

        /// <summary>Lo ve solo este cliente, para efectos que ya viajan en red a los demás
        /// por otro camino. Replicarlo además daría dos copias superpuestas.</summary>
        public static void CrearSoloAqui(string prefab, Vector3 posicion, float escala = 1f)
        {
            // esCreador is false, so networked prefabs are never shown from here.
            CrearLocal(prefab, posicion, Quaternion.identity, escala, VidaPorDefecto, false);
        }

        /// <param name="esCreador">Los efectos con ZNetView solo los crea el cliente que lanza
        /// el efecto; la red los replica a los demás.</param>
        private static void CrearLocal(string prefab, Vector3 posicion, Quaternion rotacion,
            float escala, float vida, bool esCreador)
        {
            var ef = CatalogoEfectos.Prefab(prefab);
            if (ef == null) return;

            bool enRed = ef.GetComponent<ZNetView>() != null;
            // Networked copies reach other clients through ZNetScene, so a local copy here would
            // be a duplicate.
            if (enRed && !esCreador) return;

            var go = Object.Instantiate(ef, posicion, rotacion);
            // Multiplies the prefab's own scale; 1 leaves it unchanged.
            if (!Mathf.Approximately(escala, 1f)) go.transform.localScale *= escala;

            var movimiento = CatalogoEfectos.Comportamiento(prefab);
            if (movimiento != null) go.AddComponent<EfectoPropio>().Iniciar(movimiento, vida);
            AjustarVolumen(go);

            if (Plugin.Instance != null)
                Plugin.Instance.StartCoroutine(DestruirTras(go, vida, enRed));
        }

        /// <summary>
        /// Ajusta el sonido de un efecto ya instanciado al volumen de efectos configurado.
        /// </summary>
        private static void AjustarVolumen(GameObject go)
        {
            float volumen = ConfigJuramento.VolumenEfectos.Value;
            // Volume is multiplied, e.g. 0.5 turns a source at 0.8 into 0.4. At 1 nothing would
            // change.
            if (Mathf.Approximately(volumen, 1f)) return;

            // Sources driven by a ZSFX are tracked so they are not scaled a second time below.
            var vistos = new System.Collections.Generic.HashSet<AudioSource>();
            foreach (var zsfx in go.GetComponentsInChildren<ZSFX>(true))
            {
                zsfx.SetVolumeModifier(volumen);
                foreach (var s in zsfx.GetComponents<AudioSource>()) vistos.Add(s);
            }
            // El resto de fuentes, sin tocar dos veces las que ya lleva un ZSFX.
            foreach (var fuente in go.GetComponentsInChildren<AudioSource>(true))
                if (!vistos.Contains(fuente)) fuente.volume *= volumen;
        }

        private static IEnumerator DestruirTras(GameObject go, float segundos, bool deRed)
        {
            // Waits at least 0.1 s, even for a zero or negative vida.
            yield return new WaitForSeconds(Mathf.Max(0.1f, segundos));
            if (go == null) yield break;

            // Networked objects are destroyed through ZNetScene, and only by their owner.
            // Non-owners leave them alone. An invalid view falls back to Object.Destroy.
            var view = deRed ? go.GetComponent<ZNetView>() : null;
            if (view != null && view.IsValid())
            {
                if (view.IsOwner() && ZNetScene.instance != null)
                    ZNetScene.instance.Destroy(go);
            }
            else
            {
                Object.Destroy(go);
            }
        }
    }
}
