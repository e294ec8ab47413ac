using System.Collections.Generic;
using BepInEx.Configuration;
using Jotunn.Configs;
using Jotunn.Managers;
using JuramentoDioses.Clases;
using JuramentoDioses.Configuracion;
using JuramentoDioses.UI;
using UnityEngine;

namespace JuramentoDioses.Habilidades
{
	/// <summary>
	/// Lee la pulsación de tecla y activa la habilidad correspondiente, con su coste,
	/// su enfriamiento y las restricciones comunes (arma, embarcación, animación).
	/// Las teclas de habilidad se registran como botones que bloquean otras entradas.
	/// </summary>
	public static class GestorHabilidades
	{
		/// <summary>
		/// The index must match RanuraHabilidad, because Actualizar casts it to the slot. The key
		/// order in Inicializar is first, second, then ultimate.
		/// </summary>
		private static readonly ButtonConfig[] _botones = new ButtonConfig[3];
		/// <summary>
		/// Time.time at which each ability Id is ready again.
		/// </summary>
		private static readonly Dictionary<string, float> _listaEn = new Dictionary<string, float>();
		private static float _proximoMensaje;

		/// <summary>
		/// Si es true las habilidades no piden que esté desbloqueada su ranura.
		/// Sirve para probar todas las habilidades sin cumplir antes las claves.
		/// </summary>
		public static bool IgnorarDesbloqueos = false;

		public const string BotonLibro = "JD_LibroDioses";

		public static void Inicializar()
		{
			ConfigEntry<KeyCode>[] teclas =
			{
				ConfigJuramento.TeclaHabilidad1,
				ConfigJuramento.TeclaHabilidad2,
				ConfigJuramento.TeclaDefinitiva
			};

			for (int i = 0; i < 3; i++)
			{
				_botones[i] = new ButtonConfig
				{
					Name = $"JD_Habilidad{i + 1}",
					Config = teclas[i],
					BlockOtherInputs = true
				};
				// Blocking other inputs keeps these keys from also firing the game actions bound
				// to them.
				InputManager.Instance.AddButton(Plugin.PluginGUID, _botones[i]);
			}

			// La tecla del Libro no bloquea otras entradas y sigue activa con interfaces propias abiertas.
			InputManager.Instance.AddButton(Plugin.PluginGUID, new ButtonConfig
			{
				Name = BotonLibro,
				Config = ConfigJuramento.TeclaLibro,
				BlockOtherInputs = false,
				ActiveInCustomGUI = true
			});

			GestorClases.ClaseCambiada += (jugador, anterior, nueva) =>
			{
				// Class changes of other players must not reset the local cooldowns.
				if (jugador != Player.m_localPlayer)
					return;

				ReiniciarCooldowns();

				// Al jurar a un dios nuevo se abre el Libro de los Dioses.
				if (nueva != ClaseDios.Ninguna && nueva != anterior)
				{
					LibroDioses.Abrir(nueva);
				}
			};
		}

		/// <summary>Se llama cada frame.</summary>
		public static void Actualizar()
		{
			Player jugador = Player.m_localPlayer;
			// Presses made while any interface is open are ignored, not queued.
			if (jugador == null || HayInterfazAbierta())
				return;

			ClaseDios clase = GestorClases.Obtener(jugador);
			if (clase == ClaseDios.Ninguna)
				return;

			for (int i = 0; i < 3; i++)
			{
				if (ZInput.GetButtonDown(_botones[i].Name))
				{
					IntentarUsar(jugador, RegistroHabilidades.Obtener(clase, (RanuraHabilidad)i));
				}
			}
		}

		public static void IntentarUsar(Player jugador, Habilidad habilidad)
		{
			if (habilidad == null)
				return;

			string motivo = MotivoNoUsable(jugador, habilidad);
			if (motivo != null)
			{
				Mensaje(jugador, motivo);
				return;
			}

			if (habilidad.CosteEstamina > 0f)
				jugador.UseStamina(habilidad.CosteEstamina);

			// Cooldown and stamina are committed before Activar, so they are spent even if the
			// ability throws.
			_listaEn[habilidad.Id] = Time.time + habilidad.Cooldown;
			// Favour is given before Bloquear below, so this use's own reward is not cut by its
			// own block. It is given only if an enemy is within 25 m of the player.
			if (habilidad.EsDefinitiva)
				FavorDivino.Establecer(jugador, 0f);
			else if (Objetivos.EnemigosEnRadio(jugador.transform.position, 25f).Count > 0)
				FavorDivino.Sumar(jugador, ConfigJuramento.FavorPorUsoHabilidad.Value);

			// Example: an ultimate with BloqueoFavor 3 blocks favour gain for 5 s.
			FavorDivino.Bloquear(habilidad.EsDefinitiva
				? habilidad.BloqueoFavor + 2f
				: habilidad.BloqueoFavor);

			Registro.Depurar("Habilidad lanzada: " + habilidad.Id);
			ContextoHabilidad.Activo = true;
			try
			{
				habilidad.Activar(jugador);
			}
			catch (System.Exception ex)
			{
				Registro.Error($"Error al activar {habilidad.Id}: {ex}");
			}
			finally
			{
				ContextoHabilidad.Activo = false;
			}

			// Devotion rises after Activar, even when it threw.
			Devocion.AlUsar(jugador, habilidad);
		}

		/// <summary>Por qué no se puede usar ahora, o null si todo está a punto.</summary>
		public static string MotivoNoUsable(Player jugador, Habilidad habilidad)
		{
			// Animaciones y estados del juego en los que conviene no lanzarse.
			if (jugador.IsDead() || jugador.InCutscene() || jugador.IsTeleporting() ||
			    jugador.InBed() || jugador.InPlaceMode() || jugador.IsAttached() ||
			    jugador.IsRiding() || jugador.IsSitting() || jugador.IsSwimming() ||
			    (jugador.GetStandingOnShip() != null && !habilidad.UsableEnBarco))
			{
				return Idioma.T("No puedes usar habilidades ahora", "You can't use abilities right now");
			}

			// The order of checks decides which reason the player sees: player state, unlock,
			// cooldown, favour, weapon, stamina, then the ability's own check.
			if (!EstaDesbloqueada(habilidad.Ranura))
				return Idioma.T($"{habilidad.Nombre}: se desbloquea al derrotar a {NombreJefe(ClaveDesbloqueo(habilidad.Ranura))}",
					$"{habilidad.Nombre}: unlocked by defeating {NombreJefe(ClaveDesbloqueo(habilidad.Ranura))}");

			float restante = CooldownRestante(habilidad);
			if (restante > 0f)
				return $"{habilidad.Nombre}: {Mathf.CeilToInt(restante)} s";

			if (habilidad.EsDefinitiva && !FavorDivino.Lleno(jugador))
				return Idioma.T("Favor divino insuficiente", "Not enough Divine Favor") + $" ({Mathf.FloorToInt(FavorDivino.Obtener(jugador))}/{FavorDivino.Maximo:0})";

			string porArma = Clases.ArmasClase.Motivo(jugador, habilidad.Clase);
			if (porArma != null)
				return porArma;

			if (habilidad.CosteEstamina > 0f && !jugador.HaveStamina(habilidad.CosteEstamina))
				return Idioma.T("No tienes suficiente estamina", "Not enough stamina");

			return habilidad.MotivoNoUsable(jugador);
		}

		/// <summary>Estado de una ranura para pintar su etiqueta en el Libro de los Dioses.</summary>
		public static EstadoRanura Estado(Player jugador, Habilidad habilidad)
		{
			// Mirrors MotivoNoUsable but skips the player-state checks. Every failure after the
			// cooldown check is reported as SinRecursos.
			if (habilidad == null)
				return EstadoRanura.SinHabilidad;
			if (!EstaDesbloqueada(habilidad.Ranura))
				return EstadoRanura.Bloqueada;
			if (CooldownRestante(habilidad) > 0f)
				return EstadoRanura.EnCooldown;
			if (habilidad.EsDefinitiva && !FavorDivino.Lleno(jugador))
				return EstadoRanura.SinRecursos;
			if (habilidad.CosteEstamina > 0f && jugador.GetStamina() < habilidad.CosteEstamina)
				return EstadoRanura.SinRecursos;
			if (Clases.ArmasClase.Motivo(jugador, habilidad.Clase) != null)
				return EstadoRanura.SinRecursos;
			if (habilidad.MotivoNoUsable(jugador) != null)
				return EstadoRanura.SinRecursos;
			return EstadoRanura.Lista;
		}

		public static float CooldownRestante(Habilidad habilidad)
		{
			if (habilidad == null || !_listaEn.TryGetValue(habilidad.Id, out float lista))
				return 0f;
			return Mathf.Max(0f, lista - Time.time);
		}

		/// <summary>Fracción restante del enfriamiento, de 0 a 1.</summary>
		public static float FraccionCooldown(Habilidad habilidad)
		{
			if (habilidad == null || habilidad.Cooldown <= 0f)
				return 0f;
			// Example: a 10 s cooldown with 4 s left gives 0.4. A cooldown of zero or less gives
			// 0.
			return Mathf.Clamp01(CooldownRestante(habilidad) / habilidad.Cooldown);
		}

		public static void ReiniciarCooldowns() => _listaEn.Clear();

		public static bool EstaDesbloqueada(RanuraHabilidad ranura)
		{
			// The first slot is always unlocked.
			if (IgnorarDesbloqueos || ranura == RanuraHabilidad.Primera)
				return true;

			string clave = ClaveDesbloqueo(ranura);
			// An empty or blank configured key leaves the slot unlocked.
			if (string.IsNullOrWhiteSpace(clave))
				return true;

			// Without a ZoneSystem instance the slot counts as locked.
			return ZoneSystem.instance != null && ZoneSystem.instance.GetGlobalKey(clave.Trim());
		}

		public static string NombreTecla(RanuraHabilidad ranura)
		{
			switch (ranura)
			{
				case RanuraHabilidad.Primera: return ConfigJuramento.TeclaHabilidad1.Value.ToString();
				case RanuraHabilidad.Segunda: return ConfigJuramento.TeclaHabilidad2.Value.ToString();
				default: return ConfigJuramento.TeclaDefinitiva.Value.ToString();
			}
		}

		public static string ClaveDesbloqueo(RanuraHabilidad ranura)
		{
			switch (ranura)
			{
				case RanuraHabilidad.Segunda: return ConfigJuramento.ClaveDesbloqueoHabilidad2.Value;
				case RanuraHabilidad.Definitiva: return ConfigJuramento.ClaveDesbloqueoDefinitiva.Value;
				default: return "";
			}
		}

		/// <summary>
		/// Nombre del jefe para justificar el bloqueo. Si una clave no es una de las que
		/// reconocemos, se devuelve tal cual en vez de inventar un nombre.
		/// </summary>
		public static string NombreJefe(string clave)
		{
			string enemigo, espanol, ingles;
			// Matching ignores case and surrounding spaces. An unknown key is returned exactly as
			// configured.
			switch ((clave ?? "").Trim().ToLowerInvariant())
			{
				case "defeated_eikthyr": enemigo = "$enemy_eikthyr"; espanol = "Eikthyr"; ingles = "Eikthyr"; break;
				case "defeated_gdking": enemigo = "$enemy_gdking"; espanol = "El Anciano"; ingles = "The Elder"; break;
				case "defeated_bonemass": enemigo = "$enemy_bonemass"; espanol = "Masa Ósea"; ingles = "Bonemass"; break;
				case "defeated_dragon": enemigo = "$enemy_dragon"; espanol = "Moder"; ingles = "Moder"; break;
				case "defeated_goblinking": enemigo = "$enemy_goblinking"; espanol = "Yagluth"; ingles = "Yagluth"; break;
				case "defeated_queen": enemigo = "$enemy_seekerqueen"; espanol = "La Reina"; ingles = "The Queen"; break;
				case "defeated_fader": enemigo = "$enemy_fader"; espanol = "Fader"; ingles = "Fader"; break;
				default: return clave;
			}

			string localizado = Localization.instance != null ? Localization.instance.Localize(enemigo) : enemigo;
			// Localize() devuelve el propio token cuando no lo conoce. Si queda un
			// token sin resolver o el idioma del juego no coincide con el del mod,
			// se usa el nombre propio según el idioma del mod.
			bool juegoEnIngles = Localization.instance != null && Localization.instance.GetSelectedLanguage().StartsWith("Spanish") == false;
			if (!localizado.StartsWith("$") && juegoEnIngles == (!Idioma.EsEspanol))
				return localizado;

			return Idioma.T(espanol, ingles);
		}

		private static bool HayInterfazAbierta()
		{
			return LibroDioses.Abierto || InventoryGui.IsVisible() || Menu.IsVisible() ||
			       Minimap.IsOpen() || Console.IsVisible() || TextInput.IsVisible() ||
			       StoreGui.IsVisible() || (Chat.instance != null && Chat.instance.HasFocus());
		}

		private static void Mensaje(Player jugador, string texto)
		{
			if (Time.time < _proximoMensaje)
				return;
			// At most one message every 0.75 s. Messages in between are dropped.
			_proximoMensaje = Time.time + 0.75f;
			jugador.Message(MessageHud.MessageType.TopLeft, texto);
		}
	}
}
