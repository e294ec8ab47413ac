using System.Globalization;
using JuramentoDioses.Clases;
using UnityEngine;

namespace JuramentoDioses.Habilidades
{
	/// <summary>
	/// Una habilidad activable. Cada habilidad concreta es una subclase corta que
	/// declara su nombre, su clase, su ranura y su propio efecto.
	/// </summary>
	public abstract class Habilidad
	{
		/// <summary>
		/// Cooldowns are stored by this Id, so two abilities with the same Id share one cooldown.
		/// </summary>
		public abstract string Id { get; }
		public abstract string Nombre { get; }
		public abstract string Descripcion { get; }
		public abstract ClaseDios Clase { get; }
		public abstract RanuraHabilidad Ranura { get; }

		/// <summary>Lo que ocurre cuando se usa.</summary>
		public abstract void Activar(Player jugador);

		// ---- Configuracion opcional ----
		public virtual float Cooldown => 10f;
		/// <summary>
		/// Stamina is checked and spent only when this is above zero; zero or less means free.
		/// </summary>
		public virtual float CosteEstamina => 0f;
		public virtual Sprite Icono => Recursos.Icono("habilidad_prueba");

		/// <summary>Si se puede usar mientras se va en una embarcacion.</summary>
		public virtual bool UsableEnBarco => false;

		/// <summary>Texto con los valores reales de esta habilidad, para la ficha.</summary>
		public virtual string Detalles => "";

		/// <summary>Elige el texto del idioma del juego.</summary>
		protected static string T(string espanol, string ingles) => Idioma.T(espanol, ingles);

		/// <summary>Numeros con coma decimal (es-ES) y sin decimales sobrantes.</summary>
		protected static string N(float valor) =>
			valor.ToString("0.##", CultureInfo.GetCultureInfo("es-ES"));

		/// <summary>Segundos durante los que no se gana favor tras usarla.</summary>
		public virtual float BloqueoFavor => 0f;
		/// <summary>
		/// Only the ultimate slot needs a full favour meter, empties it on use, and blocks favour
		/// gain for two seconds beyond BloqueoFavor.
		/// </summary>
		public bool EsDefinitiva => Ranura == RanuraHabilidad.Definitiva;

		/// <summary>
		/// Si se puede usar ahora mismo. Devuelve null si sí, o el motivo si no.
		/// Los mensajes genéricos (barco, cooldown, desbloqueo) los pone quien llama.
		/// </summary>
		public virtual string MotivoNoUsable(Player jugador) => null;
	}
}
