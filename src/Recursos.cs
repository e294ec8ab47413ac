/*
 * Turns icon names into sprites and loads the embedded Unity asset bundle of visual effects at
 * plugin start. Icono first checks the fixed set of names that always use an embedded PNG. For
 * other names, when the configuration asks for it, it tries the game's own item or status-effect
 * icons, and it falls back to the embedded PNG. Embedded PNGs are decoded once, rebuilt with
 * mipmaps and cached by name, including failed lookups. Game icons have their own hit and miss
 * caches, and both are cleared whenever the ObjectDB instance changes. CargarEfectosPropios opens
 * the bundle, passes each found prefab and its behaviour to the effects catalogue, and sets the
 * shadow material for Loki.
 */
namespace JuramentoDioses
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using JuramentoDioses.Configuracion;
    using JuramentoDioses.Efectos;
    using Jotunn.Utils;
    using UnityEngine;

    /// <summary>
    /// Acceso a los recursos del mod: iconos propios incrustados en la DLL,
    /// iconos del propio juego y efectos de Unity del bundle incrustado.
    /// </summary>
    internal static class Recursos
    {
        /// <summary>
        /// Estampas que siempre usan el icono propio del mod, sin importar la configuración.
        /// </summary>
        private static readonly HashSet<string> _deDisenador = new HashSet<string>
        {
            "clase_thor", "clase_skadi", "clase_freyja", "clase_surtr",
            "thor_golpe", "thor_carga", "thor_ira",
            "skadi_flecha", "skadi_trampa", "skadi_ventisca",
            "freyja_luz", "freyja_egida", "freyja_bendicion",
            "surtr_bola", "surtr_embestida", "surtr_lluvia",
            "estado_electrificado", "estado_congelado", "estado_ralentizado", "estado_inspiracion",
            "clase_odin", "odin_proyectil", "odin_gungnir", "odin_ocaso", "estado_marcado",
            "clase_loki", "loki_paso", "loki_senuelo", "loki_rostros", "estado_envenenado", "estado_oculto",
            "clase_njord", "njord_arpon", "njord_oleada", "njord_furia", "estado_mojado", "estado_viento"
        };

        /// <summary>
        /// Iconos del juego que representan cada estampa, por orden de preferencia.
        /// Una entrada "item:X" resuelve el icono de un objeto; una "se:X", el de un
        /// efecto de estado (si no se encuentra, cae al siguiente).
        /// </summary>
        private static readonly Dictionary<string, string[]> _fuentesJuego = new Dictionary<string, string[]>
        {
            { "clase_thor", new[] { "item:SledgeIron", "item:SledgeStagbreaker" } },
            { "clase_skadi", new[] { "item:BowDraugrFang", "item:BowFineWood", "item:Bow" } },
            { "clase_freyja", new[] { "item:Dandelion" } },
            { "clase_surtr", new[] { "item:SurtlingCore" } },
            { "thor_golpe", new[] { "se:GP_Eikthyr", "item:TrophyEikthyr" } },
            { "thor_carga", new[] { "item:Thunderstone", "item:StaffLightning" } },
            { "thor_ira", new[] { "item:StaffLightning", "item:Thunderstone" } },
            { "skadi_flecha", new[] { "item:ArrowFrost" } },
            { "skadi_trampa", new[] { "item:FreezeGland" } },
            { "skadi_ventisca", new[] { "item:StaffIceShards", "se:GP_Moder", "item:TrophyDragonQueen" } },
            { "freyja_luz", new[] { "item:MeadHealthMajor", "item:MeadHealthMedium" } },
            { "freyja_egida", new[] { "item:StaffShield", "item:ShieldSilver" } },
            { "freyja_bendicion", new[] { "item:CapeFeather", "se:GP_Bonemass" } },
            { "surtr_bola", new[] { "item:StaffFireball", "item:ArrowFire" } },
            { "surtr_embestida", new[] { "item:TrophySurtling", "item:SurtlingCore" } },
            { "surtr_lluvia", new[] { "se:GP_Yagluth", "item:TrophyGoblinKing" } },
            { "estado_electrificado", new[] { "se:Lightning" } },
            { "estado_congelado", new[] { "se:Frost", "se:Freezing" } },
            { "estado_ralentizado", new[] { "se:Cold", "se:Frost" } },
            { "estado_inspiracion", new[] { "se:Rested" } },
            { "clase_odin", new[] { "item:GreydwarfEye" } },
            { "odin_proyectil", new[] { "item:StaffLightning", "item:GreydwarfEye" } },
            { "odin_gungnir", new[] { "item:SpearCarapace", "item:SpearElderbark", "item:SpearBronze" } },
            { "odin_ocaso", new[] { "se:GP_Fader", "se:GP_Queen", "item:Wishbone" } },
            { "estado_marcado", new[] { "item:Wishbone", "item:GreydwarfEye" } }
        };



        /// <summary>
        /// Cache for embedded icons by name. A missing resource is stored as null, so its warning
        /// is logged once and the resource is not searched for again.
        /// </summary>
        private static readonly Dictionary<string, Sprite> _cache = new Dictionary<string, Sprite>();

        /// <summary>
        /// Devuelve el icono de una estampa. Las de diseño propio usan siempre el icono del mod;
        /// el resto, el icono del juego u otro propio, según la configuración.
        /// </summary>
        public static Sprite Icono(string nombre)
        {
            // Names in this set bypass the configuration entirely. For example, "thor_golpe"
            // returns the embedded PNG even when game icons are enabled.
            if (_deDisenador.Contains(nombre))
            {
                return IconoPropio(nombre);
            }

            // The null check covers calls made before the configuration is bound; in that case the
            // game path is skipped.
            if (ConfigJuramento.UsarIconosDelJuego != null && ConfigJuramento.UsarIconosDelJuego.Value)
            {
                Sprite juego = IconoJuego(nombre);
                if (juego != null)
                {
                    return juego;
                }
            }

            return IconoPropio(nombre);
        }

        /// <summary>
        /// ObjectDB instance the two caches below were filled from; comparing against it detects a
        /// new database.
        /// </summary>
        private static ObjectDB _dbCacheada;
        /// <summary>
        /// Holds only found icons; misses go to _sinIconoJuego instead.
        /// </summary>
        private static readonly Dictionary<string, Sprite> _cacheJuego = new Dictionary<string, Sprite>();
        /// <summary>
        /// Names whose every source failed against the current database, so later calls return null
        /// without scanning again.
        /// </summary>
        private static readonly HashSet<string> _sinIconoJuego = new HashSet<string>();

        /// <summary>
        /// Busca en la base de objetos del juego el primer icono disponible para la estampa.
        /// </summary>
        private static Sprite IconoJuego(string nombre)
        {
            ObjectDB db = ObjectDB.instance;
            // Names with no entry in _fuentesJuego never reach the game database and go straight
            // to the embedded PNG.
            if (db == null || !_fuentesJuego.TryGetValue(nombre, out var fuentes))
            {
                return null;
            }

            // Si la base de objetos cambia, los iconos guardados dejan de valer.
            if (_dbCacheada != db)
            {
                _cacheJuego.Clear();
                _sinIconoJuego.Clear();
                _dbCacheada = db;
            }

            if (_cacheJuego.TryGetValue(nombre, out var cacheado) && cacheado != null)
            {
                return cacheado;
            }

            if (_sinIconoJuego.Contains(nombre))
            {
                return null;
            }

            // An empty item list returns null without marking the name as a miss, so a later call
            // can retry once the database is filled.
            if (db.m_items == null || db.m_items.Count == 0)
            {
                return null;
            }

            // Sources are tried in array order and the first icon found wins. For "skadi_ventisca"
            // the StaffIceShards item comes first, then the GP_Moder status effect, then the
            // TrophyDragonQueen item.
            foreach (string fuente in fuentes)
            {
                Sprite icono = null;
                if (fuente.StartsWith("item:"))
                {
                    // Substring(5) drops the "item:" prefix, so "item:SledgeIron" looks up the
                    // prefab "SledgeIron".
                    GameObject prefab = db.GetItemPrefab(fuente.Substring(5));
                    ItemDrop objeto = prefab != null ? prefab.GetComponent<ItemDrop>() : null;
                    // GetIcon is called only when the shared item data has at least one icon.
                    if (objeto != null && objeto.m_itemData?.m_shared?.m_icons != null && objeto.m_itemData.m_shared.m_icons.Length != 0)
                    {
                        icono = objeto.m_itemData.GetIcon();
                    }
                }
                else if (fuente.StartsWith("se:"))
                {
                    // Substring(3) drops "se:", so "se:GP_Eikthyr" is compared against each status
                    // effect's object name "GP_Eikthyr".
                    string efecto = fuente.Substring(3);
                    foreach (StatusEffect estado in db.m_StatusEffects)
                    {
                        if (estado != null && estado.name == efecto && estado.m_icon != null)
                        {
                            icono = estado.m_icon;
                            break;
                        }
                    }
                }

                if (icono != null)
                {
                    _cacheJuego[nombre] = icono;
                    return icono;
                }
            }

            // Reached only when every source failed. The name is then marked so this scan and the
            // debug message are not repeated until the database changes.
            _sinIconoJuego.Add(nombre);
            Registro.Depurar("Sin icono del juego para '" + nombre + "': se usa el PNG del mod.");
            return null;
        }

        public static Sprite IconoPropio(string nombre)
        {
            // A cached null also returns here, so a missing PNG is reported only on the first
            // request.
            if (_cache.TryGetValue(nombre, out var cacheado))
            {
                return cacheado;
            }

            Sprite sprite = null;
            // The manifest resource name is built from the icon name: "clase_thor" becomes
            // "JuramentoDioses.Recursos.Iconos.clase_thor.png".
            string recurso = "JuramentoDioses.Recursos.Iconos." + nombre + ".png";
            using (Stream flujo = typeof(Recursos).Assembly.GetManifestResourceStream(recurso))
            {
                if (flujo == null)
                {
                    Registro.Aviso("No se encuentra el icono incrustado '" + recurso + "'.");
                }
                else
                {
                    // The stream is copied into a byte array because AssetUtils.LoadImage takes
                    // the whole file as bytes.
                    byte[] datos;
                    using (var copia = new MemoryStream())
                    {
                        flujo.CopyTo(copia);
                        datos = copia.ToArray();
                    }

                    Texture2D textura = AssetUtils.LoadImage(datos);

                    // Mipmaps generados por la CPU: al mostrarlo reducido (p. ej. uno de
                    // cada dos, redondeados a potencias de 2) la GPU toma el mip en vez
                    // de promediar las páginas muestreadas, y el texto impreso gana legibilidad.
                    try
                    {
                        // The last constructor argument enables a mip chain. Apply(true) then
                        // computes the mip levels from the copied pixels.
                        var conMipmaps = new Texture2D(textura.width, textura.height, TextureFormat.RGBA32, true);
                        conMipmaps.SetPixels32(textura.GetPixels32());
                        conMipmaps.Apply(true);
                        // The decoded texture is destroyed once its pixels are copied, so only one
                        // texture per icon stays in memory.
                        UnityEngine.Object.Destroy(textura);
                        textura = conMipmaps;
                    }
                    catch (Exception error)
                    {
                        // On failure the original decoded texture, without mipmaps, is still used,
                        // so an icon is returned anyway.
                        Registro.Aviso("No se pudieron generar mipmaps para '" + nombre + "': " + error.Message);
                    }

                    // Trilinear filtering blends between mip levels. Clamp keeps edge pixels from
                    // wrapping around to the opposite side.
                    textura.filterMode = FilterMode.Trilinear;
                    textura.wrapMode = TextureWrapMode.Clamp;
                    // The sprite covers the whole texture, with its pivot at the centre and 100
                    // pixels per world unit.
                    sprite = Sprite.Create(
                        textura,
                        new Rect(0f, 0f, textura.width, textura.height),
                        new Vector2(0.5f, 0.5f),
                        100f);
                    sprite.name = "JD_" + nombre;
                }
            }

            _cache[nombre] = sprite;
            return sprite;
        }

        /// <summary>
        /// Icono visual de una deidad.
        /// </summary>
        public static Sprite IconoClase(Clases.ClaseDios clase)
        {
            // Each god maps to its "clase_" icon name. Any other enum value returns null instead
            // of an icon.
            switch (clase)
            {
                case Clases.ClaseDios.Thor: return Icono("clase_thor");
                case Clases.ClaseDios.Skadi: return Icono("clase_skadi");
                case Clases.ClaseDios.Freyja: return Icono("clase_freyja");
                case Clases.ClaseDios.Surtr: return Icono("clase_surtr");
                case Clases.ClaseDios.Odin: return Icono("clase_odin");                
                case Clases.ClaseDios.Loki: return Icono("clase_loki");
                case Clases.ClaseDios.Njord: return Icono("clase_njord");
                default: return null;
            }
        }

        /// <summary>
        /// Carga los efectos hechos en Unity (bundle incrustado) y los registra en el catálogo de efectos.
        /// </summary>
        public static void CargarEfectosPropios()
        {
            try
            {
                Assembly ensamblado = typeof(Recursos).Assembly;
                string recursoBundle = null;
                // The loop does not break, so if several resources end with ".Bundles.godsoath" in
                // any letter case, the last one listed is used.
                foreach (string recurso in ensamblado.GetManifestResourceNames())
                {
                    if (recurso.EndsWith(".Bundles.godsoath", StringComparison.OrdinalIgnoreCase))
                    {
                        recursoBundle = recurso;
                    }
                }

                // With no bundle, the method returns without registering any effects; per its log
                // message, the game's effects are used instead.
                if (recursoBundle == null)
                {
                    Registro.Info("Sin efectos de Unity (bundle 'godsoath'): se usan los efectos del juego.");
                    return;
                }

                byte[] datos;
                using (Stream flujo = ensamblado.GetManifestResourceStream(recursoBundle))
                using (var copia = new MemoryStream())
                {
                    flujo.CopyTo(copia);
                    datos = copia.ToArray();
                }

                // The bundle is loaded from the copied bytes; a null result means it could not be
                // opened.
                AssetBundle bundle = AssetBundle.LoadFromMemory(datos);
                if (bundle == null)
                {
                    Registro.Aviso("No se pudo abrir el bundle de efectos 'godsoath'.");
                    return;
                }

                _bundleEfectos = bundle;

                // Velocidad is a lambda, so the configured speed is read each time it is called
                // rather than fixed at load time.
                Propio(bundle, "JD_OlaNjord", new ComportamientoEfecto
                {
                    Velocidad = () => ConfigJuramento.OleadaVelocidad.Value,
                    PegadoAlSuelo = true,
                    Aplastar = true
                });
                Propio(bundle, "JD_RunaProyectil", new ComportamientoEfecto
                {
                    Velocidad = () => ConfigJuramento.ProyectilVelocidad.Value,
                    Giro = 360f,
                    SobreSuelo = 0.9f
                });

                // Each Propio call is independent: a prefab missing from the bundle only logs a
                // warning, and the remaining effects still load.
                Propio(bundle, "JD_RemolinoNjord", new ComportamientoEfecto { Giro = 140f });
                Propio(bundle, "JD_GeiserNjord", new ComportamientoEfecto { Giro = 220f });
                Propio(bundle, "JD_RayoThor", new ComportamientoEfecto { Rayo = true });
                Propio(bundle, "JD_QuemaduraRayo", new ComportamientoEfecto());

                Propio(bundle, "JD_CirculoRunico", new ComportamientoEfecto { Giro = 30f });
                Propio(bundle, "JD_RunaMarcado", new ComportamientoEfecto { SobreCabeza = true });

                // Aspecto de sombra de Loki: material del bundle.
                Material sombra = bundle.LoadAsset<Material>("JD_Sombra");
                if (sombra != null)
                {
                    // The shadow material is handed to SombraLoki only when the bundle contains
                    // it; otherwise a warning is logged.
                    SombraLoki.MaterialSombra = sombra;
                    Registro.Info("Efecto de Unity cargado: JD_Sombra (aspecto de sombra de Loki)");
                }
                else
                {
                    Registro.Aviso("El bundle de efectos no contiene el material JD_Sombra.");
                }
            }
            catch (Exception error)
            {
                // Any exception while loading is logged as a warning and not rethrown, so Awake
                // goes on with the registrations after this call.
                Registro.Aviso("No se pudieron cargar los efectos de Unity: " + error.Message);
            }
        }

        private static void Propio(AssetBundle bundle, string nombre, ComportamientoEfecto comportamiento)
        {
            // The prefab is looked up by its asset name inside the bundle.
            GameObject efecto = bundle.LoadAsset<GameObject>(nombre);
            if (efecto == null)
            {
                Registro.Aviso("El bundle de efectos no contiene " + nombre + ": se usarán los efectos del juego.");
                return;
            }

            // Avisa si algún shader del bundle no funcionará en el juego (quedaría invisible o rosa).
            foreach (Renderer rend in efecto.GetComponentsInChildren<Renderer>(true))
            {
                foreach (Material mat in rend.sharedMaterials)
                {
                    if (mat != null && (mat.shader == null || !mat.shader.isSupported))
                    {
                        Registro.Aviso(nombre + "/" + rend.name + ": el shader '" + (mat.shader != null ? mat.shader.name : string.Empty) + "' no funciona en este equipo.");
                    }
                }
            }

            // The effect is registered even when a shader warning was logged above; the check only
            // reports the problem.
            CatalogoEfectos.RegistrarPropio(efecto, comportamiento);
            Registro.Info("Efecto de Unity cargado: " + nombre);
        }
        // El bundle de efectos se mantiene abierto durante la sesión.
        private static AssetBundle _bundleEfectos;

    /// <summary>
    /// Icono propio «blanco».
    /// </summary>
    public static Sprite Blanco => IconoPropio("blanco");

    }
}
