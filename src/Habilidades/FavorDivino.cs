using System.Collections.Generic;
using System.Globalization;
using JuramentoDioses.Clases;
using JuramentoDioses.Configuracion;
using UnityEngine;

namespace JuramentoDioses.Habilidades
{
	/// <summary>
	/// Recurso que se gasta en la habilidad definitiva. Se gana al golpear y al usar habilidades.
	/// Se guarda en el personaje y se vacía al cambiar de clase.
	/// </summary>
	public static class FavorDivino
	{
		public const float Maximo = 100f;
		/// <summary>
		/// Stored as text in the character's custom data with invariant culture, so the value reads
		/// back the same under any system locale.
		/// </summary>
		private const string Clave = "JuramentoDioses.Favor";

		// Tiempo mínimo entre aportes de habilidad por un mismo enemigo.
		private const float EsperaPorEnemigo = 1f;

		private static readonly Dictionary<int, float> _ultimoGolpeHabilidad =
			new Dictionary<int, float>();

		/// <summary>
		/// A single static value, not per character, so every player in this process shares the
		/// block.
		/// </summary>
		private static float _bloqueadoHasta;

		/// <summary>
		/// Bloquea la ganancia de favor durante unos segundos. Lo pide la propia
		/// habilidad que se acaba de usar.
		/// </summary>
		public static void Bloquear(float segundos)
		{
			if (segundos > 0f)
				_bloqueadoHasta = Mathf.Max(_bloqueadoHasta, Time.time + segundos);
		}

		/// <summary>
		/// Daño de clase que acierta a un enemigo. El daño que viene de una
		/// habilidad solo aporta favor una vez por enemigo cada cierto tiempo,
		/// para que los golpes en ráfaga no llenen el favor de golpe; el resto
		/// del daño de clase aporta siempre.
		/// </summary>
		public static void SumarPorGolpe(Player jugador, Character objetivo, bool deHabilidad, float cantidad)
		{
			if (deHabilidad && objetivo != null)
			{
				int id = objetivo.GetInstanceID();
				if (_ultimoGolpeHabilidad.TryGetValue(id, out float ultimo) &&
				    Time.time - ultimo < EsperaPorEnemigo)
				{
					// The timestamp is updated only when favour is given, so a rejected hit does
					// not extend the wait.
					return;
				}

				_ultimoGolpeHabilidad[id] = Time.time;
				// Cleared all at once to bound its size. After a clear, every enemy can give
				// favour again at once.
				if (_ultimoGolpeHabilidad.Count > 512)
					_ultimoGolpeHabilidad.Clear();
			}

			// Sumar still applies the block time and the check for having no oath.
			Sumar(jugador, cantidad);
		}

		public static void Inicializar()
		{
			// Any class change, including swearing to no god, empties the favour.
			GestorClases.ClaseCambiada += (jugador, anterior, nueva) => Establecer(jugador, 0f);
		}

		public static float Obtener(Player jugador)
		{
			if (jugador == null || jugador.m_customData == null)
				return 0f;

			if (jugador.m_customData.TryGetValue(Clave, out string texto) &&
			    float.TryParse(texto, NumberStyles.Float, CultureInfo.InvariantCulture, out float valor))
			{
				// A missing or unreadable value counts as 0. Stored values are clamped to 0 to
				// 100.
				return Mathf.Clamp(valor, 0f, Maximo);
			}
			return 0f;
		}

		public static void Establecer(Player jugador, float valor)
		{
			if (jugador == null || jugador.m_customData == null)
				return;

			valor = Mathf.Clamp(valor, 0f, Maximo);
			jugador.m_customData[Clave] = valor.ToString("0.##", CultureInfo.InvariantCulture);
		}

		public static void Sumar(Player jugador, float cantidad)
		{
			if (cantidad <= 0f || Time.time < _bloqueadoHasta)
				return;

			// Sin juramento no se acumula.
			if (GestorClases.Obtener(jugador) == ClaseDios.Ninguna)
				return;

			Establecer(jugador, Obtener(jugador) + cantidad);
		}

		/// <summary>
		/// The small tolerance makes a stored 99.99 count as full.
		/// </summary>
		public static bool Lleno(Player jugador) => Obtener(jugador) >= Maximo - 0.01f;
	}
}
