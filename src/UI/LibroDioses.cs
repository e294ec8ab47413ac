/*
 * Shows an in-game, tabbed book with a general guide and one page per god, opened and closed from
 * a per-frame key poll. Opening builds the wooden panel once and keeps it, destroying and
 * rebuilding it only when the language has changed since it was built. Every tab change or opening
 * clears the content area and refills it, stacking text blocks downward by measuring how tall each
 * wrapped text turns out. All state is static and shared: the panel, its content area, the tab
 * buttons and the selected tab. A Harmony prefix on the game menu's Update lets Escape close the
 * book instead of opening the menu.
 */
using System.Collections.Generic;
using HarmonyLib;
using Jotunn.Managers;
using JuramentoDioses.Clases;
using JuramentoDioses.Habilidades;
using UnityEngine;
using UnityEngine.UI;

namespace JuramentoDioses.UI
{
    /// <summary>
    /// Menú, totalmente en el juego, con <b>toda</b> la información del mod en pestañas: una guía
    /// inicial (cómo jurar, armas, favor divino, devoción, combos) y la ficha de
    /// cada dios con sus habilidades.
    /// Lo abre/cierra el jugador con la tecla configurada. Cualquier otra interfaz del juego (el
    /// inventario, el menú, el mapa, la consola, un cuadro de texto, la tienda, el chat...) tiene
    /// prioridad: si hay una abierta, pulsar la tecla no abre nada.
    /// </summary>
    public static class LibroDioses
    {
        /// <summary>
        /// Panel size in pixels, passed to CreateWoodpanel; the content area and tab row use 920 px
        /// of this width, leaving a 30 px margin on each side.
        /// </summary>
        private const float Ancho = 980f;
        private const float Alto = 820f;
        private static readonly Color Naranja = new Color(1f, 0.63f, 0.24f);
        private static readonly Color Gris = new Color(0.78f, 0.78f, 0.78f);

        // Una pestaña por estado: la guía y las siete clases.
        private static readonly ClaseDios[] Orden =
        {
            ClaseDios.Ninguna, ClaseDios.Thor, ClaseDios.Skadi, ClaseDios.Freyja,
            ClaseDios.Surtr, ClaseDios.Odin, ClaseDios.Loki, ClaseDios.Njord,
        };

        /// <summary>
        /// Maps each tab's class to its button; cleared and refilled on every build, so it only
        /// ever holds buttons of the current panel, and Rellenar uses it to disable the selected
        /// tab.
        /// </summary>
        private static readonly Dictionary<ClaseDios, Button> _pestanas = new Dictionary<ClaseDios, Button>();

        /// <summary>
        /// Null until the first successful opening; destroyed and set back to null when the
        /// language changes, which forces a rebuild.
        /// </summary>
        private static GameObject _panel;
        /// <summary>
        /// Parent of everything that depends on the selected tab; Rellenar destroys all of its
        /// children before adding new ones.
        /// </summary>
        private static Transform _contenido;
        private static ClaseDios _seleccionada = ClaseDios.Ninguna;
        /// <summary>
        /// Language in effect when the panel was built; tab labels, the title and the close button
        /// bake in their text at build time, so Abrir compares this with the current language.
        /// </summary>
        private static bool _construidoEnEspanol;
        /// <summary>
        /// Starts at -10 so the first press always passes the 0.2 s gap check, since Time.time + 10
        /// is already greater than 0.2.
        /// </summary>
        private static float _ultimaPulsacion = -10f;

        /// <summary>
        /// False both when the panel has never been built and when it exists but is hidden.
        /// </summary>
        public static bool Abierto => _panel != null && _panel.activeSelf;

        /// <summary> Comprueba la tecla en cada frame y abre o cierra el libro. </summary>
        public static void Actualizar()
        {
            // With no local player there is nothing to show; an open book is closed so the input
            // block set by Abrir is released.
            if (Player.m_localPlayer == null)
            {
                if (Abierto)
                {
                    Cerrar();
                }
                return;
            }

            // Either the registered button or the configured key toggles the book; presses less
            // than 0.2 s after the last accepted one are ignored, e.g. accepted at 5.00, ignored
            // at 5.15 (0.15 is not > 0.2), accepted again at 5.25.
            if ((ZInput.GetButtonDown(GestorHabilidades.BotonLibro) || ZInput.GetKeyDown(JuramentoDioses.Configuracion.ConfigJuramento.TeclaLibro.Value))
                && Time.time - _ultimaPulsacion > 0.2f)
            {
                _ultimaPulsacion = Time.time;
                Registro.Depurar($"Tecla del Libro pulsada (abierto: {Abierto}).");
                // Closing is always allowed; only opening is refused while another game interface
                // is open.
                if (Abierto)
                {
                    Cerrar();
                }
                else if (!OtraInterfazAbierta())
                {
                    // Opens on the tab of the player's current oath, which is the guide when the
                    // player has sworn none.
                    Abrir(GestorClases.Obtener(Player.m_localPlayer));
                }
            }
        }

        /// <summary> Abre el libro mostrando enseguida la información del juramento actual. </summary>
        public static void Abrir(ClaseDios clase)
        {
            // Without Jotunn's GUI manager or front canvas nothing is built and the book stays
            // closed.
            if (GUIManager.Instance == null || GUIManager.CustomGUIFront == null)
            {
                return;
            }
            // Texts are fixed when created, so a panel built in the other language is thrown away
            // whole instead of being relabelled.
            if (_panel != null && _construidoEnEspanol != Idioma.EsEspanol)
            {
                Object.Destroy(_panel);
                _panel = null;
            }
            if (_panel == null)
            {
                Construir();
            }
            // The tab is chosen before filling so the disabled tab button and the shown content
            // match.
            _seleccionada = clase;
            Rellenar();
            _panel.SetActive(true);
            // Paired with the BlockInput(false) in Cerrar so the player's controls are blocked
            // only while the book is visible.
            GUIManager.BlockInput(true);
        }

        public static void Cerrar()
        {
            // The early return keeps BlockInput(false) from being called when the book was not
            // actually showing.
            if (_panel == null || !_panel.activeSelf)
            {
                return;
            }
            _panel.SetActive(false);
            GUIManager.BlockInput(false);
        }

        private static bool OtraInterfazAbierta()
        {
            // Any visible inventory, menu, map, console, text input or store, or a focused chat,
            // counts as another interface and prevents opening.
            return InventoryGui.IsVisible() || Menu.IsVisible() || Minimap.IsOpen()
                || Console.IsVisible() || TextInput.IsVisible() || StoreGui.IsVisible()
                || (Chat.instance != null && Chat.instance.HasFocus());
        }

        // ====================================================================
        // Construcción
        // ====================================================================

        private static void Construir()
        {
            // Recorded before any text is created so the check in Abrir matches the language the
            // labels were built in.
            _construidoEnEspanol = Idioma.EsEspanol;
            GUIManager gui = GUIManager.Instance;
            _panel = gui.CreateWoodpanel(GUIManager.CustomGUIFront.transform, new Vector2(0.5f, 0.5f),
                new Vector2(0.5f, 0.5f), Vector2.zero, Ancho, Alto, false);
            _panel.name = "JD_LibroDioses";

            // Centered text (izquierda false), so the position is the text's center, 38 px below
            // the panel's top edge.
            Texto(_panel.transform, Idioma.T("Libro de los Dioses", "Book of the Gods"), new Vector2(0f, -38f), new Vector2(600f, 40f), 30, Naranja, TextAnchor.MiddleCenter);

            _pestanas.Clear();
            // The eight tabs share 920 px: 920 / 8 = 115 px each, centered at (i - 3.5) * 115, so
            // tab 0 sits at -402.5 and tab 7 at +402.5; each button is 101 px wide, leaving 14 px
            // between neighbours.
            float ancho = 920f / Orden.Length;
            for (int i = 0; i < Orden.Length; i++)
            {
                ClaseDios clase = Orden[i];
                // The guide tab gets a fixed label; every god tab takes its god name from the
                // class catalog.
                string etiqueta = clase == ClaseDios.Ninguna ? Idioma.T("Guía", "Guide") : CatalogoClases.Obtener(clase).Dios;
                Button boton = gui.CreateButton(etiqueta, _panel.transform, new Vector2(0.5f, 1f), new Vector2(0.5f, 1f),
                    new Vector2((i - (Orden.Length - 1) / 2f) * ancho, -88f), ancho - 14f, 36f).GetComponent<Button>();
                // clase is declared inside the loop body, so each listener captures its own value
                // and selects its own tab.
                boton.onClick.AddListener(() => { _seleccionada = clase; Rellenar(); });
                _pestanas[clase] = boton;
            }

            // Anchored to the bottom center, 36 px above the panel's lower edge, below the content
            // area.
            Button cerrar = gui.CreateButton(Idioma.T("Cerrar", "Close"), _panel.transform, new Vector2(0.5f, 0f),
                new Vector2(0.5f, 0f), new Vector2(0f, 36f), 160f, 36f).GetComponent<Button>();
            cerrar.onClick.AddListener(Cerrar);

            // Área de contenido, reservada para envolver el texto dentro del panel.
            RectTransform area = new GameObject("Contenido", typeof(RectTransform)).transform as RectTransform;
            // Passing false keeps the local layout values set below instead of preserving a world
            // position.
            area.SetParent(_panel.transform, false);
            // Top-center anchor with a top pivot means every y offset used when filling is
            // measured down from the area's top edge; the area starts 118 px below the panel's
            // top, under the tab row, and its 630 px height leaves 72 px above the bottom for the
            // close button.
            area.anchorMax = area.anchorMin = new Vector2(0.5f, 1f);
            area.pivot = new Vector2(0.5f, 1f);
            area.anchoredPosition = new Vector2(0f, -118f);
            area.sizeDelta = new Vector2(920f, 630f);
            _contenido = area;
            // Built hidden; Abrir fills it and then makes it visible.
            _panel.SetActive(false);
        }

        // ====================================================================
        // Textos
        // ====================================================================

        private static void Rellenar()
        {
            // Object.Destroy only takes effect at the end of the frame, so the old children linger
            // until then while the new ones are already being added.
            for (int i = _contenido.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(_contenido.GetChild(i).gameObject);
            }
            foreach (KeyValuePair<ClaseDios, Button> pestana in _pestanas)
            {
                // The selected tab is made non-interactable, which marks it visually and stops it
                // reselecting itself.
                pestana.Value.interactable = pestana.Key != _seleccionada;
            }

            if (_seleccionada == ClaseDios.Ninguna)
            {
                RellenarGuia();
            }
            else
            {
                RellenarClase();
            }
        }

        private static void RellenarGuia()
        {
            float ancho = 920f;
            ClaseDios actual = GestorClases.Obtener(Player.m_localPlayer);

            Texto(_contenido, $"<color=#ffa03c>{Idioma.T("Cómo empezar", "Getting started")}</color>", new Vector2(0f, -14f), new Vector2(ancho, 34f), 26, Color.white, TextAnchor.MiddleCenter);
            // The status line depends on the player's actual oath, not on the selected tab, and
            // shows the sworn god's name and coloured class name.
            string situacion = actual == ClaseDios.Ninguna
                ? Idioma.T("Todavía no has jurado lealtad a ningún dios.", "You haven't sworn an oath to any god yet.")
                : Idioma.T($"Has jurado lealtad a <b>{CatalogoClases.Obtener(actual).Dios}</b> ({CatalogoClases.Obtener(actual).NombreColoreado}).", $"You have sworn an oath to <b>{CatalogoClases.Obtener(actual).Dios}</b> ({CatalogoClases.Obtener(actual).NombreColoreado}).");
            Texto(_contenido, situacion, new Vector2(0f, -44f), new Vector2(ancho, 24f), 16, Gris, TextAnchor.MiddleCenter);

            // Lista de ofrendas, leída del catálogo.
            System.Text.StringBuilder ofrendas = new System.Text.StringBuilder();
            // Offerings are listed in the tab order, skipping the guide entry, with the separator
            // added only before the second and later entries.
            foreach (ClaseDios clase in Orden)
            {
                if (clase == ClaseDios.Ninguna)
                {
                    continue;
                }
                DefinicionClase definicion = CatalogoClases.Obtener(clase);
                ofrendas.Append(ofrendas.Length > 0 ? " · " : "")
                    .Append($"{definicion.Dios}: <b>{CatalogoClases.NombreVisibleOfrenda(definicion)}</b>");
            }

            // Key names and boss names come from GestorHabilidades, so the guide text follows the
            // current key bindings and unlock bosses.
            string teclaPrimera = GestorHabilidades.NombreTecla(RanuraHabilidad.Primera);
            string teclaSegunda = GestorHabilidades.NombreTecla(RanuraHabilidad.Segunda);
            string teclaDefinitiva = GestorHabilidades.NombreTecla(RanuraHabilidad.Definitiva);
            string jefeSegunda = GestorHabilidades.NombreJefe(GestorHabilidades.ClaveDesbloqueo(RanuraHabilidad.Segunda));
            string jefeDefinitiva = GestorHabilidades.NombreJefe(GestorHabilidades.ClaveDesbloqueo(RanuraHabilidad.Definitiva));
            (string Titulo, string Texto)[] apartados;
            // Each language has its own complete set of sections; any change to the guide text has
            // to be made in both arrays.
            if (!Idioma.EsEspanol)
            {
            apartados = new (string, string)[]
            {
                ("1. Swear an oath to a god",
                 "Go to any boss summoning altar (like Eikthyr's) and offer the item of the god you want. " +
                 "Offering another god's item changes your class.\n<size=16>" + ofrendas + "</size>"),
                ("2. Wield your god's weapon",
                 "Each god only lends you their power while you wield a certain type of weapon " +
                 "(shown on their tab). Without it, your abilities can't be used."),
                ("3. Your abilities",
                 $"<b>[{teclaPrimera}]</b> and <b>[{teclaSegunda}]</b> are your two abilities: they cost stamina and have a cooldown. " +
                 $"<b>[{teclaDefinitiva}]</b> is your ultimate. You get the first one when you swear your oath; the second unlocks after defeating " +
                 $"{jefeSegunda} and the ultimate after defeating {jefeDefinitiva}."),
                ("4. Divine Favor (the bar below your abilities)",
                 $"It fills as you fight: hitting, blocking, finishing off enemies and using your abilities in combat. " +
                 $"With a full bar you can cast your ultimate [{teclaDefinitiva}]; no favor is gained while it lasts."),
                ("5. Devotion",
                 "A new skill that rises as you use your powers. The higher it is, the more damage they deal."),
                ("6. Play together: combos",
                 "<b>Electrified</b> (Thor) + <b>Frozen</b> (Skadi) = Shatter. <b>Wet</b> (Njord) + Electrified = chain discharge; " +
                 "Wet + Slowed (Skadi) = instant freeze. <b>Marked</b> (Odin): the whole group deals more damage to it. " +
                 "<b>Confused</b> (Loki): it loses its target. Freyja's <b>Aegis</b>, when it breaks, releases the element of the protected ally's class."),
            };
            }
            else
            {
            apartados = new (string, string)[]
            {
                ("1. Jura lealtad a un dios",
                 "Ve a cualquier altar de invocación de jefe (como el de Eikthyr) y ofrece el objeto del " +
                 "dios que quieras. Si ofreces el de otro dios, cambias de clase.\n<size=16>" + ofrendas + "</size>"),
                ("2. Lleva el arma de tu dios",
                 "Cada dios solo te presta su poder con un tipo de arma equipada (lo verás en su pestaña). Sin ella, las habilidades no se pueden usar."),
                ("3. Tus habilidades",
                 $"<b>[{teclaPrimera}]</b> y <b>[{teclaSegunda}]</b> son tus dos habilidades: gastan estamina y tienen un tiempo de espera. " +
                 $"<b>[{teclaDefinitiva}]</b> es la definitiva. La primera la tienes desde que juras; la segunda se desbloquea al derrotar a " +
                 $"{jefeSegunda} y la definitiva al derrotar a {jefeDefinitiva}."),
                ("4. Favor divino (la barra bajo tus habilidades)",
                 $"Se llena luchando: golpeando, bloqueando, rematando enemigos y usando tus habilidades en combate. " +
                 $"Con la barra llena puedes lanzar la definitiva [{teclaDefinitiva}]; mientras dura no se gana favor."),
                ("5. Devoción",
                 "Es una habilidad nueva que sube a medida que usas tus poderes. Cuanto más alta, más daño hacen."),
                ("6. Jugad juntos: los combos",
                 "<b>Electrificado</b> (Thor) + <b>Congelado</b> (Skadi) = Estallido. <b>Mojado</b> (Njörðr) + Electrificado = descarga en cadena; " +
                 "Mojado + Ralentizado (Skadi) = congelado al instante. <b>Marcado</b> (Odín): todo el grupo le hace más daño. " +
                 "<b>Confundido</b> (Loki): pierde su objetivo. La <b>Égida</b> de Freyja, al romperse, suelta el elemento de la clase del aliado protegido."),
            };
            }
            // Sections start 78 px down, below the heading and status line; each is placed at y
            // and then y moves down by its measured height plus 12 px, e.g. a block measuring 70
            // px moves y from -78 to -160, and a shorter block still reserves 40 px.
            float y = -78f;
            foreach ((string titulo, string cuerpo) in apartados)
            {
                // Left-anchored text whose position is its top-left corner: 30 px from the left
                // edge and 860 px wide, so wrapping and measurement use that width.
                Text bloque = Texto(_contenido, $"<color=#ffa03c><b>{titulo}</b></color>\n{cuerpo}", new Vector2(30f, y), new Vector2(ancho - 60f, 90f), 18, Color.white, TextAnchor.UpperLeft, true);
                float altura = AltoTexto(bloque, 40f);
                y -= altura + 12f;
            }
        }

        private static void RellenarClase()
        {
            Player jugador = Player.m_localPlayer;
            DefinicionClase definicion = CatalogoClases.Obtener(_seleccionada);
            ClaseDios actual = GestorClases.Obtener(jugador);
            float ancho = 920f;

            // Imagen y título de la clase.
            Imagen(_contenido, Recursos.IconoClase(_seleccionada), new Vector2(40f, -40f), 68f);
            Texto(_contenido, $"{definicion.NombreColoreado}  <size=18><color=#c8c8c8>· {definicion.Dios} · {definicion.Rol}</color></size>",
                new Vector2(84f, -14f), new Vector2(ancho - 100f, 34f), 26, Color.white, TextAnchor.MiddleLeft, true);
            // On the tab of the oath already sworn the offering hint is replaced by a green note,
            // since there is nothing left to offer.
            string ofrenda = actual == _seleccionada ? $"<color=#8fe08f>{Idioma.T("Es tu juramento actual", "This is your current oath")}</color>" : Idioma.T($"Ofrenda: <b>{CatalogoClases.NombreVisibleOfrenda(definicion)}</b> en un altar de jefe", $"Offering: <b>{CatalogoClases.NombreVisibleOfrenda(definicion)}</b> at a boss altar");
            Texto(_contenido, ofrenda, new Vector2(84f, -44f), new Vector2(ancho - 100f, 24f), 16, Gris, TextAnchor.MiddleLeft, true);
            Texto(_contenido, Idioma.T("Arma necesaria: ", "Required weapon: ") + $"<color=#ffffff><b>{ArmasClase.Descripcion(_seleccionada)}</b></color>",
                new Vector2(84f, -68f), new Vector2(ancho - 100f, 24f), 16, Gris, TextAnchor.MiddleLeft, true);

            // Las fichas de las habilidades, una debajo de otra, las alturas que pidan sus textos.
            float y = -100f;
            // Fixed order of the ability cards: first ability, second ability, then the ultimate.
            RanuraHabilidad[] ranuras = { RanuraHabilidad.Primera, RanuraHabilidad.Segunda, RanuraHabilidad.Definitiva };
            foreach (RanuraHabilidad ranura in ranuras)
            {
                Habilidad habilidad = RegistroHabilidades.Obtener(_seleccionada, ranura);
                // Slots with no registered ability are skipped and leave no empty space.
                if (habilidad == null)
                {
                    continue;
                }
                // Each card takes at least 84 px plus a 10 px gap; e.g. a card measuring 68 px
                // still moves y down by 94, while one measuring 130 px moves it down by 140.
                y -= Mathf.Max(84f, Ficha(habilidad, y, ancho)) + 10f;
            }
            // Only Freyja's page gets the extra passive row; its text is not measured, so it
            // always advances y by a fixed 72 px.
            if (_seleccionada == ClaseDios.Freyja)
            {
                Imagen(_contenido, Recursos.Icono("freyja_egida"), new Vector2(40f, y - 30f), 52f);
                Texto(_contenido, Idioma.T("<color=#ffa03c><b>Represalia de la Valquiria</b></color>  <size=14><color=#c8c8c8>(pasiva, siempre activa)</color></size>\nAl bloquear un golpe con el escudo sueltas un destello de luz que daña y empuja a los enemigos cercanos.", "<color=#ffa03c><b>Valkyrie's Retaliation</b></color>  <size=14><color=#c8c8c8>(passive, always active)</color></size>\nBlocking a hit with your shield releases a flash of light that damages and pushes back nearby enemies."),
                    new Vector2(84f, y - 8f), new Vector2(ancho - 100f, 60f), 18, Color.white, TextAnchor.UpperLeft, true);
                y -= 72f;
            }

            // The tips block comes last and is not measured, so nothing below it depends on its
            // height.
            Texto(_contenido, $"<color=#ffa03c><b>{Idioma.T("Cómo se juega", "How to play")}</b></color>\n{Consejos(_seleccionada)}",
                new Vector2(30f, y - 6f), new Vector2(ancho - 40f, 110f), 17, Gris, TextAnchor.UpperLeft, true);
        }

        /// <summary>
        /// Returns an empty string for the guide entry or any class without tips.
        /// </summary>
        private static string Consejos(ClaseDios clase)
        {
            switch (clase)
            {
                case ClaseDios.Thor:
                    return Idioma.T("Lucha en primera línea. Tus rayos dejan a los enemigos <b>Electrificados</b>: si Skadi los congela estallan (Estallido), y si Njörðr los ha mojado el rayo salta en cadena a los de alrededor.", "Fight on the front line. Your lightning leaves enemies <b>Electrified</b>: if Skadi freezes them they Shatter, and if Njord has soaked them the lightning chains to those around them.");
                case ClaseDios.Skadi:
                    return Idioma.T("Mantén la distancia y controla: congelas y ralentizas. Necesitas munición (flechas o virotes). Congelar a un Electrificado (Thor) provoca un Estallido, y ralentizar a un Mojado (Njörðr) lo congela al instante.", "Keep your distance and control the fight: you freeze and slow. You need ammo (arrows or bolts). Freezing an Electrified enemy (Thor) causes a Shatter, and slowing a Wet one (Njord) freezes it instantly.");
                case ClaseDios.Freyja:
                    return Idioma.T("Sostén al grupo: la Luz cura y potencia las habilidades de tus aliados, y la Égida protege a quien apuntes. Al romperse, la Égida suelta el elemento de la clase del aliado protegido (rayo de Thor, hielo de Skadi, fuego de Surtr…). Lleva siempre escudo: también bloqueando ayudas.", "Keep the group alive: Light heals and empowers your allies' abilities, and Aegis protects whoever you aim at. When it breaks, Aegis releases the element of the protected ally's class (Thor's lightning, Skadi's ice, Surtr's fire...). Always carry a shield: blocking helps too.");
                case ClaseDios.Surtr:
                    return Idioma.T("Mete fuego por todas partes: tus ataques queman a los enemigos durante unos segundos. Entra con la Embestida, remata con la Bola de Fuego y, en la definitiva, los meteoros caen mientras tú pegas más fuerte.", "Set everything on fire: your attacks burn enemies for a few seconds. Go in with the Charge, finish with the Fireball and, during your ultimate, meteors fall while you hit harder.");
                case ClaseDios.Odin:
                    return Idioma.T("Ataca desde lejos. Gungnir deja a los enemigos <b>Marcados</b>: todo el grupo les hace más daño. El Ocaso Rúnico encierra a los enemigos en su círculo (no pueden salir hasta la explosión final), ideal para las áreas de tus aliados. Tu magia hace daño extra a los no-muertos.", "Attack from afar. Gungnir leaves enemies <b>Marked</b>: the whole group deals more damage to them. Runic Twilight traps enemies in its circle (they can't escape until the final blast), perfect for your allies' area attacks. Your magic deals extra damage to the undead.");
                case ClaseDios.Loki:
                    return Idioma.T("Golpea desde las sombras: mientras estás oculto los enemigos no te ven, y el primer golpe al salir hace mucho más daño. Los enemigos <b>Confundidos</b> pierden su objetivo, útil para quitarle presión a un aliado. Tu veneno sigue haciendo daño con el tiempo.", "Strike from the shadows: while hidden, enemies can't see you, and your first hit when you come out deals much more damage. <b>Confused</b> enemies lose their target, useful to take pressure off an ally. Your poison keeps dealing damage over time.");
                case ClaseDios.Njord:
                    return Idioma.T("Controla el campo con agua: tus golpes dejan a los enemigos <b>Mojados</b>. Mojado + Electrificado (Thor) = descarga en cadena; Mojado + Ralentizado (Skadi) = congelado al instante. En barco, tu definitiva te da viento a favor.", "Control the battlefield with water: your hits leave enemies <b>Wet</b>. Wet + Electrified (Thor) = chain discharge; Wet + Slowed (Skadi) = instant freeze. On a ship, your ultimate gives you favorable wind.");
                default:
                    return "";
            }
        }

        // ====================================================================
        // Fichas de habilidad
        // ====================================================================

        /// <summary> Coloca una ficha: icono en fila y una descripción que crece según su texto. </summary>
        private static float Ficha(Habilidad habilidad, float y, float ancho)
        {
            // The unlock state depends only on the slot, so every god's tab shows the same locked
            // or unlocked status for a given slot.
            bool desbloqueada = GestorHabilidades.EstaDesbloqueada(habilidad.Ranura);
            string tecla = GestorHabilidades.NombreTecla(habilidad.Ranura);
            // Non-ultimate abilities are labelled 1 for the first slot and 2 for every other slot.
            string tipo = habilidad.EsDefinitiva ? Idioma.T("Definitiva", "Ultimate") : Idioma.T("Habilidad ", "Ability ") + (habilidad.Ranura == RanuraHabilidad.Primera ? "1" : "2");

            // Centered 38 px below the card's y, so the top of the 68 px icon sits 4 px below y,
            // level with the text that starts at y - 8.
            Image icono = Imagen(_contenido, habilidad.Icono, new Vector2(40f, y - 38f), 68f);
            if (!desbloqueada)
            {
                // Locked abilities get a grey tint over their icon.
                icono.color = new Color(0.45f, 0.45f, 0.45f, 1f);
            }

            // Ultimates show the full-favor requirement instead of a stamina cost and cooldown.
            string coste = habilidad.EsDefinitiva
                ? Idioma.T("Necesita el favor divino lleno", "Needs full Divine Favor")
                : Idioma.T($"{Num(habilidad.CosteEstamina)} de estamina · espera {Num(habilidad.Cooldown)} s", $"{Num(habilidad.CosteEstamina)} stamina · {Num(habilidad.Cooldown)} s cooldown");
            string estado = desbloqueada
                ? $"<color=#8fe08f>{Idioma.T("Desbloqueada", "Unlocked")}</color>"
                : $"<color=#e08f8f>{Idioma.T("Se desbloquea al derrotar a ", "Unlocked by defeating ")}{GestorHabilidades.NombreJefe(GestorHabilidades.ClaveDesbloqueo(habilidad.Ranura))}</color>";

            Text texto = Texto(_contenido,
                $"<color=#ffa03c><b>{habilidad.Nombre}</b></color>  <size=15><color=#c8c8c8>[{tecla}] · {tipo} · {coste} · </color>{estado}</size>\n"
                + habilidad.Descripcion,
                new Vector2(84f, y - 8f), new Vector2(ancho - 100f, 90f), 18, Color.white, TextAnchor.UpperLeft, true);
            // The text is at least 60 px tall, so a card never reports less than 68 px to the
            // stacking loop in RellenarClase.
            return AltoTexto(texto, 60f) + 8f;
        }

        /// <summary> Da al texto la altura que pida su contenido. </summary>
        private static float AltoTexto(Text texto, float minimo)
        {
            RectTransform rect = texto.transform as RectTransform;
            // preferredHeight is the height the wrapped text needs at its current width; the rect
            // is resized to it so later blocks can be placed right under it, and the value is
            // returned for that stacking.
            float alto = Mathf.Max(minimo, texto.preferredHeight);
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, alto);
            return alto;
        }

        /// <summary> Convierte un número en texto legible para la UI. </summary>
        private static string Num(float valor)
        {
            // Up to two decimals with trailing zeros dropped, using a decimal comma in Spanish:
            // 2.5 shows as "2,5" in Spanish and "2.5" otherwise, and 10 shows as "10".
            return valor.ToString("0.##", Idioma.EsEspanol ? System.Globalization.CultureInfo.GetCultureInfo("es-ES") : System.Globalization.CultureInfo.InvariantCulture);
        }

        private static Text Texto(Transform padre, string contenido, Vector2 posicion, Vector2 tam, int tamFuente, Color color, TextAnchor alineacion, bool izquierda = false)
        {
            GameObject goTexto = new GameObject("Texto", typeof(RectTransform), typeof(Text));
            goTexto.transform.SetParent(padre, false);
            RectTransform rect = goTexto.transform as RectTransform;
            // Left texts are anchored and pivoted at their top-left corner, so the position is
            // that corner; centered texts hang from the top center with a centered pivot, so the
            // position is the text's middle.
            rect.anchorMin = rect.anchorMax = izquierda ? new Vector2(0f, 1f) : new Vector2(0.5f, 1f);
            rect.pivot = izquierda ? new Vector2(0f, 1f) : new Vector2(0.5f, 0.5f);
            rect.anchoredPosition = posicion;
            rect.sizeDelta = tam;

            Text texto = goTexto.GetComponent<Text>();
            texto.text = contenido;
            texto.font = GUIManager.Instance.AveriaSerifBold;
            texto.fontSize = tamFuente;
            texto.color = color;
            texto.alignment = alineacion;
            texto.supportRichText = true;
            // Lines wrap to the rect's width while vertical overflow lets taller text spill past
            // the rect; AltoTexto then fits the height to the content.
            texto.horizontalOverflow = HorizontalWrapMode.Wrap;
            texto.verticalOverflow = VerticalWrapMode.Overflow;
            // Texts ignore raycasts so they never swallow clicks meant for the tab or close
            // buttons.
            texto.raycastTarget = false;

            // A dark outline offset by one pixel keeps the text readable over the wooden panel.
            Outline trazo = goTexto.AddComponent<Outline>();
            trazo.effectColor = new Color(0f, 0f, 0f, 0.8f);
            trazo.effectDistance = new Vector2(1f, -1f);
            return texto;
        }

        private static Image Imagen(Transform padre, Sprite sprite, Vector2 centro, float tam)
        {
            GameObject goImagen = new GameObject("Icono", typeof(RectTransform), typeof(Image));
            goImagen.transform.SetParent(padre, false);
            RectTransform rect = goImagen.transform as RectTransform;
            // Anchored top-left with a centered pivot, so the given position is the icon's center.
            rect.anchorMax = rect.anchorMin = new Vector2(0f, 1f);
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.anchoredPosition = centro;
            rect.sizeDelta = new Vector2(tam, tam);

            Image imagen = goImagen.GetComponent<Image>();
            imagen.sprite = sprite;
            // Keeps the sprite's proportions inside the square size instead of stretching it.
            imagen.preserveAspect = true;
            imagen.raycastTarget = false;
            return imagen;
        }

        // Con el libro abierto, ESC lo cierra en lugar de abrir el menú del juego.
        [HarmonyPatch(typeof(Menu), "Update")]
        private static class PatchEscape
        {
            private static bool Prefix()
            {
                // Returning false skips the menu's Update for that frame, so the same Escape press
                // closes the book without also opening the game menu.
                if (Abierto && ZInput.GetKeyDown(KeyCode.Escape))
                {
                    Cerrar();
                    return false;
                }
                return true;
            }
        }
    }
}
