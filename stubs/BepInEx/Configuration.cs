// Stand-in for the mod loader's config (BepInEx.Configuration): entries bound by section and key,
// kept in a .cfg text file that is read back at start and written on every change. Values outside
// an AcceptableValueRange are clamped, and a value not in an AcceptableValueList takes its first.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    public sealed class ConfigDefinition
    {
        public string Section { get; }
        public string Key { get; }
        public ConfigDefinition(string section, string key) { Section = section; Key = key; }
    }

    public class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
        public object[] Tags { get; }

        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
        {
            Description = description ?? "";
            AcceptableValues = acceptableValues;
            Tags = tags ?? new object[0];
        }
    }

    public abstract class AcceptableValueBase
    {
        public Type ValueType { get; }
        protected AcceptableValueBase(Type valueType) { ValueType = valueType; }
        public abstract object Clamp(object value);
        public abstract string ToDescriptionString();
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public T MinValue { get; }
        public T MaxValue { get; }

        /// <summary>
        /// The bounds are not checked in this stub, while BepInEx throws when minValue is not below
        /// maxValue.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue) : base(typeof(T))
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public override object Clamp(object value)
        {
            if (MinValue.CompareTo(value) > 0) return MinValue;
            if (MaxValue.CompareTo(value) < 0) return MaxValue;
            return value;
        }

        public override string ToDescriptionString() => $"# Acceptable value range: From {TomlTypeConverter.ConvertToString(MinValue)} to {TomlTypeConverter.ConvertToString(MaxValue)}";
    }

    public class AcceptableValueList<T> : AcceptableValueBase where T : IEquatable<T>
    {
        public T[] AcceptableValues { get; }

        /// <summary>
        /// An empty or null list is accepted in this stub, while BepInEx throws ArgumentException
        /// or ArgumentNullException.
        /// </summary>
        public AcceptableValueList(params T[] acceptableValues) : base(typeof(T))
        {
            AcceptableValues = acceptableValues;
        }

        public override object Clamp(object value) =>
            value is T v && AcceptableValues.Any(a => a.Equals(v)) ? value : AcceptableValues[0];

        public override string ToDescriptionString() => "# Acceptable values: " + string.Join(", ", AcceptableValues);
    }

    public static class TomlTypeConverter
    {
        public static string ConvertToString(object value)
        {
            switch (value)
            {
                case bool b: return b ? "true" : "false";
                case float f: return f.ToString(CultureInfo.InvariantCulture);
                case IFormattable n: return n.ToString(null, CultureInfo.InvariantCulture);
                default: return value?.ToString() ?? "";
            }
        }

        public static object ConvertToValue(string text, Type tipo)
        {
            text = text.Trim();
            if (tipo == typeof(string)) return text;
            if (tipo == typeof(bool)) return bool.Parse(text);
            if (tipo.IsEnum) return Enum.Parse(tipo, text, true);
            return Convert.ChangeType(text, tipo, CultureInfo.InvariantCulture);
        }
    }

    public abstract class ConfigEntryBase
    {
        public ConfigFile ConfigFile { get; }
        public ConfigDefinition Definition { get; }
        public ConfigDescription Description { get; }
        public Type SettingType { get; }
        public object DefaultValue { get; }
        public abstract object BoxedValue { get; set; }

        /// <summary>
        /// There is no check here that AcceptableValues matches the setting type; BepInEx makes
        /// that check and throws ArgumentException.
        /// </summary>
        protected ConfigEntryBase(ConfigFile configFile, ConfigDefinition definition, Type settingType, object defaultValue, ConfigDescription description)
        {
            ConfigFile = configFile;
            Definition = definition;
            SettingType = settingType;
            DefaultValue = defaultValue;
            Description = description ?? new ConfigDescription("");
        }

        public string GetSerializedValue() => TomlTypeConverter.ConvertToString(BoxedValue);

        /// <summary>A text that does not read as this entry's type leaves the value as it was.</summary>
        public void SetSerializedValue(string value)
        {
            // Text that does not parse is dropped silently here. BepInEx catches any exception at
            // this point and logs a warning.
            try { BoxedValue = TomlTypeConverter.ConvertToValue(value, SettingType); }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException) { }
        }

        protected object ClampValue(object value) => Description.AcceptableValues != null ? Description.AcceptableValues.Clamp(value) : value;

        protected void OnSettingChanged()
        {
            if (ConfigFile.SaveOnConfigSet) ConfigFile.Save();
        }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T _valor;

        internal ConfigEntry(ConfigFile configFile, ConfigDefinition definition, T defaultValue, ConfigDescription description)
            : base(configFile, definition, typeof(T), defaultValue, description)
        {
            _valor = (T)ClampValue(defaultValue);
        }

        /// <summary>
        /// Setting Value raises no SettingChanged event in this stub, unlike BepInEx, which
        /// notifies listeners on the entry and on the file. Saving on change is kept.
        /// </summary>
        public T Value
        {
            get => _valor;
            set
            {
                value = (T)ClampValue(value);
                if (Equals(_valor, value)) return;
                _valor = value;
                OnSettingChanged();
            }
        }

        public override object BoxedValue { get => Value; set => Value = (T)value; }
    }

    public class ConfigFile
    {
        private readonly Dictionary<(string, string), ConfigEntryBase> _entradas = new Dictionary<(string, string), ConfigEntryBase>();
        /// <summary>Values read from the file that no entry has bound yet; they are written back as they were.</summary>
        private readonly Dictionary<(string, string), string> _huerfanas = new Dictionary<(string, string), string>();
        private readonly BepInPlugin _duenio;

        public string ConfigFilePath { get; }
        public bool SaveOnConfigSet { get; set; } = true;

        public ConfigFile(string configPath, bool saveOnInit, BepInPlugin ownerMetadata = null)
        {
            ConfigFilePath = Path.GetFullPath(configPath);
            _duenio = ownerMetadata;
            Reload();
            if (saveOnInit) Save();
        }

        public void Reload()
        {
            if (!File.Exists(ConfigFilePath)) return;
            string seccion = "";
            foreach (string bruta in File.ReadAllLines(ConfigFilePath))
            {
                string linea = bruta.Trim();
                if (linea.Length == 0 || linea.StartsWith("#")) continue;
                if (linea.StartsWith("[") && linea.EndsWith("]")) { seccion = linea.Substring(1, linea.Length - 2); continue; }
                int igual = linea.IndexOf('=');
                if (igual < 0) continue;
                var clave = (seccion, linea.Substring(0, igual).Trim());
                string valor = linea.Substring(igual + 1).Trim();
                if (_entradas.TryGetValue(clave, out ConfigEntryBase entrada)) entrada.SetSerializedValue(valor);
                else _huerfanas[clave] = valor;
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            if (_entradas.TryGetValue((section, key), out ConfigEntryBase existente)) return (ConfigEntry<T>)existente;
            var entrada = new ConfigEntry<T>(this, new ConfigDefinition(section, key), defaultValue, configDescription);
            _entradas[(section, key)] = entrada;
            bool guardar = SaveOnConfigSet;
            SaveOnConfigSet = false;
            if (_huerfanas.TryGetValue((section, key), out string texto))
            {
                _huerfanas.Remove((section, key));
                entrada.SetSerializedValue(texto);
            }
            SaveOnConfigSet = guardar;
            if (SaveOnConfigSet) Save();
            return entrada;
        }

        public void Save()
        {
            var sb = new StringBuilder();
            if (_duenio != null)
            {
                sb.AppendLine($"## Settings file was created by plugin {_duenio.Name} v{_duenio.Version}");
                sb.AppendLine($"## Plugin GUID: {_duenio.GUID}");
            }
            var secciones = _entradas.Keys.Select(k => k.Item1).Concat(_huerfanas.Keys.Select(k => k.Item1)).Distinct().OrderBy(s => s, StringComparer.Ordinal);
            foreach (string seccion in secciones)
            {
                sb.AppendLine().AppendLine($"[{seccion}]");
                foreach (var par in _entradas.Where(p => p.Key.Item1 == seccion).OrderBy(p => p.Key.Item2, StringComparer.Ordinal))
                {
                    ConfigEntryBase e = par.Value;
                    sb.AppendLine();
                    foreach (string d in e.Description.Description.Split('\n')) sb.AppendLine("## " + d);
                    sb.AppendLine("# Setting type: " + e.SettingType.Name);
                    sb.AppendLine("# Default value: " + TomlTypeConverter.ConvertToString(e.DefaultValue));
                    if (e.Description.AcceptableValues != null) sb.AppendLine(e.Description.AcceptableValues.ToDescriptionString());
                    sb.AppendLine($"{e.Definition.Key} = {e.GetSerializedValue()}");
                }
                foreach (var par in _huerfanas.Where(p => p.Key.Item1 == seccion))
                    sb.AppendLine().AppendLine($"{par.Key.Item2} = {par.Value}");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllText(ConfigFilePath, sb.ToString());
        }
    }
}
