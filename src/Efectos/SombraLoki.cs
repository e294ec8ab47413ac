/*
 * Paints hidden players with one shared shadow material and restores their saved arrays once they
 * are no longer hidden. It also spawns short-lived, visual-only clones of a given player at
 * requested points. Actualizar must be called repeatedly, does nothing until MaterialSombra is
 * set, and works through Ensombrecer and Restaurar over the shared _originales registry.
 * RegistrarRpc must run before Copias so that the routed call reaches RPC_Copias. Copias writes a
 * package, RPC_Copias reads it back in the same order and starts one Copia coroutine per position,
 * and each coroutine builds, shows and later destroys its clone.
 */
using System.Collections;
using System.Collections.Generic;
using HarmonyLib;
using Jotunn.Managers;
using UnityEngine;

namespace JuramentoDioses.Efectos
{
    // Durante el ocultamiento, cada jugador oculto se pinta con el material de la sombra y, al
    // terminar, recupera los materiales que tenía.
    //
    // Los materiales no se clonan: el mismo UnityEngine.Material se asigna a cada renderer y se
    // guarda el array original para devolverlo.
    //
    // Además crea copias de Loki en las posiciones indicadas; la orden viaja por RPC a todas las
    // sesiones.
    public static class SombraLoki
    {
        /// <summary>
        /// The same name is used to register and to invoke the call, so every session must register
        /// it under exactly this string.
        /// </summary>
        public const string NombreRpcCopias = "JD_CopiasLoki";

        // Material de la sombra; se asigna desde fuera de esta clase.
        public static Material MaterialSombra;

        /// <summary>
        /// Reads Character's private m_visual field, which is the object Copia clones.
        /// </summary>
        private static readonly AccessTools.FieldRef<Character, GameObject> _visual =
            AccessTools.FieldRefAccess<Character, GameObject>("m_visual");

        // Renderers pintados y los materiales que tenían originalmente, agrupados por jugador.
        private static readonly Dictionary<Player, Dictionary<Renderer, Material[]>> _originales =
            new Dictionary<Player, Dictionary<Renderer, Material[]>>();


        // ------------------------------------------------------------ registro y ritmo del cliente

        public static void RegistrarRpc()
        {
            // Dereferences ZRoutedRpc.instance, so it must be called once the routed RPC system
            // exists.
            ZRoutedRpc.instance.Register<ZPackage>(NombreRpcCopias, RPC_Copias);
        }

        private static float _siguienteRevision;

        // Revisa a los jugadores como mucho cuatro veces por segundo.
        public static void Actualizar()
        {
            // The check is throttled to one pass per 0.25 s. For example, if Time.time is 10.1 and
            // the next check is due at 10.25, the method returns at once.
            if (MaterialSombra == null || Time.time < _siguienteRevision) return;
            _siguienteRevision = Time.time + 0.25f;

            foreach (Player jugador in Player.GetAllPlayers())
            {
                if (jugador == null) continue;

                // Ensombrecer runs on every pass while the player is hidden, so renderers that
                // appear later are painted too. Restaurar runs only for players that still have a
                // registry entry.
                if (Estados.SE_JD_Oculto.EstaOculto(jugador)) Ensombrecer(jugador);
                else if (_originales.ContainsKey(jugador)) Restaurar(jugador);
            }

            // Los jugadores destruidos salen del registro en esta misma pasada.
            List<Player> bajas = new List<Player>();
            // For destroyed players, Unity's overloaded == makes the key compare equal to null.
            // These keys are gathered first because a dictionary cannot be modified while it is
            // being enumerated, and their materials are dropped without being restored.
            foreach (KeyValuePair<Player, Dictionary<Renderer, Material[]>> par in _originales)
                if (par.Key == null) bajas.Add(par.Key);
            foreach (Player jugador in bajas)
                _originales.Remove(jugador);
        }


        // ------------------------------------------------------------ el pintado de los avatares

        private static void Ensombrecer(Player jugador)
        {
            // An existing entry is reused so that the originals captured on the first pass are
            // kept.
            if (!_originales.TryGetValue(jugador, out Dictionary<Renderer, Material[]> originales))
            {
                originales = new Dictionary<Renderer, Material[]>();
                _originales[jugador] = originales;
            }

            // GetComponentsInChildren (no MeshRenderer) porque SkinnedMeshRenderer hereda de Renderer.
            foreach (Renderer renderer in jugador.GetComponentsInChildren<Renderer>(true))
            {
                if (renderer == null) continue;
                // Particle, trail and line renderers keep their own materials.
                if (renderer is ParticleSystemRenderer || renderer is TrailRenderer || renderer is LineRenderer)
                    continue;
                // Without this skip, a later pass would save the shadow array as the "original",
                // and restoring would leave the player dark.
                if (originales.ContainsKey(renderer)) continue;

                Material[] mats = renderer.sharedMaterials;
                originales[renderer] = mats;
                // Each slot gets the shadow material, so the submesh count is kept. For example, a
                // renderer with three materials becomes [sombra, sombra, sombra].
                Material[] nuevos = new Material[mats.Length];
                for (int i = 0; i < nuevos.Length; i++) nuevos[i] = MaterialSombra;
                renderer.sharedMaterials = nuevos;
            }
        }

        private static void Restaurar(Player jugador)
        {
            if (!_originales.TryGetValue(jugador, out Dictionary<Renderer, Material[]> originales)) return;
            foreach (KeyValuePair<Renderer, Material[]> item in originales)
                if (item.Key != null) item.Key.sharedMaterials = item.Value;
            _originales.Remove(jugador);
        }


        // ------------------------------------------------------------ las copias de Loki

        public static void Copias(Player loki, List<Vector3> posiciones, float vida, bool estallan)
        {
            if (loki == null || posiciones.Count == 0) return;

            ZPackage pkg = new ZPackage();
            pkg.Write(loki.GetZDOID());
            pkg.Write(vida);
            pkg.Write(estallan);
            // The write order (ZDOID, float, bool, count, vectors) must match the read order in
            // RPC_Copias exactly.
            pkg.Write(posiciones.Count);
            foreach (Vector3 p in posiciones) pkg.Write(p);

            // Sin red enrutada, se atiende directamente en esta sesión, leyendo desde el principio.
            if (ZRoutedRpc.instance != null) ZRoutedRpc.instance.InvokeRoutedRPC(0L, NombreRpcCopias, pkg);
            else { pkg.SetPos(0); RPC_Copias(0L, pkg); }
        }

        /// <summary>
        /// The sender is ignored. If the player's instance cannot be found in this session, nothing
        /// is spawned here.
        /// </summary>
        private static void RPC_Copias(long remitente, ZPackage pkg)
        {
            ZDOID zdoid = pkg.ReadZDOID();
            float vida = pkg.ReadSingle();
            bool estallan = pkg.ReadBool();
            int cuantas = pkg.ReadInt();
            var posiciones = new List<Vector3>();
            for (int i = 0; i < cuantas; i++) posiciones.Add(pkg.ReadVector3());

            GameObject objeto = ZNetScene.instance != null ? ZNetScene.instance.FindInstance(zdoid) : null;
            Player loki = objeto != null ? objeto.GetComponent<Player>() : null;
            if (loki == null) return;

            // Una corrutina por copia.
            foreach (Vector3 pos in posiciones) Plugin.Instance.StartCoroutine(Copia(loki, pos, vida, estallan));
        }

        // La copia es un clon del cuerpo visual de Loki. Se le quitan los MonoBehaviour, los
        // colliders y los rigidbodies para que solo quede la parte visible.
        private static IEnumerator Copia(Player loki, Vector3 posicion, float vida, bool estallan)
        {
            GameObject visual = _visual(loki);
            if (visual == null) yield break;

            GameObject contenedor = new GameObject("JD_CopiaLoki");
            // Because the parent is inactive, the cloned components don't become active before
            // they are stripped. DestroyImmediate removes them at once, whereas Destroy would wait
            // until the end of the frame.
            contenedor.SetActive(false);
            GameObject clon = Object.Instantiate(visual, contenedor.transform);
            foreach (MonoBehaviour componente in clon.GetComponentsInChildren<MonoBehaviour>(true))
                Object.DestroyImmediate(componente);
            foreach (Collider colisionador in clon.GetComponentsInChildren<Collider>(true)) Object.DestroyImmediate(colisionador);
            foreach (Rigidbody cuerpo in clon.GetComponentsInChildren<Rigidbody>(true)) Object.DestroyImmediate(cuerpo);

            // Se orienta en dirección opuesta a Loki y anima a una velocidad distinta de la suya.
            Vector3 direccion = posicion - loki.transform.position;
            // Flattening y makes the clone only turn around the vertical axis. For example, with
            // Loki at (0,0,0) and posicion (3,2,4), the direction is (3,0,4). Closer than 0.1
            // units horizontally, a random yaw is used instead.
            direccion.y = 0f;
            contenedor.transform.position = posicion;
            contenedor.transform.rotation = direccion.sqrMagnitude > 0.01f
                ? Quaternion.LookRotation(direccion.normalized)
                : Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
            // The clone is placed exactly on its container, which carries the position and
            // rotation.
            clon.transform.localPosition = Vector3.zero;
            clon.transform.localRotation = Quaternion.identity;
            contenedor.SetActive(true);

            Animator animador = clon.GetComponentInChildren<Animator>();
            // Each clone plays at a random 0.8–1.2× speed, so the copies don't animate in sync.
            if (animador != null) animador.speed = Random.Range(0.8f, 1.2f);

            EfectosRed.CrearSoloAqui("fx_blobtar_tarball_hit", posicion, 1.2f);
            EfectosRed.CrearSoloAqui("vfx_ghost_spawn", posicion + Vector3.up, 1.0f);

            // If vida is 0 or less, the wait is skipped and the clone ends immediately.
            float fin = Time.time + vida;
            while (Time.time < fin && contenedor != null) yield return null;
            if (contenedor == null) yield break; // se destruyó antes de tiempo

            // estallan chooses the closing effect, and the container is destroyed here.
            EfectosRed.CrearSoloAqui(estallan ? "fx_Bonemass_aoe_start" : "fx_blobtar_tarball_hit",
                contenedor.transform.position, 1.3f);
            EfectosRed.CrearSoloAqui("vfx_ghost_spawn", contenedor.transform.position + Vector3.up, 1.0f);
            Object.Destroy(contenedor);
        }
    }
}
