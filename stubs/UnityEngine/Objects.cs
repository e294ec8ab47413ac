// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour, ScriptableObject. Objects live in one scene; Instantiate copies a
// hierarchy, Destroy takes effect at the end of the frame (EngineLoop), and a destroyed object
// compares equal to null, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int _siguienteId;
        private int _id = ++_siguienteId;
        internal bool m_destruido;

        public virtual string name { get; set; }

        public int GetInstanceID() => _id;

        public static bool operator ==(Object a, Object b)
        {
            bool nulo = a is null || a.m_destruido, otroNulo = b is null || b.m_destruido;
            if (nulo || otroNulo) return nulo && otroNulo;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => _id;
        /// <summary>
        /// Returns just the name; Unity appends the type in parentheses.
        /// </summary>
        public override string ToString() => name;

        /// <summary>Copies this object's fields; components override it to copy their hierarchy.</summary>
        internal virtual Object Copiar()
        {
            var copia = (Object)MemberwiseClone();
            copia._id = ++_siguienteId;
            return copia;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clonar(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clonar(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Clonar(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Clonar(original, parent, position, rotation);

        private static Object Clonar(Object original, Transform padre, Vector3? posicion, Quaternion? rotacion)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original is GameObject g ? g : (original as Component)?.gameObject;
            if (go == null)
            {
                Object copia = original.Copiar();
                copia.name = original.name + "(Clone)";
                return copia;
            }
            GameObject clon = go.CopiarJerarquia();
            clon.name = go.name + "(Clone)";
            // The original's local pose becomes the clone's world pose. A child at local (1,0,0)
            // under a parent at (5,0,0) clones to world (1,0,0) here; Unity keeps its world
            // position (6,0,0).
            clon.transform.m_padre = null;
            // With no position given, the clone keeps its world pose when parented. Unity's
            // Instantiate(original, parent) keeps the local pose, so a root at (1,0,0) under a
            // parent at (5,0,0) ends up at (1,0,0) here and (6,0,0) in Unity.
            if (padre != null) clon.transform.SetParent(padre, posicion == null);
            if (posicion != null) clon.transform.position = posicion.Value;
            if (rotacion != null) clon.transform.rotation = rotacion.Value;
            if (clon.activeInHierarchy) EngineLoop.Despertar(clon);
            return original is GameObject ? clon : clon.GetComponent(original.GetType());
        }

        public static void Destroy(Object obj) => EngineLoop.DestruirAlFinal(obj, 0f);
        public static void Destroy(Object obj, float t) => EngineLoop.DestruirAlFinal(obj, t);
        public static void DestroyImmediate(Object obj) => EngineLoop.DestruirYa(obj);
        /// <summary>
        /// Empty body, where Unity moves the object into a scene that survives scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // Unlike Unity, no Awake or OnEnable runs on the new instance.
            var so = (T)Activator.CreateInstance(typeof(T), true);
            so.name = "";
            return so;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> m_componentes = new List<Component>();
        internal bool m_activo = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var t = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.gameObject = this;
            m_componentes.Add(t);
            foreach (Type tipo in components)
                if (tipo != typeof(Transform) && tipo != typeof(RectTransform)) AddComponent(tipo);
        }

        public Transform transform => (Transform)m_componentes[0];
        public bool activeSelf => m_activo;
        public bool activeInHierarchy => m_activo && (transform.m_padre == null || transform.m_padre.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            m_activo = value;
            // Only Awake runs, and only on first activation; OnEnable and OnDisable are never
            // called, unlike Unity.
            if (activeInHierarchy) EngineLoop.Despertar(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type tipo)
        {
            var c = (Component)Activator.CreateInstance(tipo, true);
            c.gameObject = this;
            m_componentes.Add(c);
            EngineLoop.Registrar(c);
            if (activeInHierarchy) EngineLoop.Despertar(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type tipo) => m_componentes.FirstOrDefault(c => !c.m_destruido && tipo.IsInstanceOfType(c));
        public T[] GetComponents<T>() => m_componentes.Where(c => !c.m_destruido).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var lista = new List<T>();
            Recoger(this, includeInactive, lista);
            return lista.ToArray();
        }

        private static void Recoger<T>(GameObject go, bool inactivos, List<T> lista)
        {
            if (!inactivos && !go.activeInHierarchy) return;
            lista.AddRange(go.GetComponents<T>());
            foreach (Transform hijo in go.transform.m_hijos.ToList()) Recoger(hijo.gameObject, inactivos, lista);
        }

        /// <summary>
        /// Copies this object, its components and its children. References between objects of the
        /// copied hierarchy are pointed at their copies, as the engine does.
        /// </summary>
        internal GameObject CopiarJerarquia()
        {
            var mapa = new Dictionary<Object, Object>();
            GameObject copia = CopiarSinReferencias(mapa);
            foreach (Object nuevo in mapa.Values.ToList())
                if (nuevo is Component c && !(c is Transform)) RemapearCampos(c, mapa);
            return copia;
        }

        private GameObject CopiarSinReferencias(Dictionary<Object, Object> mapa)
        {
            var copia = (GameObject)base.Copiar();
            mapa[this] = copia;
            copia.m_componentes = new List<Component>();
            foreach (Component c in m_componentes.Where(c => !c.m_destruido))
            {
                var cc = (Component)c.Copiar();
                cc.gameObject = copia;
                copia.m_componentes.Add(cc);
                mapa[c] = cc;
                if (!(cc is Transform)) EngineLoop.Registrar(cc);
            }
            Transform t = copia.transform;
            t.m_hijos = new List<Transform>();
            foreach (Transform hijo in transform.m_hijos.Where(h => !h.m_destruido))
            {
                GameObject h = hijo.gameObject.CopiarSinReferencias(mapa);
                h.transform.m_padre = t;
                t.m_hijos.Add(h.transform);
            }
            return copia;
        }

        private static void RemapearCampos(Component c, Dictionary<Object, Object> mapa)
        {
            for (Type tipo = c.GetType(); tipo != null && tipo != typeof(Object); tipo = tipo.BaseType)
            {
                foreach (FieldInfo campo in tipo.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object valor = campo.GetValue(c);
                    if (valor is Object o && mapa.TryGetValue(o, out Object nuevo)) campo.SetValue(c, nuevo);
                    else if (valor is Array arr) campo.SetValue(c, arr.Clone());
                    else if (valor is ICollection && valor.GetType().IsGenericType)
                        campo.SetValue(c, Activator.CreateInstance(valor.GetType(), valor));
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject?.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type tipo) => gameObject.GetComponent(tipo);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_padre;
        internal List<Transform> m_hijos = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => m_padre; set => SetParent(value); }
        public int childCount => m_hijos.Count;
        public Transform GetChild(int index) => m_hijos[index];

        public Vector3 position
        {
            get => m_padre == null ? localPosition : m_padre.TransformPoint(localPosition);
            set => localPosition = m_padre == null ? value : m_padre.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_padre == null ? localRotation : m_padre.rotation * localRotation;
            set => localRotation = m_padre == null ? value : Quaternion.Inverse(m_padre.rotation) * value;
        }

        public Vector3 lossyScale => m_padre == null ? localScale : Vector3.Scale(m_padre.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 e = lossyScale, local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(local.x / e.x, local.y / e.y, local.z / e.z);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            m_padre?.m_hijos.Remove(this);
            m_padre = p;
            p?.m_hijos.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            if (gameObject.activeInHierarchy) EngineLoop.Despertar(gameObject);
        }

        /// <summary>
        /// Matches only direct children by exact name, whereas Unity also accepts a slash-separated
        /// path.
        /// </summary>
        public Transform Find(string n) => m_hijos.FirstOrDefault(h => !h.m_destruido && h.name == n);

        public void Rotate(float x, float y, float z, Space relativeTo)
        {
            Quaternion giro = Quaternion.Euler(x, y, z);
            rotation = relativeTo == Space.Self ? rotation * giro : giro * rotation;
        }

        public IEnumerator GetEnumerator() => m_hijos.Where(h => !h.m_destruido).ToList().GetEnumerator();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so setting it calls no OnEnable or OnDisable as Unity's property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Starts even on an inactive object, where Unity logs an error and starts nothing.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.IniciarCorrutina(this, routine);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour m_duenio;
        internal IEnumerator m_rutina;
        internal object m_espera;
        internal float m_hasta;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_segundos;
        public WaitForSeconds(float seconds) { m_segundos = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
}
