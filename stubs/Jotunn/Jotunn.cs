// Stand-in for the modding library (Jotunn): its log, the plug-in attributes it reads, and its
// managers, which register what a mod hands them into the game: console commands into the
// Terminal, buttons into ZInput, skills into Skills, status effects into ObjectDB, translations
// into Localization, and UI built on its own canvas.
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using Jotunn.Configs;
using Jotunn.Entities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Hints for the config manager window; kept on the entry, nothing reads them here.</summary>
public class ConfigurationManagerAttributes
{
    public bool? IsAdminOnly;
}

namespace Jotunn
{
    public static class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";
    }

    /// <summary>The log goes to standard error, one line per message with its level.</summary>
    public static class Logger
    {
        public static void LogInfo(object data) => Escribir("Info", data);
        public static void LogWarning(object data) => Escribir("Warning", data);
        public static void LogError(object data) => Escribir("Error", data);
        private static void Escribir(string nivel, object data) => System.Console.Error.WriteLine($"[{nivel,-7}] {data}");
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel { NotEnforced, VersionCheckOnly, EveryoneMustHaveMod, ClientMustHaveMod, ServerMustHaveMod }
    public enum VersionStrictness { None, Major, Minor, Patch }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkCompatibilityAttribute : Attribute
    {
        public CompatibilityLevel EnforceModOnClients { get; }
        public VersionStrictness EnforceSameVersion { get; }
        public NetworkCompatibilityAttribute(CompatibilityLevel enforceModOnClients, VersionStrictness enforceSameVersion)
        {
            EnforceModOnClients = enforceModOnClients;
            EnforceSameVersion = enforceSameVersion;
        }
    }

    public static class AssetUtils
    {
        /// <summary>A texture of the PNG's size; the pixels themselves are not decoded.</summary>
        public static Texture2D LoadImage(byte[] data)
        {
            int Entero(int i) => data[i] << 24 | data[i + 1] << 16 | data[i + 2] << 8 | data[i + 3];
            bool png = data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            return png ? new Texture2D(Entero(16), Entero(20)) : null;
        }
    }
}

namespace Jotunn.Configs
{
    public class ButtonConfig
    {
        public string Name;
        public ConfigEntry<KeyCode> Config;
        public bool BlockOtherInputs;
        public bool ActiveInCustomGUI;
    }

    public class SkillConfig
    {
        public string Identifier;
        public string Name;
        public string Description;
        public Sprite Icon;
        public float IncreaseStep = 1f;
        public Skills.SkillType UID => (Skills.SkillType)Math.Abs(Identifier.GetStableHashCode());
    }
}

namespace Jotunn.Entities
{
    public abstract class ConsoleCommand
    {
        public abstract string Name { get; }
        public abstract string Help { get; }
        public virtual bool IsCheat => false;
        public abstract void Run(string[] args);
        public virtual List<string> CommandOptionList() => new List<string>();
    }

    public class CustomStatusEffect
    {
        public StatusEffect StatusEffect { get; }
        public bool FixReference { get; }
        public CustomStatusEffect(StatusEffect statusEffect, bool fixReference)
        {
            StatusEffect = statusEffect;
            FixReference = fixReference;
        }
    }

    public class CustomLocalization
    {
        public void AddTranslation(ref string language, Dictionary<string, string> translations)
        {
            foreach (var par in translations) Localization.AddWord(language, par.Key, par.Value);
        }
    }
}

namespace Jotunn.Managers
{
    public class CommandManager
    {
        public static CommandManager Instance { get; } = new CommandManager();
        public readonly List<ConsoleCommand> CustomCommands = new List<ConsoleCommand>();

        public void AddConsoleCommand(ConsoleCommand cmd)
        {
            CustomCommands.Add(cmd);
            Terminal.AddCommand(cmd.Name, cmd.Help, cmd.Run, cmd.IsCheat);
        }
    }

    public class InputManager
    {
        public static InputManager Instance { get; } = new InputManager();

        public void AddButton(string modGuid, ButtonConfig button)
        {
            // Only the name and the key are registered. BlockOtherInputs and ActiveInCustomGUI are
            // dropped here, while Jotunn applies them when the button is read.
            ConfigEntry<KeyCode> tecla = button.Config;
            ZInput.AddButton(button.Name, () => tecla.Value);
        }
    }

    public class SkillManager
    {
        public static SkillManager Instance { get; } = new SkillManager();

        public Skills.SkillType AddSkill(SkillConfig skillConfig)
        {
            Skills.AddSkillDef(skillConfig.UID, skillConfig.Name, skillConfig.IncreaseStep);
            return skillConfig.UID;
        }
    }

    public class ItemManager
    {
        public static ItemManager Instance { get; } = new ItemManager();
        public static event Action OnItemsRegistered;
        public readonly List<CustomStatusEffect> StatusEffects = new List<CustomStatusEffect>();

        public bool AddStatusEffect(CustomStatusEffect statusEffect)
        {
            StatusEffects.Add(statusEffect);
            if (ObjectDB.instance != null) ObjectDB.instance.m_StatusEffects.Add(statusEffect.StatusEffect);
            return true;
        }

        /// <summary>Called as the game's ObjectDB wakes: the custom status effects go in, then the event fires.</summary>
        internal void RegistrarEn(ObjectDB db)
        {
            foreach (CustomStatusEffect se in StatusEffects)
                if (!db.m_StatusEffects.Contains(se.StatusEffect)) db.m_StatusEffects.Add(se.StatusEffect);
            OnItemsRegistered?.Invoke();
        }
    }

    public class LocalizationManager
    {
        public static LocalizationManager Instance { get; } = new LocalizationManager();
        private readonly CustomLocalization _localizacion = new CustomLocalization();
        public CustomLocalization GetLocalization() => _localizacion;
    }

    public class GUIManager
    {
        public static GUIManager Instance { get; } = new GUIManager();
        private static GameObject _frente;

        /// <summary>The mod's canvas in front of the game's UI; there once the game has started.</summary>
        public static GameObject CustomGUIFront
        {
            get
            {
                // In this stub it is a bare RectTransform object with no Canvas, made on first
                // read once Game exists. In Jotunn it is a Canvas.
                if (_frente == null && Game.instance != null) _frente = new GameObject("CustomGUIFront", typeof(RectTransform));
                return _frente;
            }
        }

        public static bool InputBlocked { get; private set; }
        public static void BlockInput(bool state) => InputBlocked = state;

        public Font AveriaSerifBold { get; } = new Font("AveriaSerifLibre-Bold");

        /// <summary>
        /// draggable is ignored in this stub, while Jotunn adds a drag handler so the panel can be
        /// moved with the mouse.
        /// </summary>
        public GameObject CreateWoodpanel(Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 position, float width, float height, bool draggable)
        {
            var panel = new GameObject("Woodpanel", typeof(RectTransform), typeof(Image));
            Colocar(panel, parent, anchorMin, anchorMax, position, width, height);
            panel.GetComponent<Image>().sprite = new Sprite { name = "woodpanel_settings" };
            return panel;
        }

        public GameObject CreateButton(string text, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 position, float width, float height)
        {
            var boton = new GameObject("Button", typeof(RectTransform), typeof(Image), typeof(Button));
            Colocar(boton, parent, anchorMin, anchorMax, position, width, height);
            boton.GetComponent<Image>().sprite = new Sprite { name = "button" };
            var etiqueta = new GameObject("Text", typeof(RectTransform), typeof(Text));
            Colocar(etiqueta, boton.transform, Vector2.zero, Vector2.one, Vector2.zero, width, height);
            Text t = etiqueta.GetComponent<Text>();
            t.text = text;
            t.font = AveriaSerifBold;
            t.alignment = TextAnchor.MiddleCenter;
            return boton;
        }

        private static void Colocar(GameObject go, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 position, float width, float height)
        {
            go.transform.SetParent(parent, false);
            var rt = (RectTransform)go.transform;
            rt.anchorMin = anchorMin;
            rt.anchorMax = anchorMax;
            rt.anchoredPosition = position;
            rt.sizeDelta = new Vector2(width, height);
        }
    }
}
