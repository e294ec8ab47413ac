// Stand-in for the Unity engine's player loop, time, keyboard and physics. One frame is one fixed
// step of 0.02 s: physics and FixedUpdate, then Start/Update, then the coroutines, then the
// destructions asked for during the frame. The ground is a flat plane at y = 0.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Always the fixed 0.02 s step, because each frame here is one fixed step; in Unity
        /// deltaTime is the measured length of each frame.
        /// </summary>
        public static float deltaTime => fixedDeltaTime;
        public static float fixedDeltaTime => 0.02f;
        /// <summary>
        /// Returns game time rather than wall-clock time as in Unity, so it only advances when Step
        /// runs.
        /// </summary>
        public static float realtimeSinceStartup => time;
    }

    /// <summary>The keyboard: the host presses a key, and it reads as down for the next frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> m_pulsadas = new HashSet<KeyCode>();
        public static void Press(KeyCode key) => m_pulsadas.Add(key);
        public static bool GetKeyDown(KeyCode key) => m_pulsadas.Contains(key);
    }

    public static class EngineLoop
    {
        private static readonly List<Component> _componentes = new List<Component>();
        private static readonly HashSet<Component> _despiertos = new HashSet<Component>();
        private static readonly HashSet<Component> _iniciados = new HashSet<Component>();
        private static readonly List<Coroutine> _corrutinas = new List<Coroutine>();
        private static readonly List<(Object obj, float cuando)> _pendientes = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> _metodos = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Runs the frames that fit in the given game time.</summary>
        public static void Run(float seconds)
        {
            int cuadros = Math.Max(1, (int)Math.Ceiling(seconds / Time.fixedDeltaTime - 1e-4));
            for (int i = 0; i < cuadros; i++) Step();
        }

        public static void Step()
        {
            Time.time += Time.fixedDeltaTime;
            var vivos = _componentes.Where(Vivo).ToList();
            foreach (Component c in vivos) if (c is MonoBehaviour mb && !_iniciados.Contains(c) && Vivo(c)) Iniciar(mb);
            foreach (Rigidbody rb in vivos.OfType<Rigidbody>()) if (Vivo(rb)) rb.Avanzar(Time.fixedDeltaTime);
            foreach (Component c in vivos) if (c is MonoBehaviour && Vivo(c)) Llamar(c, "FixedUpdate");
            AvanzarCorrutinas(fijas: true);
            foreach (Component c in vivos) if (c is MonoBehaviour && Vivo(c)) Llamar(c, "Update");
            AvanzarCorrutinas(fijas: false);
            foreach (var p in _pendientes.Where(p => p.cuando <= Time.time).ToList())
            {
                _pendientes.Remove(p);
                DestruirYa(p.obj);
            }
            Input.m_pulsadas.Clear();
        }

        private static bool Vivo(Component c) =>
            !c.m_destruido && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled) && _despiertos.Contains(c);

        internal static void Registrar(Component c) => _componentes.Add(c);

        internal static void Despertar(GameObject go)
        {
            foreach (Component c in go.GetComponentsInChildren<Component>()) Despertar(c);
        }

        internal static void Despertar(Component c)
        {
            if (c.m_destruido || !c.gameObject.activeInHierarchy || !_despiertos.Add(c)) return;
            Llamar(c, "Awake");
        }

        private static void Iniciar(MonoBehaviour mb)
        {
            _iniciados.Add(mb);
            Llamar(mb, "Start");
        }

        private static void Llamar(Component c, string metodo)
        {
            Type tipo = c.GetType();
            if (!_metodos.TryGetValue((tipo, metodo), out MethodInfo m))
            {
                for (Type t = tipo; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(metodo, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                _metodos[(tipo, metodo)] = m;
            }
            if (m == null) return;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { System.Console.Error.WriteLine($"[Error] {tipo.Name}.{metodo}: {e.InnerException}"); }
        }

        internal static Coroutine IniciarCorrutina(MonoBehaviour duenio, IEnumerator rutina)
        {
            var co = new Coroutine { m_duenio = duenio, m_rutina = rutina };
            if (Avanzar(co)) _corrutinas.Add(co);
            return co;
        }

        private static void AvanzarCorrutinas(bool fijas)
        {
            foreach (Coroutine co in _corrutinas.ToList())
            {
                // A coroutine stops here only once its owner is destroyed. Deactivating the
                // owner's object leaves it running, whereas Unity stops it.
                if (co.m_duenio == null) { _corrutinas.Remove(co); continue; }
                bool toca = fijas ? co.m_espera is WaitForFixedUpdate
                    : !(co.m_espera is WaitForFixedUpdate) && Time.time >= co.m_hasta - 1e-4f;
                if (toca && !Avanzar(co)) _corrutinas.Remove(co);
            }
        }

        /// <summary>Runs the coroutine up to its next yield; false once it has finished.</summary>
        private static bool Avanzar(Coroutine co)
        {
            try
            {
                if (!co.m_rutina.MoveNext()) return false;
            }
            catch (Exception e)
            {
                System.Console.Error.WriteLine($"[Error] Coroutine: {e}");
                return false;
            }
            co.m_espera = co.m_rutina.Current;
            co.m_hasta = co.m_espera is WaitForSeconds w ? Time.time + w.m_segundos : Time.time + Time.fixedDeltaTime;
            return true;
        }

        internal static void DestruirAlFinal(Object obj, float t)
        {
            if (obj is null) return;
            _pendientes.Add((obj, Time.time + t));
        }

        internal static void DestruirYa(Object obj)
        {
            if (obj is null || obj.m_destruido) return;
            if (obj is GameObject go)
            {
                foreach (Transform hijo in go.transform.m_hijos.ToList()) DestruirYa(hijo.gameObject);
                foreach (Component c in go.m_componentes.ToList()) if (!(c is Transform)) DestruirYa(c);
                go.transform.m_padre?.m_hijos.Remove(go.transform);
                go.transform.m_destruido = true;
                go.m_destruido = true;
                return;
            }
            if (obj is Component comp)
            {
                if (comp is Transform && !comp.gameObject.m_destruido) { DestruirYa(comp.gameObject); return; }
                if (_despiertos.Contains(comp)) Llamar(comp, "OnDestroy");
                comp.m_destruido = true;
                comp.gameObject.m_componentes.Remove(comp);
                _componentes.Remove(comp);
                _despiertos.Remove(comp);
                _iniciados.Remove(comp);
                return;
            }
            obj.m_destruido = true;
        }

        /// <summary>Every live object in the scene, for the host's readouts.</summary>
        public static IEnumerable<T> FindObjects<T>() where T : Component =>
            _componentes.OfType<T>().Where(c => !c.m_destruido && c.gameObject.activeInHierarchy).ToList();
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Collider : Component { }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity;
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        /// <summary>Fraction of horizontal speed kept per second while on the ground.</summary>
        public float m_friccion = 0.02f;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: linearVelocity += force * (Time.fixedDeltaTime / mass); break;
                case ForceMode.Acceleration: linearVelocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: linearVelocity += force / mass; break;
                default: linearVelocity += force; break;
            }
        }

        internal void Avanzar(float dt)
        {
            if (isKinematic) return;
            Vector3 pos = transform.position;
            if (useGravity && (pos.y > 0f || linearVelocity.y > 0f)) linearVelocity += Physics.gravity * dt;
            pos += linearVelocity * dt;
            if (useGravity && pos.y <= 0f)
            {
                pos.y = 0f;
                linearVelocity.y = 0f;
                float resto = (float)Math.Pow(m_friccion, dt);
                linearVelocity.x *= resto;
                linearVelocity.z *= resto;
            }
            transform.position = pos;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
    }

    public struct LayerMask
    {
        private static readonly List<string> _capas = new List<string>();
        /// <summary>
        /// Unity looks names up in the project's layer settings. Here each new name takes the next
        /// free bit in order of first use, so GetMask("A", "B") gives 3 on a fresh run.
        /// </summary>
        public static int GetMask(params string[] layerNames)
        {
            int mascara = 0;
            foreach (string capa in layerNames)
            {
                if (!_capas.Contains(capa)) _capas.Add(capa);
                mascara |= 1 << _capas.IndexOf(capa);
            }
            return mascara;
        }
    }

    /// <summary>Physics queries against the flat ground at y = 0, the only collider there is.</summary>
    public static class Physics
    {
        /// <summary>
        /// Fixed at 20 downward and read-only, where Unity defaults to 9.81 and lets it be set.
        /// </summary>
        public static Vector3 gravity => new Vector3(0f, -20f, 0f);

        /// <summary>
        /// layerMask is ignored, unlike Unity; the ground plane is the only thing that can be hit.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            direction = direction.normalized;
            if (origin.y < 0f || direction.y >= -1e-6f) return false;
            float distancia = origin.y / -direction.y;
            if (distancia > maxDistance) return false;
            hitInfo.point = origin + direction * distancia;
            hitInfo.point.y = 0f;
            hitInfo.distance = distancia;
            return true;
        }

        /// <summary>
        /// Ignores layerMask and reports a hit only when either end lies more than 1e-3 below
        /// ground, so a segment that just touches y = 0 counts as clear.
        /// </summary>
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) => Math.Min(start.y, end.y) < -1e-3f;
    }
}
