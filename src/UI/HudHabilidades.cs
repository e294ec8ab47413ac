/*
 * Builds a bottom-centre HUD panel under the game's HUD root and refreshes it every frame from the
 * local player's class, abilities and Favor. Crear attaches the component and immediately runs
 * Construir, which builds the whole UI tree once and caches the Image and Text references in
 * fields. Update then only writes to those cached elements: it toggles visibility, applies
 * position and scale from config, and refreshes the slot icons, tints, cooldown overlays,
 * countdowns, key labels and the Favor bar. CrearImagen and CrearTexto are the shared builders,
 * and Fuente supplies the font for every text.
 */
using Jotunn.Managers;
using JuramentoDioses.Clases;
using JuramentoDioses.Habilidades;
using JuramentoDioses.Configuracion;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Text = UnityEngine.UI.Text;

namespace JuramentoDioses.UI
{
    /// <summary>
    /// HUD de las habilidades activas, colgando del HUD vanilla: tres ranuras con el icono de la
    /// habilidad asignada, su cooldown restante y el nombre de su tecla. A la izquierda el
    /// icono del dios y, bajo las ranuras, la barra de Favor divino.
    /// El contenido se oculta si no hay jugador local o si el jugador no es de ninguna clase.
    /// </summary>
    public class HudHabilidades : MonoBehaviour
    {
        /// <summary>
        /// Side in pixels of each slot icon; the dark frame behind it is 6 larger, leaving a 3 px
        /// border on each side.
        /// </summary>
        private const float TamRanura = 64f;
        private const float Separacion = 8f;
        private const float TamClase = 52f;
        private static readonly Color ColorFavor = new Color(1f, 0.8f, 0.3f);

        private GameObject _contenido;
        private Image _iconoClase;
        /// <summary>
        /// Index i matches the RanuraHabilidad value that Update casts from i.
        /// </summary>
        private readonly Ranura[] _ranuras = new Ranura[3];
        private Image _favorRelleno;
        private Text _favorTexto;
        private RectTransform _rt;

        /// <summary>Crea el HUD como hijo del raíz del HUD vanilla.</summary>
        public static void Crear(Hud hud)
        {
            // Without a HUD root there is nothing to attach to, so no panel is created.
            if (hud == null || hud.m_rootObject == null) return;
            GameObject go = new GameObject("JD_HudHabilidades", typeof(RectTransform));
            go.transform.SetParent(hud.m_rootObject.transform, false);
            go.AddComponent<HudHabilidades>().Construir();
        }

        private class Ranura
        {
            public Image Icono, Cooldown;
            public Text Tecla, Tiempo;
        }

        private void Construir()
        {
            _rt = (RectTransform)transform;
            // The panel is anchored and pivoted at the parent's bottom centre, so the configured
            // HudPosicionX and HudPosicionY are offsets from there.
            _rt.anchorMin = _rt.anchorMax = new Vector2(0.5f, 0f);
            _rt.pivot = new Vector2(0.5f, 0f);
            _rt.sizeDelta = new Vector2(340f, 100f);

            // All visuals live under this stretched child so Update can hide them while the
            // component's own GameObject stays active; Unity stops calling Update on an inactive
            // object, so the panel could never reappear.
            _contenido = new GameObject("Contenido", typeof(RectTransform));
            RectTransform cont = (RectTransform)_contenido.transform;
            cont.SetParent(transform, false);
            cont.anchorMin = Vector2.zero;
            cont.anchorMax = Vector2.one;
            cont.offsetMin = cont.offsetMax = Vector2.zero;

            // el bloque de las ranuras va desplazado un poco a la derecha, y a su izquierda cuelga el icono de clase.
            float centroRanuras = 30f;
            float anchoBloque = 3 * TamRanura + 2 * Separacion;
            // With the constants, anchoBloque = 3·64 + 2·8 = 208 and xClase = 30 − 104 − 12 − 26 =
            // −112, which leaves a 12 px gap between the class icon's right edge (−86) and the
            // first slot's left edge (−74).
            float xClase = centroRanuras - anchoBloque / 2f - 12f - TamClase / 2f;

            // Icono de la clase a la izquierda del bloque de ranuras (fondo negro detrás).
            CrearImagen(cont, "FondoClase", new Vector2(xClase, 50f), new Vector2(TamClase + 6f, TamClase + 6f),
                        Recursos.Blanco, new Color(0f, 0f, 0f, 0.5f), true);
            // Starts with no sprite; Update sets it every frame from the current class.
            _iconoClase = CrearImagen(cont, "IconoClase", new Vector2(xClase, 50f), new Vector2(TamClase, TamClase),
                                      null, Color.white, abajo: true, mantenerProporcion: true);

            for (int i = 0; i < 3; i++)
            {
                // Slot centres land at −42, 30 and 102 for i = 0, 1, 2, spaced 72 px apart.
                float x = centroRanuras + (i - 1) * (TamRanura + Separacion);
                Transform t = CrearImagen(cont, "Ranura" + (i + 1), new Vector2(x, 50f),
                                          new Vector2(TamRanura + 6f, TamRanura + 6f),
                                          Recursos.Blanco, new Color(0f, 0f, 0f, 0.55f), abajo: true).transform;
                Ranura r = new Ranura();
                r.Icono = CrearImagen(t, "Icono", Vector2.zero, new Vector2(TamRanura, TamRanura), null,
                                      Color.white, mantenerProporcion: true);
                // Dark overlay drawn over the icon; Update sets its fill each frame to the
                // cooldown fraction, so it shrinks counterclockwise from the top as the cooldown
                // runs out.
                r.Cooldown = CrearImagen(t, "Cooldown", Vector2.zero, new Vector2(TamRanura, TamRanura),
                                         Recursos.Blanco, new Color(0f, 0f, 0f, 0.7f));
                r.Cooldown.type = Image.Type.Filled;
                r.Cooldown.fillMethod = Image.FillMethod.Radial360;
                r.Cooldown.fillOrigin = (int)Image.Origin360.Top;
                r.Cooldown.fillClockwise = false;
                r.Cooldown.fillAmount = 0f;
                // Key label sits toward the top-left corner of the slot, offset from its centre.
                r.Tecla = CrearTexto(t, "Tecla", new Vector2(-18f, 20f), 
                                     new Vector2(30f, 22f), 16, TextAnchor.UpperLeft);
                r.Tiempo = CrearTexto(t, "Tiempo", Vector2.zero, new Vector2(TamRanura, TamRanura), 24, TextAnchor.MiddleCenter);
                _ranuras[i] = r;
            }

            // barra de Favor divino
            // estrecha, desde el icono de clase hasta el final de las ranuras, y justo debajo
            float inicioFavor = xClase - TamClase / 2f - 3f; 
            // Bar spans from −141 (class icon's left edge minus 3) to 137 (last slot's right edge
            // plus 3), so it is 278 wide and centred at −2.
            float finFavor    = centroRanuras + (TamRanura + Separacion) + TamRanura / 2f + 3f; 
            float anchoFavor  = finFavor - inicioFavor;
            Image fondoFavor = CrearImagen(cont, "FondoFavor", new Vector2((inicioFavor + finFavor) / 2f, 9f),
                                           new Vector2(anchoFavor, 16f), Recursos.Blanco, new Color(0f, 0f, 0f, 0.6f), true);
            // The fill is 4 px narrower and shorter than its background, leaving a 2 px dark
            // border.
            _favorRelleno = CrearImagen(fondoFavor.transform, "Favor", Vector2.zero, new Vector2(anchoFavor - 4f, 12f),
                                        Recursos.Blanco, ColorFavor);
            _favorRelleno.type = Image.Type.Filled;
            _favorRelleno.fillMethod = Image.FillMethod.Horizontal;
            _favorRelleno.fillOrigin = 0;
            _favorRelleno.fillAmount = 0f;
            _favorTexto = CrearTexto(fondoFavor.transform, "FavorTexto", Vector2.zero, new Vector2(anchoFavor, 16f),
                                     12, TextAnchor.MiddleCenter);

            // Starts hidden; the first Update shows it only if the player has a class.
            _contenido.SetActive(false);
        }

        //   ACTUALIZACIÓN

        private void Update()
        {
            Player p = Player.m_localPlayer;
            // With no local player the class is Ninguna, so the early return below keeps the
            // per-slot and Favor calls from ever receiving a null player.
            ClaseDios clase = p != null ? GestorClases.Obtener(p) : ClaseDios.Ninguna;
            bool visible = clase != ClaseDios.Ninguna;
            // SetActive is called only when the visibility actually changes.
            if (_contenido.activeSelf != visible) _contenido.SetActive(visible);
            if (!visible) return;

            // Position is re-read from config every frame, so edits take effect without a restart.
            _rt.anchoredPosition = new Vector2(ConfigJuramento.HudPosicionX.Value, ConfigJuramento.HudPosicionY.Value);
            float escala = ConfigJuramento.HudEscala.Value;
            // Scale is rewritten only when it differs from the configured value.
            if (!Mathf.Approximately(_rt.localScale.x, escala))
                _rt.localScale = new Vector3(escala, escala, 1f);

            _iconoClase.sprite = Recursos.IconoClase(clase);

            for (int i = 0; i < 3; i++)
            {
                RanuraHabilidad s = (RanuraHabilidad)i;
                Ranura r = _ranuras[i];
                Habilidad h = RegistroHabilidades.Obtener(clase, s);
                EstadoRanura estado = GestorHabilidades.Estado(p, h);

                // A slot with no registered ability shows no icon.
                r.Icono.enabled = h != null;
                r.Icono.sprite = h != null ? h.Icono : null;
                // Locked slots are dark grey, slots lacking resources a bluish grey, and any other
                // state full white.
                switch (estado)
                {
                    case EstadoRanura.Bloqueada: r.Icono.color = new Color(0.25f, 0.25f, 0.25f, 1f); break;
                    case EstadoRanura.SinRecursos: r.Icono.color = new Color(0.55f, 0.55f, 0.6f, 1f); break;
                    default: r.Icono.color = Color.white; break;
                }

                float cd = GestorHabilidades.CooldownRestante(h);
                r.Cooldown.fillAmount = GestorHabilidades.FraccionCooldown(h);
                // Locked slots show a small localized label instead of a countdown; otherwise the
                // remaining seconds round up, so 2.3 s shows "3", and a slot off cooldown shows
                // nothing.
                r.Tiempo.text = estado == EstadoRanura.Bloqueada
                    ? "<size=14>" + Idioma.T("Bloq.", "Lock") + "</size>"
                    : (cd > 0f ? Mathf.CeilToInt(cd).ToString() : "");
                r.Tecla.text = GestorHabilidades.NombreTecla(s);
            }

            float favor = FavorDivino.Obtener(p);
            // For example, favor 45 with a maximum of 100 gives 0.45 and the text "45 / 100", the
            // maximum printed with no decimals.
            float frac = favor / FavorDivino.Maximo;
            // 0.999 rather than 1 counts a full bar as ready even if the fraction falls just short
            // through float rounding.
            _favorTexto.text = frac >= 0.999f ? Idioma.T("Favor divino ¡listo!", "Divine Favor ready!")
                : string.Format("{0} / {1:0}", Mathf.FloorToInt(favor), FavorDivino.Maximo);
            _favorRelleno.fillAmount = frac;
            // When full, (sin + 1)·0.25 swings between 0 and 0.5, so the bar pulses between gold
            // and halfway to white about once per second (period 2π/6 ≈ 1.05 s).
            _favorRelleno.color = frac >= 0.999f
                ? Color.Lerp(ColorFavor, Color.white, (Mathf.Sin(Time.time * 6f) + 1f) * 0.25f)
                : ColorFavor;
        }

        //   CONSTRUCCIÓN DE ELEMENTOS

        /// <summary>Imagen anclada al centro (o al borde inferior si <paramref name="abajo"/>).</summary>
        private static Image CrearImagen(Transform padre, string nombre, Vector2 posicion, Vector2 tam,
            Sprite sprite, Color color, bool abajo = false, bool mantenerProporcion = false)
        {
            GameObject go = new GameObject(nombre, typeof(RectTransform), typeof(Image));
            go.transform.SetParent(padre, false);
            RectTransform rt = (RectTransform)go.transform;
            // The pivot is always centred, so posicion is the element's centre, measured from the
            // parent's bottom centre when abajo is set and from its centre otherwise.
            rt.anchorMin = rt.anchorMax = abajo ? new Vector2(0.5f, 0f) : new Vector2(0.5f, 0.5f);
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.anchoredPosition = posicion;
            rt.sizeDelta = tam;

            Image img = go.GetComponent<Image>();
            img.sprite = sprite;
            img.color = color;
            // Turning off raycasts keeps the HUD images from blocking mouse input.
            img.raycastTarget = false;
            img.preserveAspect = mantenerProporcion;
            return img;
        }

        /// <summary>Texto de Unity UI con el estilo del HUD de Valheim (Averia Serif Bold + contorno negro).</summary>
        private static Text CrearTexto(Transform padre, string nombre, Vector2 posicion, Vector2 tam,
            int tamFuente, TextAnchor alineacion)
        {
            GameObject go = new GameObject(nombre, typeof(RectTransform), typeof(Text));
            go.transform.SetParent(padre, false);
            RectTransform rt = (RectTransform)go.transform;
            rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f);
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.anchoredPosition = posicion;
            rt.sizeDelta = tam;

            Text txt = go.GetComponent<Text>();
            txt.font = Fuente();
            txt.fontSize = tamFuente;
            txt.alignment = alineacion;
            txt.color = Color.white;
            txt.raycastTarget = false;
            // Rich text is needed for the size tag in the locked label, and overflow keeps short
            // labels from being clipped by their small rects.
            txt.supportRichText = true;
            txt.horizontalOverflow = HorizontalWrapMode.Overflow;
            txt.verticalOverflow = VerticalWrapMode.Overflow;

            Outline contorno = go.AddComponent<Outline>();
            contorno.effectColor = new Color(0f, 0f, 0f, 0.9f);
            contorno.effectDistance = new Vector2(1.5f, -1.5f);
            return txt;
        }

        private static Font Fuente()
        {
            GUIManager g = GUIManager.Instance;
            if (g != null && g.AveriaSerifBold != null) return g.AveriaSerifBold;
            // Falls back to Unity's built-in font when Jotunn's GUIManager or its Averia font is
            // not available.
            return Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
        }
    }
}
