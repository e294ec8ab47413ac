using System;
using UnityEngine;

namespace JuramentoDioses.Efectos
{
    /// <summary>Cómo se mueve y se apaga un efecto una vez que lo hemos puesto en marcha.</summary>
    public class ComportamientoEfecto
    {
        /// <summary>Velocidad hacia delante en m/s. Se evalúa al crearlo, así que puede ser un rango.</summary>
        public Func<float> Velocidad;
        /// <summary>Lo lleva a ras del terreno mientras avanza.</summary>
        public bool PegadoAlSuelo;
        /// <summary>Metros a separarse del suelo mientras vuela.</summary>
        public float SobreSuelo;
        /// <summary>Giro sobre su eje en grados por segundo (hélices, escudos y similares).</summary>
        public float Giro;
        /// <summary>Se aplasta en vertical antes de desaparecer, para que no se corte de golpe.</summary>
        public bool Aplastar;
        /// <summary>Aparece sobre la cabeza del objetivo en vez del centro del pecho.</summary>
        public bool SobreCabeza;
        /// <summary>Rayo partido: se dibuja entero por código.</summary>
        public bool Rayo;
    }
}
