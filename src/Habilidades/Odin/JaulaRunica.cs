using System.Collections.Generic;
using JuramentoDioses.Clases;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Odin
{
    /// <summary>
    /// La jaula de runas de la definitiva de Odín: un cilindro invisible sobre el terreno del que los enemigos
    /// no pueden salir mientras dure. Cada frame se mira dónde está cada enemigo cerca: los presos que se alejan
    /// demasiado del centro vuelven un poco dentro de la pared, y solo los mueve quien es dueño de su ZDO.
    ///
    /// ¿Por qué cada enemigo se clasifica en <see cref="Jaula.Presos"/> o <see cref="Jaula.Libres"/> nada más
    /// verlo? Porque las olas de la definitiva sacan enemigos de su sitio a propósito: un enemigo en el borde que
    /// sale disparado cruzaría la pared antes de que este código lo viera dentro. Clasificándolo en cuanto entra
    /// en el área, sigue retenido aunque sus golpes lo separen; quien se vio fuera primero queda libre y no se
    /// retiene nunca.
    /// </summary>
    public static class JaulaRunica
    {
        /// <summary>
        /// These names must be identical on every client, or the cage is not replicated.
        /// </summary>
        private const string NombreRpcAbrir = "JD_JaulaAbrir";
        private const string NombreRpcCerrar = "JD_JaulaCerrar";

        /// <summary>Las jaulas que están abiertas ahora mismo en este equipo.</summary>
        private static readonly List<Jaula> _jaulas = new List<Jaula>();
        /// <summary>
        /// This scratch list is shared by AbrirLocal and Actualizar to avoid allocating every
        /// frame. It is always cleared before it is filled.
        /// </summary>
        private static readonly List<Character> _cerca = new List<Character>();

        private class Jaula
        {
            public Vector3 Centro;
            public float Radio;
            public float Fin;
            /// <summary>Enemigos vistos dentro por primera vez: no pueden salir.</summary>
            public readonly HashSet<ZDOID> Presos = new HashSet<ZDOID>();
            /// <summary>Enemigos vistos fuera por primera vez: no se retienen.</summary>
            public readonly HashSet<ZDOID> Libres = new HashSet<ZDOID>();
        }

        /// <summary>Registra los RPC de la jaula.</summary>
        public static void RegistrarRpc()
        {
            // Without ZRoutedRpc nothing is registered, and cages opened by other players are
            // never received.
            if (ZRoutedRpc.instance == null)
            {
                return;
            }
            ZRoutedRpc.instance.Register<ZPackage>(NombreRpcAbrir, RPC_Abrir);
            ZRoutedRpc.instance.Register<ZPackage>(NombreRpcCerrar, RPC_Cerrar);
        }

        /// <summary>Abre una jaula aquí y la replica a todos los jugadores.</summary>
        public static void Abrir(Vector3 centro, float radio, float duracion)
        {
            // The cage opens locally first. The RPC handlers ignore their own sender, so the
            // caster does not end up with a second cage.
            AbrirLocal(centro, radio, duracion);
            if (ZRoutedRpc.instance == null)
            {
                return;
            }
            ZPackage pkg = new ZPackage();
            pkg.Write(centro);
            pkg.Write(radio);
            pkg.Write(duracion);
            // Target 0 sends to everyone. The write order (centre, radius, duration) must match
            // the read order in RPC_Abrir.
            ZRoutedRpc.instance.InvokeRoutedRPC(0L, NombreRpcAbrir, pkg);
        }

        /// <summary>Cierra la jaula que esté abierta en ese punto (la explosión final) y la replica.</summary>
        public static void Cerrar(Vector3 centro)
        {
            // Cages are found by their centre, so this must receive the same point that was passed
            // to Abrir.
            CerrarLocal(centro);
            if (ZRoutedRpc.instance == null)
            {
                return;
            }
            ZPackage pkg = new ZPackage();
            pkg.Write(centro);
            ZRoutedRpc.instance.InvokeRoutedRPC(0L, NombreRpcCerrar, pkg);
        }

        private static void RPC_Abrir(long remitente, ZPackage pkg)
        {
            if (remitente == ZNet.GetUID())
            {
                return;
            }
            // C# evaluates arguments left to right, so the reads follow the write order.
            AbrirLocal(pkg.ReadVector3(), pkg.ReadSingle(), pkg.ReadSingle());
        }

        private static void RPC_Cerrar(long remitente, ZPackage pkg)
        {
            if (remitente == ZNet.GetUID())
            {
                return;
            }
            CerrarLocal(pkg.ReadVector3());
        }

        /// <summary>Registra la jaula con los enemigos que hay ahora dentro (presos) y alrededor (libres).</summary>
        private static void AbrirLocal(Vector3 centro, float radio, float duracion)
        {
            // The end time uses the receiver's own Time.time plus the remaining duration, so
            // clocks don't need to agree between players.
            Jaula jaula = new Jaula { Centro = centro, Radio = radio, Fin = Time.time + duracion };
            _cerca.Clear();
            // The wider scan marks enemies just outside the wall as free from the start, so they
            // are never trapped later.
            Character.GetCharactersInRange(centro, radio + 6f, _cerca);
            foreach (Character objetivo in _cerca)
            {
                // Bosses and non-enemies are never caged.
                if (!Objetivos.EsEnemigo(objetivo) || objetivo.IsBoss())
                {
                    continue;
                }
                ZDOID id = Id(objetivo);
                // Without a valid ZDO an enemy cannot be recognised across frames, so it is left
                // out.
                if (id == ZDOID.None)
                {
                    continue;
                }
                float dist = DistanciaHorizontal(objetivo.transform.position, centro);
                if (dist <= radio)
                {
                    jaula.Presos.Add(id);
                }
                else
                {
                    jaula.Libres.Add(id);
                }
            }
            _jaulas.Add(jaula);
        }

        private static void CerrarLocal(Vector3 centro)
        {
            // This removes every cage whose centre lies within 1 m of the point (squared distance
            // < 1).
            _jaulas.RemoveAll(j => (j.Centro - centro).sqrMagnitude < 1f);
        }

        /// <summary>
        /// Cada frame: caduca las jaulas, clasifica a los enemigos que entran en el área y retiene a los presos.
        /// </summary>
        public static void Actualizar()
        {
            if (_jaulas.Count == 0)
            {
                return;
            }
            // Expired cages are dropped by time even if Cerrar never arrives.
            _jaulas.RemoveAll(j => Time.time > j.Fin);
            foreach (Jaula jaula in _jaulas)
            {
                _cerca.Clear();
                // This scan is wider than the one at opening, so prisoners flung beyond the wall
                // are still found.
                Character.GetCharactersInRange(jaula.Centro, jaula.Radio + 8f, _cerca);
                foreach (Character objetivo in _cerca)
                {
                    if (!Objetivos.EsEnemigo(objetivo) || objetivo.IsBoss())
                    {
                        continue;
                    }
                    ZDOID id = Id(objetivo);
                    if (id == ZDOID.None)
                    {
                        continue;
                    }
                    Vector3 pos = objetivo.transform.position;
                    float dist = DistanciaHorizontal(pos, jaula.Centro);

                    // Clasificación de entrada: quien se vio fuera primero no se retiene nunca; quien se vio
                    // dentro no puede salir (aunque sus golpes lo saquen un momento antes de que este frame
                    // lo vea cruzar la pared).
                    if (!jaula.Presos.Contains(id) && !jaula.Libres.Contains(id))
                    {
                        if (dist <= jaula.Radio)
                        {
                            jaula.Presos.Add(id);
                        }
                        else
                        {
                            jaula.Libres.Add(id);
                        }
                    }
                    // Enemies that are free, or inside 96% of the radius, are left alone. With a
                    // radius of 10 they move freely out to 9.6 m.
                    if (!jaula.Presos.Contains(id) || dist <= jaula.Radio * 0.96f)
                    {
                        continue;
                    }
                    // Solo el dueño del ZDO lo mueve.
                    ZNetView nview = objetivo.GetComponent<ZNetView>();
                    // On other clients the enemy is skipped. The owner's movement reaches them
                    // through normal sync.
                    if (nview == null || !nview.IsValid() || !nview.IsOwner())
                    {
                        continue;
                    }
                    // Vuelve un poco dentro de la pared, en la misma dirección en la que ha intentado salir.
                    Vector3 hacia = new Vector3(pos.x - jaula.Centro.x, 0f, pos.z - jaula.Centro.z).normalized;
                    // The enemy is put 0.2 m inside the 96% line, so it is not sitting right on
                    // the threshold next frame. With a radius of 10 that is 9.4 m from the centre.
                    Vector3 retenido = jaula.Centro + hacia * (jaula.Radio * 0.96f - 0.2f);
                    float suelo = Combate.AlturaSuelo(retenido, pos.y + 2f);
                    // Height is never lowered, so an airborne enemy keeps its height, and one
                    // below the ground is lifted onto it.
                    retenido.y = Mathf.Max(pos.y, suelo);
                    objetivo.transform.position = retenido;
                    // Anular la velocidad de salida: deja de querer cruzar hacia el exterior y frena el rebote.
                    Rigidbody rb = objetivo.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        Vector3 velocidad = rb.linearVelocity;
                        // Only the outward component is removed. Inward and vertical speed stay,
                        // so launched enemies still fall.
                        float salida = Vector3.Dot(velocidad, hacia);
                        if (salida > 0f)
                        {
                            rb.linearVelocity = velocidad - hacia * salida;
                        }
                        // Setting the rigidbody position as well keeps it in step with the
                        // transform this frame.
                        rb.position = retenido;
                    }
                }
            }
        }

        /// <summary>ZDOID del personaje. ZDOID.None si no tiene ZNetView válido (no se puede identificar).</summary>
        private static ZDOID Id(Character c)
        {
            ZNetView nview = c.GetComponent<ZNetView>();
            return (nview != null && nview.IsValid()) ? nview.GetZDO().m_uid : ZDOID.None;
        }

        private static float DistanciaHorizontal(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x, dz = a.z - b.z;
            // Height is ignored, so an enemy launched into the air still counts by where it stands
            // over the ground.
            return Mathf.Sqrt(dx * dx + dz * dz);
        }
    }
}
