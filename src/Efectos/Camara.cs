/*
 * Shakes the game camera around a point, scaling the given force by the configured shake
 * intensity; it does nothing when that intensity is zero or below or when there is no camera.
 */
using JuramentoDioses.Configuracion;
using UnityEngine;

namespace JuramentoDioses.Efectos
{
    /// <summary>Temblor de cámara escalado por la intensidad configurada.</summary>
    public static class Camara
    {
        public static void Temblor(Vector3 punto, float fuerza, float alcance = 20f)
        {
            float intensidad = ConfigJuramento.IntensidadTemblor.Value;
            if (intensidad <= 0f || GameCamera.instance == null) return;
            GameCamera.instance.AddShake(punto, alcance, fuerza * intensidad, false);
        }
    }
}
