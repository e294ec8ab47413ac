namespace JuramentoDioses.Habilidades
{
	/// <summary>Indica si lo que se ejecuta ahora viene de activar una habilidad.</summary>
	public static class ContextoHabilidad
	{
		/// <summary>
		/// Set only while IntentarUsar runs Activar, and reset in a finally block even if Activar
		/// throws.
		/// </summary>
		public static bool Activo { get; internal set; }
	}
}
