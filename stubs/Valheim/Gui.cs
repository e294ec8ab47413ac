// Stand-in for the game's UI: the HUD root, the game windows (menu, inventory, map, text input,
// store, chat) with the keys that open them, the messages shown to the player, and the console
// (Terminal), which runs the commands the modding library registered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Hud : MonoBehaviour
{
    public static Hud instance;
    public GameObject m_rootObject;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        instance = this;
        m_rootObject = new GameObject("hudroot", typeof(RectTransform));
        m_rootObject.transform.SetParent(transform, false);
    }
}

public class MessageHud : MonoBehaviour
{
    public enum MessageType { TopLeft = 1, Center = 2 }
    public static MessageHud instance;
    public readonly List<string> m_mensajes = new List<string>();

    private void Awake() => instance = this;

    public void ShowMessage(MessageType type, string text, int amount = 0, Sprite icon = null) =>
        m_mensajes.Add($"{type}: {Localization.instance?.Localize(text) ?? text}");
}

/// <summary>The pause menu: Escape opens and closes it.</summary>
public class Menu : MonoBehaviour
{
    private static bool _visible;
    public static bool IsVisible() => _visible;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        if (ZInput.GetKeyDown(KeyCode.Escape)) _visible = !_visible;
    }
}

/// <summary>The inventory: Tab opens and closes it.</summary>
public class InventoryGui : MonoBehaviour
{
    private static bool _visible;
    public static bool IsVisible() => _visible;

    private void Update()
    {
        if (ZInput.GetKeyDown(KeyCode.Tab)) _visible = !_visible;
    }
}

public static class Minimap
{
    public static bool IsOpen() => false;
}

public static class TextInput
{
    public static bool IsVisible() => false;
}

public static class StoreGui
{
    public static bool IsVisible() => false;
}

public class Chat
{
    public static Chat instance;
    public bool HasFocus() => false;
}

public class Terminal : MonoBehaviour
{
    private static readonly Dictionary<string, (string ayuda, Action<string[]> accion, bool trampa)> s_commands =
        new Dictionary<string, (string, Action<string[]>, bool)>(StringComparer.OrdinalIgnoreCase);
    public static bool m_cheat;

    public static void AddCommand(string name, string help, Action<string[]> action, bool isCheat) => s_commands[name] = (help, action, isCheat);

    public void Print(string text) => System.Console.Out.WriteLine(text);

    /// <summary>Runs a typed line: the command by name with its arguments; cheats only after devcommands.</summary>
    public void TryRunCommand(string text)
    {
        string[] partes = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (partes.Length == 0) return;
        if (partes[0].Equals("devcommands", StringComparison.OrdinalIgnoreCase))
        {
            m_cheat = !m_cheat;
            Print("Dev commands: " + m_cheat);
            return;
        }
        if (!s_commands.TryGetValue(partes[0], out var comando))
        {
            Print("Unknown command: " + partes[0]);
            return;
        }
        if (comando.trampa && !m_cheat)
        {
            Print("'" + partes[0] + "' is a cheat command. Type devcommands first.");
            return;
        }
        comando.accion(partes.Skip(1).ToArray());
    }
}

public class Console : Terminal
{
    public static Console instance;
    private static bool _visible;

    private void Awake() => instance = this;
    public static bool IsVisible() => _visible;

    /// <summary>A line typed into the console, as with F5: it is open while the line runs.</summary>
    public void Escribir(string line)
    {
        _visible = true;
        try { TryRunCommand(line); }
        finally { _visible = false; }
    }
}
