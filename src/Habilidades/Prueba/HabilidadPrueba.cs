/*
 * A configurable test ability whose class and slot are given to the constructor and then drive
 * every property. On activation it takes each enemy within a radius of the caster and applies a
 * status by slot: Electrificado for the first, Congelado for the second, Electrificado plus
 * Ralentizado for any other. It then shakes the camera and reports in a top-left message how many
 * enemies were affected.
 */
using System.Collections.Generic;
using JuramentoDioses.Clases;
using JuramentoDioses.Estados;
using UnityEngine;

namespace JuramentoDioses.Habilidades.Prueba
{
    // Habilidades de prueba genéricas: una por clase, configurable entera (clase + ranura).
    public class HabilidadPrueba : Habilidad
    {
        private readonly ClaseDios _clase;
        private readonly RanuraHabilidad _ranura;

        public HabilidadPrueba(ClaseDios clase, RanuraHabilidad ranura)
        {
            _clase = clase;
            _ranura = ranura;
        }

        /// <summary>
        /// Built from the enum names and lowercased, so class Odin in slot Primera gives
        /// "prueba_odin_primera"; each class and slot pair gets its own id.
        /// </summary>
        public override string Id => $"prueba_{_clase}_{_ranura}".ToLowerInvariant();
        public override ClaseDios Clase => _clase;
        public override RanuraHabilidad Ranura => _ranura;
        public override string Nombre => _ranura == RanuraHabilidad.Primera ? "Prueba: Chispa"
            : _ranura == RanuraHabilidad.Segunda ? "Prueba: Escarcha" : "Prueba: Ira divina";
        public override string Descripcion => _ranura == RanuraHabilidad.Primera ? "Electrifica a los enemigos cercanos."
            : _ranura == RanuraHabilidad.Segunda ? "Congela a los enemigos cercanos."
            : "Electrifica y ralentiza a los enemigos en un área grande.";
        /// <summary>
        /// Cooldown and stamina follow the same three-way split by slot: 6 s and 15 for the first,
        /// 10 s and 25 for the second, and 5 s at no cost for any other.
        /// </summary>
        public override float Cooldown => _ranura == RanuraHabilidad.Primera ? 6f : _ranura == RanuraHabilidad.Segunda ? 10f : 5f;

        public override float CosteEstamina => _ranura == RanuraHabilidad.Primera ? 15f : _ranura == RanuraHabilidad.Segunda ? 25f : 0f;
        public override Sprite Icono
        {
            get
            {
                switch (_ranura)
                {
                    case RanuraHabilidad.Primera: return Recursos.Icono("estado_electrificado");
                    case RanuraHabilidad.Segunda: return Recursos.Icono("estado_congelado");
                    default: return Recursos.Icono("habilidad_prueba");
                }
            }
        }

        public override void Activar(Player jugador)
        {
            Vector3 origen = jugador.transform.position;
            float radio = EsDefinitiva ? 12f : 6f;      // la definitiva es un poco más grande
            int n = 0;
            // Iterates over a copied list, not the collection returned by EnemigosEnRadio, while
            // the states are applied.
            foreach (Character e in new List<Character>(Objetivos.EnemigosEnRadio(origen, radio)))
            {
                switch (_ranura)
                {
                    case RanuraHabilidad.Primera:
                        EstadosJuramento.Aplicar(e, EstadosJuramento.Electrificado);
                        break;
                    case RanuraHabilidad.Segunda:
                        EstadosJuramento.Aplicar(e, EstadosJuramento.Congelado);
                        break;
                    default:
                        EstadosJuramento.Aplicar(e, EstadosJuramento.Electrificado);
                        EstadosJuramento.Aplicar(e, EstadosJuramento.Ralentizado);
                        break;
                }
                n++;
            }
            Efectos.Camara.Temblor(origen, EsDefinitiva ? 1.5f : 0.6f, 20f);
            // With no enemies in range the loop never runs and the message reports 0.
            jugador.Message(MessageHud.MessageType.TopLeft, $"{Nombre}: {n} enemigo(s) afectado(s)");
        }
    }
}
