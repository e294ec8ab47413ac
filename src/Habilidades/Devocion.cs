using Jotunn.Configs;
using Jotunn.Managers;
using UnityEngine;

namespace JuramentoDioses.Habilidades
{
	/// <summary>
	/// Habilidad de personaje que crece con la Devoción.
	/// </summary>
	public static class Devocion
	{
		public const string Identificador = "juramentodioses.devocion";

		public static Skills.SkillType Tipo { get; private set; }

		/// <summary>Registra la habilidad de personaje en el juego.</summary>
		public static void Registrar()
		{
			// Tipo stays None until this runs. Until then Nivel returns 0, Factor returns 1, and
			// AlUsar does nothing.
			Tipo = SkillManager.Instance.AddSkill(new SkillConfig
			{
				Identifier = Identificador,
				Name = Traducciones.Token("jd_skill_devocion", "Devoción", "Devotion"),
				Description = Traducciones.Token("jd_skill_devocion_desc",
					"Tu fe en los dioses. Sube usando los poderes de tu juramento y hace que golpeen más fuerte.",
					"Your faith in the gods. It rises as you use the powers of your oath and makes them hit harder."),
				Icon = Recursos.IconoPropio("devocion"),
				IncreaseStep = 1f
			});
		}

		/// <summary>Nivel actual, como número para mostrarlo.</summary>
		public static float Nivel(Player jugador)
		{
			if (jugador == null || Tipo == Skills.SkillType.None)
				return 0f;
			// The skill factor runs from 0 to 1, so the level runs from 0 to 100. For example,
			// 0.35 gives 35.
			return jugador.GetSkillFactor(Tipo) * 100f;
		}

		/// <summary>Multiplicador que aplica a los golpes de clase.</summary>
		public static float Factor(Player jugador)
		{
			if (jugador == null || Tipo == Skills.SkillType.None)
				return 1f;

			// Example: a minimum of 1, a maximum of 1.5 and a skill factor of 0.4 give 1.2.
			return Mathf.Lerp(
				Configuracion.ConfigJuramento.DevocionMinimo.Value,
				Configuracion.ConfigJuramento.DevocionMaximo.Value,
				jugador.GetSkillFactor(Tipo));
		}

		/// <summary>Sube con cada habilidad usada; la definitiva tiene su propia cantidad.</summary>
		public static void AlUsar(Player jugador, Habilidad habilidad)
		{
			if (jugador == null || habilidad == null || Tipo == Skills.SkillType.None)
				return;

			float cantidad = habilidad.EsDefinitiva
				? Configuracion.ConfigJuramento.DevocionPorDefinitiva.Value
				: Configuracion.ConfigJuramento.DevocionPorHabilidad.Value;

			// A configured amount of zero or less turns off the gain.
			if (cantidad > 0f)
				jugador.RaiseSkill(Tipo, cantidad);
		}
	}
}
