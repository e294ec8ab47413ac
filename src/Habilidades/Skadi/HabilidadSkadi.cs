/*
 * Abstract base for Skadi abilities: binds them to the Skadi class and reports no blocking reason
 * by default.
 */
using JuramentoDioses.Clases;

namespace JuramentoDioses.Habilidades.Skadi
{
    /// <summary>Base de las habilidades de Skadi.</summary>
    public abstract class HabilidadSkadi : Habilidad
    {
        public override ClaseDios Clase => ClaseDios.Skadi;
        public override string MotivoNoUsable(Player jugador) => null;
    }
}
