// The host's part: the mod loader starts the plug-in, the game makes its world (the local player
// at the origin facing +z, a boss altar beside it) and runs its frames, and typed lines become
// what a player does. Everything else is the mod itself, on the stand-ins of stubs/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BepInEx;
using BepInEx.Bootstrap;
using Jotunn.Managers;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// The plug-in is loaded before any game object exists, so whatever it has handed to the
    /// managers is waiting when ObjectDB and the rest wake below. The world is then built, and Run
    /// replays typed lines against it one at a time.
    /// </summary>
    public sealed class Host
    {
        /// <summary>
        /// Made in the constructor and never replaced, so offer and hover always act on this one
        /// altar.
        /// </summary>
        private readonly OfferingBowl _altar;
        /// <summary>
        /// How many MessageHud messages status has already printed, so each status shows only the
        /// newer ones.
        /// </summary>
        private int _mensajesVistos;
        /// <summary>
        /// Counts the allies made by ally, giving the names Ally1, Ally2 and so on; it is never
        /// reset.
        /// </summary>
        private int _aliados;

        public Host(string configFolder)
        {
            // Set before LoadPlugins, so a plug-in that opens its config while loading puts the
            // file under this folder.
            Paths.ConfigPath = configFolder;
            Chainloader.LoadPlugins(Assembly.Load("JuramentoDioses"));

            new ZRoutedRpc();
            new Localization();
            new GameObject("_GameMain", typeof(ZNetScene), typeof(ObjectDB), typeof(ZoneSystem), typeof(EnvMan), typeof(GameCamera),
                typeof(MessageHud), typeof(Console), typeof(Menu), typeof(InventoryGui), typeof(Game));
            new GameObject("Hud", typeof(RectTransform), typeof(Hud));
            // The player must exist before the altar is made, because Crear turns every new object
            // toward the player.
            Game.instance.SpawnPlayer(Vector3.zero).m_name = "Viking";
            // From (3, 0, 0) the direction to the player is (-3, 0, 0), so the altar is turned to
            // face -x, toward the player.
            _altar = Crear("offeraltar_deer", new Vector3(3f, 0f, 0f)).GetComponent<OfferingBowl>();
            EngineLoop.Step();
        }

        public OfferingBowl Altar => _altar;

        /// <summary>
        /// Read again on every use and never cached.
        /// </summary>
        private static Player Jugador => Player.m_localPlayer;

        /// <summary>
        /// Host output goes to standard output, while the mod's log goes to standard error through
        /// the Jotunn Logger.
        /// </summary>
        private static void Decir(string texto) => System.Console.Out.WriteLine(texto);

        /// <summary>
        /// Copies a named prefab to punto, turned about the vertical axis to face the player. An
        /// unknown name throws ArgumentException, which Run reports.
        /// </summary>
        private static GameObject Crear(string prefab, Vector3 punto)
        {
            GameObject original = ZNetScene.instance.GetPrefab(prefab);
            if (original == null) throw new ArgumentException($"No prefab '{prefab}' in the game data.");
            Vector3 haciaJugador = Jugador.transform.position - punto;
            // Height is dropped, so only the yaw follows the player and never a tilt up or down.
            haciaJugador.y = 0f;
            // Within 0.1 m of the player (a squared length of 0.01) there is no usable direction,
            // so the copy keeps the identity rotation instead of calling LookRotation on a
            // near-zero vector.
            return Object.Instantiate(original, punto, haciaJugador.sqrMagnitude > 0.01f ? Quaternion.LookRotation(haciaJugador) : Quaternion.identity);
        }

        /// <summary>One typed line: a host action, or else a line for the game's console.</summary>
        public void Run(string line)
        {
            // Empty entries are dropped, so "wait   2" with extra spaces still gives the two words
            // "wait" and "2".
            string[] p = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # do nothing.
            if (p.Length == 0 || p[0].StartsWith("#")) return;
            // Reads word i as a number in the invariant culture, so "1.5" reads the same in any
            // locale. A missing word gives porDefecto, and text that is not a number throws
            // FormatException.
            float F(int i, float porDefecto) => p.Length > i ? float.Parse(p[i], CultureInfo.InvariantCulture) : porDefecto;
            // Only a missing word, a bad number or an unknown name is caught and printed below;
            // any other exception leaves Run.
            try
            {
                // The command word matches in any case, but later words are compared exactly as
                // typed, so pvp and ship need exactly "on" and any other word, "ON" included,
                // means off.
                switch (p[0].ToLowerInvariant())
                {
                    // The key name is parsed ignoring case, so "key e" gives KeyCode.E.
                    case "key": Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), p[1], true)); EngineLoop.Step(); break;
                    // The number of seconds to run the engine, one when none is given.
                    case "wait": EngineLoop.Run(F(1, 1f)); break;
                    // The offsets run along world x and z from the player, defaulting to (0, 3).
                    // So "spawn name" puts the object 3 m along +z, and "spawn name -2 0" puts it
                    // 2 m along -x.
                    case "spawn": Crear(p[1], Jugador.transform.position + new Vector3(F(2, 0f), 0f, F(3, 3f))); break;
                    case "ally":
                        // Another Player object, placed 2 m along +x by default; each one gets the
                        // next Ally number and has pvp turned on.
                        Player aliado = Crear("Player", Jugador.transform.position + new Vector3(F(1, 2f), 0f, F(2, 0f))).GetComponent<Player>();
                        aliado.m_name = "Ally" + ++_aliados;
                        aliado.SetPVP(true);
                        break;
                    // The count is cut to a whole number, so "give name 2.7" adds 2.
                    case "give": Jugador.GetInventory().AddItem(Item(p[1]), (int)F(2, 1f)); break;
                    // Equips a carried item of that prefab, or else adds one and equips the new
                    // one.
                    case "equip": Jugador.EquipItem(Buscar(p[1]) ?? Jugador.GetInventory().AddItem(Item(p[1]), 1)); break;
                    case "offer":
                        // The item must already be in the inventory; the altar's answer decides
                        // which of the two other lines prints.
                        ItemDrop.ItemData ofrenda = Buscar(p[1]);
                        Decir(ofrenda == null ? $"You have no {p[1]}." : _altar.UseItem(Jugador, ofrenda) ? "The altar takes the offering." : "The altar refuses it.");
                        break;
                    case "hover": Decir(_altar.GetHoverText()); break;
                    case "attack": Atacar(); break;
                    case "block": Golpear(Atacante(false), 20f, bloquea: true); break;
                    // "hurt 15 ally" deals 15 blunt damage from the nearest living player. Without
                    // the exact word ally, the nearest living non-player is the attacker, and the
                    // damage defaults to 10.
                    case "hurt": Golpear(Atacante(p.Length > 2 && p[2] == "ally"), F(1, 10f), bloquea: false); break;
                    case "globalkey": ZoneSystem.instance.SetGlobalKey(p[1]); break;
                    case "ship": Barco(p[1] == "on"); break;
                    case "pvp": Jugador.SetPVP(p[1] == "on"); break;
                    case "language": Localization.instance.SetLanguage(p[1]); break;
                    case "status": Estado(); break;
                    case "screen": Pantalla(); break;
                    // The rest of the line, rejoined with single spaces, is the button label, so
                    // labels of several words work.
                    case "click": Pulsar(string.Join(" ", p.Skip(1))); EngineLoop.Step(); break;
                    // Any other line goes to the game's console whole, trimmed at the ends but
                    // with its inner spacing kept.
                    default: Console.instance.Escribir(line.Trim()); break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                Decir($"Can't do '{line.Trim()}': {e.Message}");
            }
        }

        /// <summary>
        /// A missing item prefab becomes an ArgumentException, so give and equip report it through
        /// Run's catch.
        /// </summary>
        private static GameObject Item(string prefab) =>
            ObjectDB.instance.GetItemPrefab(prefab) ?? throw new ArgumentException($"No item '{prefab}' in the game data.");

        /// <summary>
        /// Returns the first carried item whose drop prefab has exactly this name, matched
        /// case-sensitively. Items without a drop prefab are skipped, and null means there is none.
        /// </summary>
        private static ItemDrop.ItemData Buscar(string prefab) =>
            Jugador.GetInventory().GetAllItems().FirstOrDefault(i => i.m_dropPrefab != null && i.m_dropPrefab.name == prefab);

        /// <summary>
        /// Living characters other than the local player, nearest first. Both attack and the
        /// attacker choice take the first match from this order.
        /// </summary>
        private static IEnumerable<Character> Otros() => Character.GetAllCharacters().Where(c => c != null && c != Jugador && !c.IsDead())
            .OrderBy(c => Vector3.Distance(c.transform.position, Jugador.transform.position));

        /// <summary>
        /// Returns the nearest living player when aliado is true, and otherwise the nearest living
        /// non-player. It gives null when there is none, which Golpear accepts.
        /// </summary>
        private static Character Atacante(bool aliado) => Otros().FirstOrDefault(c => c.IsPlayer() == aliado);

        /// <summary>The player's own weapon hit, on the nearest character within 4 m in front.</summary>
        private static void Atacar()
        {
            // Reach grows with the target's radius, and the cone spans 60 degrees to each side of
            // facing. A target of radius 0.5 at 4.3 m straight ahead qualifies (4.3 <= 4.5, angle
            // 0), while one to the side at 90 degrees does not. The nearest target that fits wins.
            Character objetivo = Otros().FirstOrDefault(c => Vector3.Distance(c.transform.position, Jugador.transform.position) <= 4f + c.GetRadius()
                && Vector3.Angle(Jugador.transform.forward, c.transform.position - Jugador.transform.position) < 60f);
            if (objetivo == null) { Decir("Nothing in front to hit."); return; }
            ItemDrop.ItemData arma = Jugador.GetCurrentWeapon();
            var hit = new HitData { m_damage = arma.GetDamage(), m_skill = arma.m_shared.m_skillType, m_hitType = HitData.HitType.PlayerHit,
                m_point = objetivo.GetCenterPoint(), m_dir = Jugador.transform.forward, m_pushForce = 5f, m_blockable = true, m_dodgeable = true };
            hit.SetAttacker(Jugador);
            // The hit is passed by ref, so the player's status effects can change it before it
            // lands.
            Jugador.GetSEMan().ModifyAttack(hit.m_skill, ref hit);
            objetivo.Damage(hit);
        }

        /// <summary>A blunt hit on the player from the given attacker, with the guard up or down.</summary>
        private static void Golpear(Character atacante, float danio, bool bloquea)
        {
            // With no attacker the hit travels along -z, as if from something in front of a player
            // who faces +z. Otherwise it runs from the attacker toward the player.
            var hit = new HitData { m_damage = new HitData.DamageTypes { m_blunt = danio }, m_hitType = HitData.HitType.EnemyHit, m_blockable = true,
                m_point = Jugador.GetCenterPoint(), m_dir = atacante != null ? Jugador.transform.position - atacante.transform.position : Vector3.back };
            hit.SetAttacker(atacante);
            // Blocking holds only for this hit. The finally clears it even if Damage throws, so it
            // never carries into later commands.
            Jugador.m_bloqueando = bloquea;
            try { Jugador.Damage(hit); }
            finally { Jugador.m_bloqueando = false; }
        }

        private static void Barco(bool subir)
        {
            // The ship from an earlier ship command is destroyed first, so there is at most one,
            // and "ship on" twice gives a fresh one.
            if (Jugador.m_standingOnShip != null) Object.Destroy(Jugador.m_standingOnShip.gameObject);
            // Makes a new Karve at the player's position with no rotation, or sets null for off.
            Jugador.m_standingOnShip = subir ? Object.Instantiate(ZNetScene.instance.GetPrefab("Karve"), Jugador.transform.position, Quaternion.identity).GetComponent<Ship>() : null;
        }

        /// <summary>
        /// Players are named by their player name. Other characters get their localized name plus
        /// their ZDO id, so two of the same kind print apart.
        /// </summary>
        private static string Nombre(Character c) => c is Player pj ? pj.GetPlayerName() : $"{Localization.instance.Localize(c.m_name)}#{c.GetZDOID().ID}";

        /// <summary>
        /// Lists each effect with its remaining time to one decimal, such as "name 4.5s".
        /// </summary>
        private static string Estados(Character c) => string.Join(", ", c.GetSEMan().GetStatusEffects()
            .Select(se => $"{Localization.instance.Localize(se.m_name)} {se.GetRemaningTime():0.0}s"));

        /// <summary>
        /// Prints the player, every other character, leftover spawned objects, the weather, the
        /// ship and the messages new since the last call. It is the only method that moves
        /// _mensajesVistos.
        /// </summary>
        private void Estado()
        {
            Player j = Jugador;
            string datos = string.Join(", ", j.m_customData.Select(d => $"{d.Key}={d.Value}"));
            string habilidades = string.Join(", ", j.GetSkills().Niveles.Select(s => $"{Localization.instance.Localize(Skills.GetSkillName(s.Key))} {s.Value:0.#}"));
            Decir($"Player {j.GetPlayerName()}: health {j.GetHealth():0.#}/{j.GetMaxHealth():0}, stamina {j.GetStamina():0}/{j.m_maxStamina:0}, " +
                  $"weapon {j.GetCurrentWeapon()?.m_dropPrefab?.name}, shield {j.GetLeftItem()?.m_dropPrefab?.name ?? "-"}, pos {j.transform.position}, pvp {(j.IsPVPEnabled() ? "on" : "off")}");
            Decir($"  data [{datos}]");
            Decir($"  skills [{habilidades}]");
            Decir($"  states [{Estados(j)}]");
            // Unlike Otros, this keeps dead characters, so they print marked as dead.
            foreach (Character c in Character.GetAllCharacters().Where(c => c != null && c != j))
            {
                // Prints "-" when the character has no MonsterAI or its target is gone.
                string objetivo = c.GetComponent<MonsterAI>()?.GetTargetCreature() is Character t && t != null ? Nombre(t) : "-";
                Decir($"{Nombre(c)}: health {c.GetHealth():0.#}/{c.GetMaxHealth():0}{(c.IsDead() ? " dead" : "")}{(c.IsStaggering() ? " staggered" : "")}, " +
                      $"states [{Estados(c)}], pos {c.transform.position}, target {objetivo}");
            }
            // Lists topmost objects named "(Clone)", which are copies made by Instantiate, that
            // are not a character, an altar or a ship. Each prints with its position and x scale.
            Decir("Effects: " + string.Join(", ", EngineLoop.FindObjects<Component>().Select(c => Raiz(c.transform).gameObject).Distinct()
                .Where(g => g.name.EndsWith("(Clone)") && g.GetComponent<Character>() == null && g.GetComponent<OfferingBowl>() == null && g.GetComponent<Ship>() == null)
                .Select(g => $"{g.name} {g.transform.position} x{g.transform.localScale.x:0.##}")));
            Decir($"Weather: {EnvMan.instance.GetCurrentEnvironment()}");
            if (j.m_standingOnShip != null) Decir($"Ship: speed {j.m_standingOnShip.GetSpeed():0.0} m/s");
            List<string> mensajes = MessageHud.instance.m_mensajes;
            // Rich-text tags are stripped, so "<b>Hi</b>" prints as "Hi".
            Decir("Messages: " + string.Join(" | ", mensajes.Skip(_mensajesVistos).Select(m => Regex.Replace(m, "<[^>]+>", ""))));
            _mensajesVistos = mensajes.Count;
        }

        /// <summary>
        /// Climbs parents until it reaches the topmost transform.
        /// </summary>
        private static Transform Raiz(Transform t) => t.parent == null ? t : Raiz(t.parent);

        /// <summary>What a player would see of the mod's UI: the active texts and images of the HUD and of open windows.</summary>
        private static void Pantalla()
        {
            // The HUD comes first, then the mod's canvas; a root that does not exist yet is
            // skipped.
            foreach (GameObject raiz in new[] { Hud.instance.m_rootObject, GUIManager.CustomGUIFront })
                if (raiz != null) Mostrar(raiz.transform, 0);
        }

        private static void Mostrar(Transform t, int nivel)
        {
            // An inactive object hides its whole subtree, children included.
            if (!t.gameObject.activeSelf) return;
            // Indents two spaces per level of depth.
            string sangria = new string(' ', nivel * 2);
            // Each object prints at most one line, checked as text, then button, then image. A
            // button that cannot be pressed is marked selected, and an image shows its fill only
            // when it is below 1, such as 0.25.
            if (t.GetComponent<Text>() is Text texto && texto.enabled && texto.text.Length > 0)
                Decir($"{sangria}[text] {Regex.Replace(texto.text, "<[^>]+>", "").Replace("\n", " / ")}");
            else if (t.GetComponent<Button>() is Button boton)
                Decir($"{sangria}[button{(boton.interactable ? "" : ", selected")}]");
            else if (t.GetComponent<Image>() is Image imagen && imagen.enabled && imagen.sprite != null)
                Decir($"{sangria}[image] {t.name}: {imagen.sprite.name}{(imagen.fillAmount < 1f ? $" {imagen.fillAmount:0.00}" : "")}");
            // Children are walked whether or not this object printed a line.
            foreach (Transform hijo in t) Mostrar(hijo, nivel + 1);
        }

        private static void Pulsar(string etiqueta)
        {
            // Only buttons on the mod's canvas are searched. The first one whose child text equals
            // the label, ignoring case, is taken.
            Button boton = GUIManager.CustomGUIFront?.GetComponentsInChildren<Button>().FirstOrDefault(b =>
                string.Equals(b.GetComponentInChildren<Text>()?.text, etiqueta, StringComparison.OrdinalIgnoreCase));
            // A button that cannot be pressed counts as not found.
            if (boton == null || !boton.interactable) { Decir($"No button '{etiqueta}' to click."); return; }
            boton.onClick.Invoke();
        }
    }
}
