/*
 * Prints the client's visible state to standard output and turns typed lines into the same calls
 * the game's own input makes. Start subscribes print handlers to scene loads, view show and hide,
 * log-in, popups, chat and started sounds, hooks Watch onto EngineLoop.Ticked and starts a
 * background reader. The reader thread never runs a command; it posts each line through
 * EngineLoop.Post, so Run and everything it touches executes on the frame loop alongside Watch.
 * Watch compares the spawned identities and the notice history with the static fields on each
 * tick. Commands find models, methods and scene objects by name through reflection and scene
 * search, and any exception a command throws is printed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Barebones.MasterServer;
using EVLAVIK;
using Game;
using Mirror;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityStandardAssets.CrossPlatformInput;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// The client's screen and input, for Unity's renderer and input are not rebuilt. It prints each scene as it
    /// loads, the log-in to the master, each view as the ViewManager shows or hides it (with its model's properties),
    /// each native popup with its actions, each character as it appears, is named or leaves, each notice and chat line
    /// of the hall and the fps counter when it is switched on; and it reads typed commands (help lists them) that do
    /// what a click on a view's button, a typed field, a press on a world object, a drag of an inventory emoji, the
    /// joystick or the chat's field does. A reader thread takes the lines; they run on the frame loop.
    /// </summary>
    public static class ClientConsole
    {
        /// <summary>
        /// Printed word for word by the help command. Run also lets a double-quoted run count as
        /// one argument, so a value with spaces can be typed in quotes.
        /// </summary>
        private const string Help = @"help                             this list
views                            the views on screen
models                           every model made so far
view <model>                     a model's properties; <model> may be a path to a list item: StoreUIModel.Items[0]
call <model> <method> [args]     calls a model's public method (a click on its view's button)
set <model> <property> <value>   sets a model's property through its setter (a typed field, a toggle)
popup [n|title]                  the popup on screen; with an action (number or title), chooses it
players                          the characters here: netId, name, position (* the local player), once shown head,body,legs,vehicle
objects                          the level objects the input reaches
drop <emojiId> <netId|object>    drags an inventory emoji onto a character or an object and lets go
tap <object>                     taps an object's spot (check-in points)
click <object>                   presses a world button (an object's SpriteButton) or a hall button (UI Button)
move <x> <y> [seconds]           holds the joystick (axes -1..1) for the seconds given or until 'move 0 0'
chat <text>                      sends a line to the hall's chat (the chat box's field and send button)
sounds                           the sounds started since the last look: clip (source)
quit                             quits";

        /// <summary>
        /// The name Watch last saw for each netId, which lets each tick tell a new identity
        /// (spawn), a changed name (name) and one gone from NetworkIdentity.spawned (despawn). An
        /// identity without ICharacter is stored as the empty string.
        /// </summary>
        private static readonly Dictionary<uint, string> _characters = new Dictionary<uint, string>();
        /// <summary>
        /// The name OnShown types into the first name box shown; it is cleared on use, so the box
        /// is filled only once, and null means it is never filled.
        /// </summary>
        private static string _name;
        /// <summary>
        /// The Time.time at which Watch lets the joystick go; float.MaxValue means hold until the
        /// next move. For example, 'move 1 0 2' at time 10 sets 12, and the first tick at or after
        /// 12 calls Move(0, 0, 0), which sets it back to MaxValue.
        /// </summary>
        private static float _releaseAt = float.MaxValue;
        /// <summary>
        /// The last notice printed. It is matched by reference rather than by text, so a repeated
        /// message that is a separate string object still counts as new.
        /// </summary>
        private static string _lastNotice;
        /// <summary>
        /// Filled by the AudioSource.Started handler and emptied each time the sounds command
        /// prints it, so each look shows only the sounds started since the one before.
        /// </summary>
        private static readonly List<string> _sounds = new List<string>();

        /// <param name="name">Typed into the name box when the game opens it.</param>
        public static void Start(string name)
        {
            _name = name;
            SceneManager.sceneLoaded += (scene, mode) => Print("[scene] " + scene.name);
            ViewManager.Instance.ViewShown += OnShown;
            ViewManager.Instance.ViewHidden += (view, model) => Print("[hide] " + model.GetType().Name);
            Msf.Client.Auth.LoggedIn += () => Print("[login] " + Msf.Client.Auth.AccountInfo.Username);
            // Same format as the popup command without arguments, numbered so that 'popup n' can
            // pick the nth action.
            MNPopup.Shown += popup => Print($"[popup] {popup.Title}: {popup.Message} | {Actions(popup)}");
            EngineLoop.Ticked += Watch;
            // The chat manager is reachable only once the network manager has set up its services,
            // so the chat handler is attached from that event rather than here.
            ClientNetworkManager.OnInitAllServices += services =>
                ((IClientChatManager)services.GetService<ClientChatManager>()).OnChatMessage += m => Print($"[chat] {m.SenderNetId} {m.Text}");
            // A clip may be null and then prints an empty name; the source is named by its full
            // hierarchy path, as the objects command prints it.
            AudioSource.Started += (source, clip) => _sounds.Add($"{clip?.name} ({PathOf(source.transform)})");
            // A background thread, so that a reader blocked on standard input does not keep the
            // process alive after the game quits.
            new Thread(Read) { IsBackground = true, Name = "Console" }.Start();
        }

        private static void Read()
        {
            string line;
            // ReadLine returns null at the end of input, which ends the loop and the thread. Each
            // line is copied into a local declared inside the loop, because the closures would
            // otherwise share the one outer variable.
            while ((line = Console.In.ReadLine()) != null)
            {
                string command = line;
                // Models, views and Unity objects are used only from the frame loop, so the line
                // is posted there instead of run on this thread.
                EngineLoop.Post(() => Run(command));
            }
        }

        private static void OnShown(View view, DictionaryModel model)
        {
            Print("[show] " + Describe(model, "    "));
            // The name is wrapped in quotes so that a name with spaces stays one word for Run's
            // splitter. The set is posted before the call, so the model holds the name by the time
            // ChangeName runs.
            if (model is InputNameBoxModel && _name != null)
            {
                string name = _name;
                _name = null;
                EngineLoop.Post(() => Run($"set InputNameBoxModel Name \"{name}\""));
                EngineLoop.Post(() => Run("call InputNameBoxModel ChangeName"));
            }
        }

        /// <summary>The characters that appear, are named or leave; the joystick let go when its time is up.</summary>
        private static void Watch()
        {


            // Only live, client-side identities count. ToList copies the pairs before the loop, so
            // the dictionary is not enumerated while prints run.
            foreach (KeyValuePair<uint, NetworkIdentity> pair in NetworkIdentity.spawned.Where(p => p.Value != null && p.Value.isClient).ToList())
            {
                string name = pair.Value.GetComponent<ICharacter>()?.Name ?? "";
                // A first sighting prints the full character line; a later one prints only when
                // the name differs. For example, '' turning into "Guest" on netId 7 prints "[name]
                // 7 Guest".
                if (!_characters.TryGetValue(pair.Key, out string known))
                    Print($"[spawn] {Character(pair.Value)}");
                else if (name != known)
                    Print($"[name] {pair.Key} {name}");
                _characters[pair.Key] = name;
            }
            // The keys are copied first, because removing entries from a Dictionary while
            // enumerating its keys throws.
            foreach (uint netId in _characters.Keys.Where(id => !NetworkIdentity.spawned.ContainsKey(id)).ToList())
            {
                _characters.Remove(netId);
                Print($"[despawn] {netId}");
            }
            // A timed move ends here, on the first tick at or past its deadline; an untimed move
            // keeps _releaseAt at MaxValue and never matches.
            if (Time.time >= _releaseAt)
                Move(0f, 0f, 0f);
            // With no notification manager the list is empty, so nothing prints and _lastNotice
            // keeps its value.
            List<string> notices = NotificationManager.Instance == null ? new List<string>() : NotificationManager.Instance.HistoryMessage.ToList();
            // This is -1 when the last printed notice is not in the history, and then Skip(0)
            // prints the whole list. For example, history [a, b, c] with _lastNotice b gives 1,
            // and only c prints.
            int seen = notices.FindLastIndex(n => ReferenceEquals(n, _lastNotice));
            foreach (string notice in notices.Skip(seen + 1))
                Print("[notice] " + notice);
            // An empty history keeps the old marker.
            _lastNotice = notices.LastOrDefault() ?? _lastNotice;
        }

        private static void Run(string line)
        {
            // A double-quoted run is one word without its quotes. For example, 'set M Name "Big
            // Cat"' gives [set, M, Name, Big Cat], and "" gives an empty word.
            List<string> words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToList();
            if (words.Count == 0)
                return;
            // Missing arguments (index out of range), bad numbers, unknown models or objects and
            // exceptions from called methods all land in the catch. One bad line prints an error
            // and the loop goes on.
            try
            {
                string[] args = words.Skip(1).ToArray();
                // The command word matches in any case; the arguments are passed as typed.
                switch (words[0].ToLowerInvariant())
                {
                    case "help": Print(Help); break;
                    case "views": Print(string.Join("\n", ViewManager.Instance.Views.Where(v => v.IsShowing()).Select(v => v.model.GetType().Name))); break;
                    case "models": Print(string.Join("\n", ModelManager.Instance.Models.Select(m => m.GetType().Name))); break;
                    case "view": Print(Describe(Model(args[0]), "    ")); break;
                    case "call": Call(Model(args[0]), args[1], args.Skip(2).ToArray()); break;
                    case "set": Set(Model(args[0]), args[1], args[2]); break;
                    // The remaining words are joined again with single spaces, so an action title
                    // with spaces needs no quotes.
                    case "popup": Popup(args.Length > 0 ? string.Join(" ", args) : null); break;
                    case "players": Print(string.Join("\n", NetworkIdentity.spawned.Values.Where(i => i != null && i.isClient).Select(Character))); break;
                    case "objects": Objects(); break;
                    case "drop": Drop(int.Parse(args[0]), args[1]); break;
                    // Presses the screen point over the middle of the first CastReceiver in the
                    // object or its children; Spot throws when there is none.
                    case "tap": Input.Press(ScreenPoint(Spot(Find(args[0]).GetComponentInChildren<CastReceiver>()))); break;
                    case "click": Click(Find(args[0])); break;
                    // Seconds default to 0, which holds the axes until the next move.
                    case "move": Move(Number(args[0]), Number(args[1]), args.Length > 2 ? Number(args[2]) : 0f); break;
                    // The services are looked up in the scene on each call. The text is the words
                    // joined with single spaces, so runs of spaces collapse unless the text is
                    // quoted.
                    case "chat": ((IClientChatManager)((IServices)Object.FindObjectOfType<Services>()).GetService<ClientChatManager>()).SendMessage(0, default, string.Join(" ", args)); break;
                    // Clearing right after printing makes each call show only the sounds started
                    // since the last one.
                    case "sounds": Print(string.Join("\n", _sounds)); _sounds.Clear(); break;
                    case "quit": Application.Quit(); break;
                    default: Print("[error] no command " + words[0] + "; help lists them"); break;
                }
            }
            catch (Exception e)
            {
                // Reflection wraps a called method's exception in TargetInvocationException, so
                // the inner exception is reported; only the first line of its stack trace is
                // printed.
                Exception cause = e is TargetInvocationException { InnerException: { } inner } ? inner : e;
                Print($"[error] {line}: {cause.GetType().Name}: {cause.Message} {cause.StackTrace?.Split('\n')[0].Trim()}");
            }
        }

        /// <summary>A model by its type's name, or a path from it through properties and list items (Items[2]).</summary>
        private static DictionaryModel Model(string path)
        {
            // The first segment picks a model by type name in any case; each later segment reads a
            // public property by its exact name, and a segment like 'Items[2]' then takes item 2
            // of the ListModel. A missing step leaves current null for the rest of the walk, so
            // the only failure is the final ArgumentException, which is also thrown when the end
            // is not a DictionaryModel.
            string[] parts = path.Split('.');
            object current = ModelManager.Instance.Models.FirstOrDefault(m => m.GetType().Name.Equals(parts[0], StringComparison.OrdinalIgnoreCase));
            foreach (string part in parts.Skip(1))
            {
                // Matches only a whole 'word[digits]' segment; anything else is read as a plain
                // property name.
                Match item = Regex.Match(part, @"^(\w+)\[(\d+)\]$");
                current = current?.GetType().GetProperty(item.Success ? item.Groups[1].Value : part)?.GetValue(current);
                if (item.Success)
                    current = (current as ListModel)?.Cast<object>().ElementAtOrDefault(int.Parse(item.Groups[2].Value));
            }
            return current as DictionaryModel ?? throw new ArgumentException("no model " + path + " (models lists them)");
        }

        private static void Call(DictionaryModel model, string name, string[] args)
        {
            // Takes the first method in GetMethods order whose name matches in any case and whose
            // parameters fit: at least as many as the arguments given, with all the rest optional.
            // IsSpecialName leaves out property accessors and operators, so a property's setter is
            // reached only through set.
            MethodInfo method = model.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && !m.IsSpecialName
                    && args.Length <= m.GetParameters().Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional))
                ?? throw new ArgumentException($"{model.GetType().Name} has no public method {name} taking {args.Length} argument(s)");
            ParameterInfo[] parameters = method.GetParameters();
            // Parameters not given take their declared defaults; the given ones are converted from
            // text by Convert.
            object result = method.Invoke(model, parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray());
            // A void method prints nothing; a null result prints "null".
            if (method.ReturnType != typeof(void))
                Print($"[result] {Format(result)}");
        }

        private static void Set(DictionaryModel model, string name, string value)
        {
            PropertyInfo property = model.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property?.SetMethod == null)
                throw new ArgumentException($"{model.GetType().Name} has no settable property {name}");
            property.SetValue(model, Convert(value, property.PropertyType));
        }

        /// <summary>
        /// Enums parse by name in any case, and numeric strings also parse. Other types go through
        /// ChangeType with the invariant culture, so "1.5" means one and a half on any locale, and
        /// a type that is not IConvertible throws.
        /// </summary>
        private static object Convert(string value, Type type) =>
            type.IsEnum ? Enum.Parse(type, value, true) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

        private static float Number(string value) => float.Parse(value, CultureInfo.InvariantCulture);

        private static void Popup(string action)
        {
            MNPopup popup = MNPopup.Current;
            if (popup == null)
            {
                Print("no popup");
                return;
            }
            if (action == null)
            {
                Print($"[popup] {popup.Title}: {popup.Message} | {Actions(popup)}");
                return;
            }
            List<string> titles = popup.ActionTitles.ToList();
            // A number within range is the 1-based index that Actions shows; anything else,
            // including a number out of range, is passed as a title. For example, with actions
            // [OK, Cancel], 'popup 2' chooses Cancel, while 'popup 3' chooses an action titled
            // "3".
            popup.Choose(int.TryParse(action, out int n) && n >= 1 && n <= titles.Count ? titles[n - 1] : action);
        }

        /// <summary>
        /// Numbered from 1 to match what the popup command accepts.
        /// </summary>
        private static string Actions(MNPopup popup) => "actions: " + string.Join(", ", popup.ActionTitles.Select((t, i) => $"{i + 1}) {t}"));

        private static void Objects()
        {
            // Gathers what the commands can reach: cast receivers not under a character (drop or
            // tap targets), world SpriteButtons and UI Buttons (click), and trigger colliders
            // (areas the player walks into). FindObjectsOfType returns only active objects.
            IEnumerable<Component> reached = Object.FindObjectsOfType<CastReceiver>().Where(c => c.GetComponentInParent<ICharacter>() == null)
                .Concat<Component>(Object.FindObjectsOfType<SpriteButton>()).Concat(Object.FindObjectsOfType<Button>())
                .Concat(Object.FindObjectsOfType<Collider2D>().Where(c => c.isTrigger));
            // Grouped by GameObject, so an object with several reached components prints once with
            // each of its kinds. A CastReceiver counts as tap when its object has an ICheckinCtrl
            // and as drop otherwise.
            foreach (IGrouping<GameObject, Component> group in reached.GroupBy(c => c.gameObject))
            {
                string kinds = string.Join(",", group.Select(c => c is CastReceiver ? c.GetComponent<ICheckinCtrl>() != null ? "tap" : "drop" : c is SpriteButton || c is Button ? "click" : "area").Distinct());
                Vector3 p = group.Key.transform.position;
                Print($"{PathOf(group.Key.transform)} ({p.x:0.#},{p.y:0.#}) {kinds}");
            }
        }

        /// <summary>What the inventory's drag does: the emoji dropped at the screen point over the target's spot.</summary>
        private static void Drop(int emojiId, string target)
        {
            // A number that is a spawned netId targets that character's cast receiver through its
            // view; anything else, including a number that is not a live netId, is looked up as an
            // object name. Either way, the emoji is dropped at the screen point over the middle of
            // the spot.
            ICastReceiver spot = uint.TryParse(target, out uint netId) && NetworkIdentity.spawned.TryGetValue(netId, out NetworkIdentity identity)
                ? identity.GetComponent<ICharacter>().CharacterView.GetCastReceiver
                : Find(target).GetComponentInChildren<CastReceiver>();
            ((IServices)Object.FindObjectOfType<Services>()).GetService<IInputManager>().DropOnNearestCast(new CastDataSmile(emojiId), ScreenPoint(Spot(spot)));
        }

        /// <summary>What the event system does on a press: the object's pointer handlers (its own, or its button's) get it; a UI button clicks.</summary>
        private static void Click(GameObject go)
        {
            // A UI Button on an active object is clicked directly through onClick, without the
            // pointer path.
            if (go.GetComponent<Button>() is { } button && go.activeInHierarchy)
            {
                button.onClick.Invoke();
                return;
            }
            // Otherwise the object's own pointer-down handlers get the press, or failing those its
            // children's, each with a new PointerEventData. An inactive object, or one with no
            // handlers, throws.
            IPointerDownHandler[] handlers = go.GetComponents<IPointerDownHandler>();
            if (handlers.Length == 0)
                handlers = go.GetComponentsInChildren<IPointerDownHandler>();
            if (handlers.Length == 0 || !go.activeInHierarchy)
                throw new ArgumentException(go.name + " has no button on screen");
            foreach (IPointerDownHandler handler in handlers)
                handler.OnPointerDown(new PointerEventData());
        }

        private static void Move(float x, float y, float seconds)
        {
            // The same named axes the joystick drives.
            CrossPlatformInputManager.SetAxis("Horizontal", x);
            CrossPlatformInputManager.SetAxis("Vertical", y);
            // Zero or negative seconds hold the axes until the next move.
            _releaseAt = seconds > 0f ? Time.time + seconds : float.MaxValue;
        }

        /// <summary>The middle of a spot's area.</summary>
        private static Vector3 Spot(ICastReceiver receiver)
        {
            // The receiver's object must carry a BoxCollider2D. Its centre is the transform
            // position plus the collider offset, with the offset added unscaled.
            var collider = ((Component)(receiver ?? throw new ArgumentException("no spot there"))).GetComponent<BoxCollider2D>();
            return collider.transform.position + (Vector3)collider.offset;
        }

        /// <summary>Where a world point is on the screen of the main (orthographic) camera.</summary>
        private static Vector3 ScreenPoint(Vector3 world)
        {
            Camera camera = Camera.main;
            // Pixels per world unit: an orthographic camera shows 2 × orthographicSize units over
            // the screen height. For example, a height of 1080 and a size of 5 give 108 px per
            // unit, so a point 2 units right of the camera lands at width/2 + 216.
            float pixels = Screen.height / (2f * camera.orthographicSize);
            Vector3 c = camera.transform.position;
            return new Vector3((world.x - c.x) * pixels + Screen.width / 2f, (world.y - c.y) * pixels + Screen.height / 2f);
        }

        /// <summary>An active object by its name or by the end of its path ("Binoculars/Button").</summary>
        private static GameObject Find(string name) =>
            Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.activeInHierarchy && (t.name == name || PathOf(t).EndsWith("/" + name)))
                .Select(t => t.gameObject).FirstOrDefault() ?? throw new ArgumentException("no object " + name + " (objects lists them)");

        /// <summary>
        /// Built from the root down, for example "Level/Bar"; Find and Objects both use this form.
        /// </summary>
        private static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        private static string Character(NetworkIdentity identity)
        {
            ICharacter character = identity.GetComponent<ICharacter>();
            Vector3 p = identity.transform.position;
            CharacterCustomizeController look = character?.CharacterView?.GetCustomizeController();
            // The asterisk marks the local player. The kind is player or bot by interface,
            // otherwise the object's name. The worn ids appear only when the view yields a
            // customize controller; a missing item prints empty between its commas.
            return $"{identity.netId}{(identity.isLocalPlayer ? "*" : "")} {(character is IPlayer ? "player" : character is INewBot ? "bot" : identity.name)} \"{character?.Name}\" ({p.x:0.#},{p.y:0.#})"
                + (look == null ? "" : $" wears {look.ItemsHead?.Id},{look.ItemsBody?.Id},{look.ItemsLegs?.Id},{look.ItemsVehicle?.Id}");
        }

        private static string Describe(DictionaryModel model, string indent)
        {
            // The first line lists every property, with lists shown as their count by Format. Then
            // each list's items follow on their own lines, one indent step deeper, with nested
            // models described the same way.
            string text = model.GetType().Name + " {" + string.Join(", ", model.Properties.Select(p => p.Key + "=" + Format(p.Value))) + "}";
            foreach (KeyValuePair<string, object> list in model.Properties.Where(p => p.Value is ListModel))
                text += string.Concat(((ListModel)list.Value).Cast<object>().Select((item, i) =>
                    "\n" + indent + list.Key + "[" + i + "] " + (item is DictionaryModel m ? Describe(m, indent + "    ") : Format(item))));
            return text;
        }

        /// <summary>
        /// float comes before IFormattable, so floats get at most two decimals: 1.256 prints 1.26
        /// and 2 prints 2. Other numbers use the invariant culture, and strings are quoted.
        /// </summary>
        private static string Format(object value) => value switch
        {
            null => "null",
            string s => "\"" + s + "\"",
            ListModel list => "[" + list.Count + "]",
            float f => f.ToString("0.##", CultureInfo.InvariantCulture),
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => value.ToString()
        };

        private static void Print(string text) => Console.WriteLine(text);

        /// <summary>The frame counter the fps holders show.</summary>
        public sealed class Fps : MonoBehaviour
        {
            /// <summary>
            /// Prints once each time the holder is switched on, not every frame: 1 over the last
            /// frame's time, floored at 1 ms so a zero delta shows 1000. For example, 0.02 s prints
            /// 50.
            /// </summary>
            private void OnEnable() => Print($"[fps] {1f / Mathf.Max(Time.deltaTime, 0.001f):0}");
        }
    }
}
