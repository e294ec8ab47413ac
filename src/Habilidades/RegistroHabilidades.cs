/*
 * Builds a static lookup of abilities keyed by god class, where each class maps to a three-element
 * array indexed by the integer value of the slot enum. Inicializar creates one instance of each
 * ability and passes it to Registrar, which files it under its own Clase and Ranura. Obtener reads
 * entries back, so it returns nothing useful until Inicializar has run.
 */
using System.Collections.Generic;
using JuramentoDioses.Clases;
using JuramentoDioses.Habilidades.Freyja;
using JuramentoDioses.Habilidades.Loki;
using JuramentoDioses.Habilidades.Njord;
using JuramentoDioses.Habilidades.Odin;
using JuramentoDioses.Habilidades.Skadi;
using JuramentoDioses.Habilidades.Surtr;
using JuramentoDioses.Habilidades.Thor;

namespace JuramentoDioses.Habilidades
{
    /// <summary>Catálogo de las 21 habilidades: 7 dioses x 3 ranuras.</summary>
    public static class RegistroHabilidades
    {
        private static readonly Dictionary<ClaseDios, Habilidad[]> _habilidades =
            new Dictionary<ClaseDios, Habilidad[]>();

        public static void Inicializar()
        {
            // Thor
            Registrar(new GolpeTronante());
            Registrar(new CargaTronante());
            Registrar(new IraDeThor());

            // Skadi
            Registrar(new FlechaGlacial());
            Registrar(new TrampaEscarcha());
            Registrar(new Ventisca());

            // Freyja
            Registrar(new LuzDeFreyja());
            Registrar(new Egida());
            Registrar(new BendicionFolkvangr());

            // Surtr
            Registrar(new BolaDeFuego());
            Registrar(new EmbestidaIgnea());
            Registrar(new LluviaDeMuspelheim());

            // Odín
            Registrar(new ProyectilRunico());
            Registrar(new Gungnir());
            Registrar(new OcasoRunico());

            // Loki
            Registrar(new PasoSombrio());
            Registrar(new Senuelo());
            Registrar(new MilRostros());

            // Njord
            Registrar(new GeiserDeMarea());
            Registrar(new Oleada());
            Registrar(new FuriaDelMar());
        }

        public static void Registrar(Habilidad habilidad)
        {
            // The array for a class is created the first time one of its abilities arrives, and
            // later abilities of that class reuse it.
            if (!_habilidades.TryGetValue(habilidad.Clase, out var ranuras))
            {
                ranuras = new Habilidad[3];
                _habilidades[habilidad.Clase] = ranuras;
            }
            // The slot's integer value must be 0, 1 or 2, or indexing throws. Registering a second
            // ability in the same class and slot replaces the first.
            ranuras[(int)habilidad.Ranura] = habilidad;
        }

        public static Habilidad Obtener(ClaseDios clase, RanuraHabilidad ranura)
        {
            // Returns null for a class with no array, and also for an empty slot in an existing
            // array.
            return _habilidades.TryGetValue(clase, out var ranuras) ? ranuras[(int)ranura] : null;
        }
    }
}
