using System.Collections.Generic;
using UnityEngine;

namespace JuramentoDioses.Habilidades
{
	/// <summary>Criterios para decidir a quién afectan las habilidades.</summary>
	public static class Objetivos
	{
		/// <summary>Enemigo válido: vivo, no es un jugador, ni domesticado, ni del propio bando.</summary>
		public static bool EsEnemigo(Character c)
		{
			if (c == null || c.IsDead() || c.IsPlayer() || c.IsTamed())
				return false;

			Character.Faction bando = c.GetFaction();
			// No cuentan los jugadores, los animales pacíficos, lo que invocan
			// los jugadores ni los muñecos de entrenamiento.
			if (bando == Character.Faction.Players ||
			    bando == Character.Faction.AnimalsVeg ||
			    bando == Character.Faction.PlayerSpawned ||
			    bando == Character.Faction.TrainingDummy)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// One list shared by every query. Callers that hit targets while looping must copy it
		/// first.
		/// </summary>
		private static readonly List<Character> _temp = new List<Character>();

		/// <summary>
		/// Enemigos dentro del área de efecto: un cilindro alrededor del centro en
		/// vez de una esfera, para no alcanzar a enemigos muy por encima o muy por
		/// debajo. Devuelve siempre la misma lista, que se reutiliza en cada consulta.
		/// </summary>
		public static List<Character> EnemigosEnRadio(Vector3 centro, float radio)
		{
			// Example: radius 6 gives a margin of 3 and a search sphere of 12. Radius 2 gives a
			// margin of 1.5.
			float margenVertical = Mathf.Max(1.5f, radio * 0.5f);
			_temp.Clear();
			// The wider sphere catches characters at the cylinder's edge before the exact filter
			// runs.
			Character.GetCharactersInRange(centro, radio + margenVertical + 3f, _temp);

			_temp.RemoveAll(c => !EsEnemigo(c) || !DentroDelCilindro(c, centro, radio, margenVertical));
			return _temp;
		}

		/// <summary>
		/// Círculo horizontal (ampliado con el radio del personaje) y franja vertical
		/// que abarca su altura, ampliada por el margen vertical.
		/// </summary>
		private static bool DentroDelCilindro(Character c, Vector3 centro, float radio, float margenVertical)
		{
			Vector3 posC = c.transform.position;
			float dx = posC.x - centro.x;
			float dz = posC.z - centro.z;
			// Adding the character's own radius lets large bodies that overlap the edge count.
			float radioCheck = radio + c.GetRadius();
			if (dx * dx + dz * dz > radioCheck * radioCheck)
				return false;

			float yMin = posC.y - margenVertical;
			// Heights below 1 are treated as 1. The centre must lie between the feet minus the
			// margin and the head plus the margin.
			float yMax = posC.y + Mathf.Max(1f, c.GetHeight()) + margenVertical;
			return centro.y >= yMin && centro.y <= yMax;
		}
	}
}
