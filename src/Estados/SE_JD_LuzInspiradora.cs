namespace JuramentoDioses.Estados
{
    /// <summary>Luz inspiradora: el multiplicador de daño de las habilidades lo pone el mod.</summary>
    public class SE_JD_LuzInspiradora : SE_JD_Base
    {
        /// <summary>
        /// Has no overrides; only its presence on the character matters.
        /// </summary>
        protected override StatusEffect EstadoRegistrado() => EstadosJuramento.LuzInspiradora;
    }
}
