using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JuramentoDioses.Clases
{
    /// <summary>
    /// Informe de juramento_armas: las armas cargadas agrupadas por su tipo de habilidad, con los
    /// dioses que permiten cada tipo.
    /// </summary>
    public static class InformeArmas
    {
        /// <summary>Armas que se muestran por tipo sin «todo».</summary>
        private const int PorTipo = 5;

        private static readonly HashSet<ItemDrop.ItemData.ItemType> TiposDeArma = new HashSet<ItemDrop.ItemData.ItemType>
        {
            ItemDrop.ItemData.ItemType.OneHandedWeapon, ItemDrop.ItemData.ItemType.TwoHandedWeapon,
            ItemDrop.ItemData.ItemType.TwoHandedWeaponLeft, ItemDrop.ItemData.ItemType.Bow
        };

        public static string Generar(bool todo)
        {
            if (ObjectDB.instance == null) return Idioma.T("Entra en un mundo primero.", "Enter a world first.");

            // Se leen antes las listas de cada dios: así los tipos de otros mods ya tienen su nombre.
            Dictionary<ClaseDios, List<Skills.SkillType>> permitidas = CatalogoClases.Todas.ToDictionary(d => d.Clase, d => ArmasClase.Permitidas(d.Clase));
            List<ItemDrop> armas = ObjectDB.instance.m_items
                .Select(prefab => prefab != null ? prefab.GetComponent<ItemDrop>() : null)
                .Where(drop => drop != null && TiposDeArma.Contains(drop.m_itemData.m_shared.m_itemType))
                .ToList();

            StringBuilder informe = new StringBuilder();
            var grupos = armas.GroupBy(drop => drop.m_itemData.m_shared.m_skillType).OrderBy(g => ArmasClase.NombreTipo(g.Key)).ToList();
            informe.Append(Idioma.T($"{armas.Count} armas cargadas en {grupos.Count} tipos.", $"{armas.Count} weapons loaded in {grupos.Count} types."));
            foreach (var grupo in grupos)
            {
                // Una lista vacía permite cualquier arma.
                string dioses = string.Join(", ", CatalogoClases.Todas
                    .Where(d => permitidas[d.Clase].Count == 0 || permitidas[d.Clase].Contains(grupo.Key))
                    .Select(d => d.Dios));
                informe.Append("\n\n").Append($"{ArmasClase.NombreTipo(grupo.Key)} ({NombrePropio(grupo.Key)}): ")
                    .Append(dioses.Length > 0 ? dioses : Idioma.T("ningún dios", "no god"));

                List<ItemDrop> lista = grupo.OrderBy(drop => drop.name).ToList();
                foreach (ItemDrop drop in todo ? lista : lista.Take(PorTipo))
                {
                    string nombre = Localization.instance != null ? Localization.instance.Localize(drop.m_itemData.m_shared.m_name) : drop.m_itemData.m_shared.m_name;
                    informe.Append($"\n  {drop.name} ({nombre})");
                }
                if (!todo && lista.Count > PorTipo)
                {
                    informe.Append("\n  ").Append(Idioma.T($"... y {lista.Count - PorTipo} más (juramento_armas todo)", $"... and {lista.Count - PorTipo} more (juramento_armas todo)"));
                }
            }
            return informe.ToString();
        }

        /// <summary>El tipo como se escribe en los ajustes Armas*: el nombre del juego, o el texto de otro mod que da ese identificador.</summary>
        private static string NombrePropio(Skills.SkillType tipo)
        {
            if (Enum.IsDefined(typeof(Skills.SkillType), tipo)) return tipo.ToString();
            return CatalogoClases.Todas.SelectMany(d => (ArmasClase.ListaConfig(d.Clase) ?? "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .FirstOrDefault(t => (Skills.SkillType)Math.Abs(t.Trim().GetStableHashCode()) == tipo) ?? tipo.ToString();
        }
    }
}
