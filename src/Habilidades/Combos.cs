using System.Collections.Generic;
using JuramentoDioses.Clases;
using JuramentoDioses.Configuracion;
using JuramentoDioses.Efectos;
using JuramentoDioses.Estados;
using UnityEngine;

namespace JuramentoDioses.Habilidades
{
	/// <summary>
	/// Combos de elementos: ocurren solos al encadenar estados, sin coste ni activación.
	/// </summary>
	public static class Combos
	{
		/// <summary>
		/// Keyed by enemy instance ID. Estallido uses the positive ID and Descarga the negated one,
		/// so each combo has its own cooldown per enemy.
		/// </summary>
		private static readonly Dictionary<int, float> _ultimoEstallido = new Dictionary<int, float>();

		/// <summary>Se llama cada vez que se le aplica un estado a un enemigo.</summary>
		public static void AlAnadirEstado(Character personaje, int hashEstado)
		{
			if (personaje == null || personaje.IsPlayer() || personaje.IsDead())
				return;

			// Wet combos are checked first. If a discharge consumes Wet, the Electrified plus
			// Frozen check below still runs in the same call.
			CombosMojado(personaje, hashEstado);

			var electrificado = EstadosJuramento.Electrificado;
			var congelado = EstadosJuramento.Congelado;
			if (electrificado == null || congelado == null)
				return;

			// Only a newly applied Electrified or Frozen can trigger the blast. Any other status
			// returns here even if both are already present.
			bool relevante = hashEstado == electrificado.NameHash() || hashEstado == congelado.NameHash();
			if (!relevante)
				return;

			if (EstadosJuramento.Tiene(personaje, electrificado) &&
			    EstadosJuramento.Tiene(personaje, congelado))
			{
				Estallido(personaje);
			}
		}

		/// <summary>
		/// Dos combos sobre el estado "Mojado":
		///
		///   1. Mojado + Electrificado: descarga en área alrededor del enemigo;
		///      consume Mojado.
		///   2. Mojado + Ralentizado: congela al enemigo (salvo jefes);
		///      consume Mojado.
		/// </summary>
		private static void CombosMojado(Character personaje, int hashEstado)
		{
			var mojado = EstadosJuramento.Mojado;
			if (mojado == null)
				return;

			int hashMojado = mojado.NameHash();
			int hashElectrico = EstadosJuramento.Electrificado.NameHash();
			int hashRalentizado = EstadosJuramento.Ralentizado.NameHash();
			// Reacts only when the status just added is Wet, Electrified or Slowed.
			if (hashEstado != hashMojado && hashEstado != hashElectrico && hashEstado != hashRalentizado)
				return;

			if (!EstadosJuramento.Tiene(personaje, mojado))
				return;

			// Electrified takes priority over Slowed. When both are present, Wet goes to the
			// discharge and the enemy is not frozen.
			if (EstadosJuramento.Tiene(personaje, EstadosJuramento.Electrificado))
			{
				// Comparte el mismo enfriamiento que Estallido, usando un
				// identificador distinto para no interferir con Electrificado+Congelado.
				int idDescarga = personaje.GetInstanceID();
				if (_ultimoEstallido.TryGetValue(-idDescarga, out float inicioD) &&
				    Time.time - inicioD < ConfigJuramento.EstallidoEnfriamiento.Value)
				{
					// While on cooldown, Wet is not consumed and stays on the enemy.
					return;
				}
				_ultimoEstallido[-idDescarga] = Time.time;

				EstadosJuramento.Quitar(personaje, mojado);
				Descarga(personaje);
				return;
			}

			// Bosses are never frozen this way and keep their Wet status.
			if (EstadosJuramento.Tiene(personaje, EstadosJuramento.Ralentizado) && !personaje.IsBoss())
			{
				EstadosJuramento.Quitar(personaje, mojado);
				EstadosJuramento.Aplicar(personaje, EstadosJuramento.Congelado);
				EfectosRed.Reproducir("vfx_BombBlob_explode_frost", personaje.GetCenterPoint());
			}
		}

		/// <summary>
		/// Descarga: daño de rayo a los enemigos cercanos al enemigo mojado.
		/// Contra jefes el daño se reduce a la cuarta parte.
		/// </summary>
		private static void Descarga(Character origen)
		{
			// The damage is based on the wet enemy's max health, not on each target's. Example: a
			// percentage of 0.1 and 1000 max health give 100; against a boss this is 25, raised to
			// the configured minimum if that is higher.
			float porcentaje = ConfigJuramento.DescargaPorcentajeVida.Value *
			                   (origen.IsBoss() ? 0.25f : 1f);
			float danio = Mathf.Max(ConfigJuramento.DescargaDanioMinimo.Value,
				origen.GetMaxHealth() * porcentaje);

			Vector3 centro = origen.GetCenterPoint();
			EfectosRed.Reproducir("fx_lightningstaffprojectile_hit", centro, Quaternion.identity, 1.5f, EfectosRed.VidaPorDefecto);
			EfectosRed.Reproducir("fx_WaterImpact_Big", origen.transform.position);
			EfectosRed.Reproducir("sfx_staffthunderblood_thunder", centro);

			// Copied because EnemigosEnRadio returns a shared list, and any query made while
			// hitting would change it mid-loop.
			foreach (var c in new List<Character>(Objetivos.EnemigosEnRadio(centro, ConfigJuramento.DescargaRadio.Value)))
			{
				Vector3 posC = c.GetCenterPoint();
				EfectosRed.Reproducir("fx_lightningstaffprojectile_hit", posC);
				// The wet enemy is normally inside the radius too, so it is also hit. There is no
				// attacker.
				Combate.Golpe(null, c, posC - centro, 10f, hit => hit.m_damage.m_lightning = danio);
			}

			Registro.Depurar($"Descarga en {origen.name}: {danio:0} de daño");
		}

		/// <summary>
		/// Estallido: consume Electrificado y Congelado al mismo tiempo y causa
		/// daño de rayo y hielo en área, con temblor de cámara y derribo.
		/// Contra jefes el daño se reduce a la cuarta parte.
		/// </summary>
		private static void Estallido(Character origen)
		{
			int id = origen.GetInstanceID();
			if (_ultimoEstallido.TryGetValue(id, out float inicio) &&
			    Time.time - inicio < ConfigJuramento.EstallidoEnfriamiento.Value)
			{
				// While on cooldown, Electrified and Frozen stay on the enemy.
				return;
			}
			_ultimoEstallido[id] = Time.time;

			EstadosJuramento.Quitar(origen, EstadosJuramento.Electrificado);
			EstadosJuramento.Quitar(origen, EstadosJuramento.Congelado);

			float porcentaje = ConfigJuramento.EstallidoPorcentajeVida.Value *
			                   (origen.IsBoss() ? 0.25f : 1f);
			float danio = Mathf.Max(ConfigJuramento.EstallidoDanioMinimo.Value,
				origen.GetMaxHealth() * porcentaje);

			Vector3 centro = origen.GetCenterPoint();
			EfectosRed.Reproducir("vfx_BombBlob_explode_frost", centro, Quaternion.identity, 1.5f, EfectosRed.VidaPorDefecto);
			EfectosRed.Reproducir("fx_JotunWitch_LightningBolt_Explosion", centro);
			EfectosRed.Reproducir("sfx_dragon_coldball_explode", centro);
			EfectosRed.Reproducir("sfx_staffthunderblood_thunder", centro);
			Camara.Temblor(centro, 1.5f, 20f);

			foreach (var c in new List<Character>(Objetivos.EnemigosEnRadio(centro, ConfigJuramento.EstallidoRadio.Value)))
			{
				Vector3 direccion = c.transform.position - centro;
				Combate.Golpe(null, c, direccion, 50f, hit =>
				{
					// Split evenly, so lightning plus frost adds up to the computed damage.
					hit.m_damage.m_lightning = danio * 0.5f;
					hit.m_damage.m_frost = danio * 0.5f;
				});
				Combate.Derribar(c, direccion);
			}

			Registro.Depurar($"Estallido en {origen.name}: {danio:0} de daño");
		}

		/// <summary>
		/// Estallido de la Égida: golpe de fuego en área alrededor del protegido,
		/// con un efecto extra según la clase de quien lo lleva.
		/// </summary>
		public static void EstallidoEgida(Character protegido, float danio)
		{
			if (protegido == null)
				return;

			Vector3 centro = protegido.GetCenterPoint();
			var jugador = protegido as Player;
			// Only a Player gets a class effect. Any other protected character causes only the
			// fire hit.
			ClaseDios clase = jugador != null ? GestorClases.Obtener(jugador) : ClaseDios.Ninguna;

			foreach (var c in new List<Character>(Objetivos.EnemigosEnRadio(centro, ConfigJuramento.EgidaRadioEstallido.Value)))
			{
				Vector3 direccion = c.transform.position - centro;
				// Deals at least 10 fire damage, even when the given damage is lower.
				Combate.Golpe(protegido, c, direccion, 80f, hit => hit.m_damage.m_fire = Mathf.Max(10f, danio));
				Combate.Derribar(c, direccion);

				switch (clase)
				{
					case ClaseDios.Thor:
						EstadosJuramento.Aplicar(c, EstadosJuramento.Electrificado);
						break;
					case ClaseDios.Skadi:
						EstadosJuramento.Aplicar(c, EstadosJuramento.Congelado);
						break;
					case ClaseDios.Surtr:
						// A second hit with no push adds a fixed amount of fire damage on top.
						Combate.Golpe(protegido, c, direccion, 0f, hit => hit.m_damage.m_fire = 15f);
						break;
					case ClaseDios.Odin:
						EstadosJuramento.Aplicar(c, EstadosJuramento.Marcado);
						break;
					case ClaseDios.Njord:
						EstadosJuramento.Aplicar(c, EstadosJuramento.Mojado);
						break;
					case ClaseDios.Loki:
						Combate.Golpe(protegido, c, direccion, 0f, hit => hit.m_damage.m_poison = 20f);
						break;
				}
			}

			EfectosRed.Reproducir("fx_FallenValkyrie_projectile_explosion", centro, Quaternion.identity, 1.5f, EfectosRed.VidaPorDefecto);
			Camara.Temblor(centro, 0.8f, 20f);
		}
	}
}
