namespace JuramentoDioses.Clases
{
    /// <summary>
    /// Dios al que ha jurado lealtad el jugador. Ninguna va primero: es el valor sin juramento y la
    /// pestaña de la guía.
    /// </summary>
    public enum ClaseDios
    {
        Ninguna,
        Thor,
        Skadi,
        Freyja,
        Surtr,
        Odin,
        Loki,
        Njord
    }
}
