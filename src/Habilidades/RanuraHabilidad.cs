namespace JuramentoDioses.Habilidades
{
    /// <summary>Las tres ranuras de cada dios; su valor es el índice del arreglo de ranuras.</summary>
    public enum RanuraHabilidad
    {
        Primera = 0,
        Segunda = 1,
        Definitiva = 2
    }

    /// <summary>Estado de una ranura, para pintarla en el HUD y en el Libro.</summary>
    public enum EstadoRanura
    {
        SinHabilidad,
        Bloqueada,
        EnCooldown,
        SinRecursos,
        Lista
    }
}
