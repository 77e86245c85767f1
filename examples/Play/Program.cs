// The host: loads the scene, runs it frame by frame and turns typed commands into input (see README).
using System;
using System.IO;
using System.Linq;
using Alrenix.Framework.Menu;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.Level;
using Alrenix.StackJump.Themes;
using Alrenix.StackJump.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Defaults are a save folder under the temp directory, no cohort change and the main
            // scene; each option below replaces one of them.
            string save = Path.Combine(Path.GetTempPath(), "stackjump-save"), cohort = null, scene = "main";
            // Options come in name/value pairs, so a last word without a value is ignored; e.g.
            // "--scene sdk-test --save" loads the test scene and keeps the default save folder.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--save") save = args[i + 1];
                else if (args[i] == "--cohort") cohort = args[i + 1];
                else if (args[i] == "--scene") scene = args[i + 1];
                else { Console.Error.WriteLine("unknown option " + args[i]); return 2; }
            }
            // Made before the engine reset is pointed at it; CreateDirectory leaves an existing
            // folder as it is.
            Directory.CreateDirectory(save);
            Engine.Reset(save);
            // Written before the scene loads; "none" stores an empty string, any other value is
            // stored as given, and without --cohort the stored value is left alone.
            if (cohort != null) PlayerPrefs.SetString("DalmevanSauce_Cohort", cohort == "none" ? "" : cohort);
            // Any scene name other than sdk-test loads the main scene.
            if (scene == "sdk-test") Dalmevan.DalmevanTestScene.Load();
            else Alrenix.StackJump.MainScene.Load();
            // One frame runs before the first command is read.
            Engine.RunFrames(1);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Split on spaces with empty entries dropped, so extra spaces don't matter and
                // blank lines are skipped.
                string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0) continue;
                switch (w[0])
                {
                    // With nothing marked as under the pointer, a mouse press followed by one
                    // frame.
                    case "tap": EventSystem.SetPointerOver(null); Input.PressMouse(); Engine.Frame(); break;
                    // Key names are matched ignoring case.
                    case "key": Input.PressKey(Enum.Parse<KeyCode>(w[1], true)); Engine.Frame(); break;
                    // The optional number picks which match to use, counting from 1; without it
                    // the first match is used.
                    case "click": Click(w[1], w.Length > 2 ? int.Parse(w[2]) : 1); break;
                    case "drag": Drag(w[1], float.Parse(w[2])); break;
                    case "answer":
                        // The remaining words are joined with single spaces, so button labels with
                        // spaces work; the frame runs whether or not a button matched.
                        if (!NPBinding.UI.Answer(string.Join(" ", w.Skip(1)))) Console.WriteLine("no open dialog has that button");
                        Engine.Frame();
                        break;
                    // Seconds are parsed with the invariant culture, so "0.5" reads the same under
                    // any system locale.
                    case "wait": Engine.RunSeconds(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture)); break;
                    case "screen": Screen(); break;
                    // Resets before returning, as at the end of input below.
                    case "quit": Engine.Reset(save); return 0;
                    default: Console.WriteLine("unknown command: " + w[0]); break;
                }
            }
            Engine.Reset(save); // the app closes: its objects are destroyed (and save in OnDestroy), as Unity does on quit
            return 0;
        }

        // The nth (from 1, in creation order) active object of that name with one of the handlers.
        static GameObject FindActive(string name, int nth, params Type[] handlers) =>
            UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
                .Where(g => g.name == name && g.activeInHierarchy && handlers.Any(h => g.GetComponent(h) != null)).Skip(nth - 1).FirstOrDefault();

        // A tap on the nth object of that name, as Unity delivers it: pointer down, up, then click.
        static void Click(string name, int nth)
        {
            // Active Buttons with that name are tried first; only when fewer than nth of them
            // exist does it fall back to any active object with a click or pointer-up handler,
            // e.g. "click Play 2" takes the second active Button named Play.
            GameObject target = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.name == name && b.gameObject.activeInHierarchy).Select(b => b.gameObject).Skip(nth - 1).FirstOrDefault()
                ?? FindActive(name, nth, typeof(IPointerClickHandler), typeof(IPointerUpHandler));
            if (target == null) { Console.WriteLine("no active button " + name); return; }
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            // The target stays marked as under the pointer through the handlers and the frame that
            // follows, and is cleared afterwards.
            EventSystem.SetPointerOver(target);
            foreach (IPointerDownHandler h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            foreach (IPointerUpHandler h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
            foreach (IPointerClickHandler h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
            // The frame runs before the pointer is cleared, so code that checks what is under the
            // pointer during it still sees the target.
            Engine.Frame();
            EventSystem.SetPointerOver(null);
        }

        /// <summary>
        /// Drags the first active object with that name and a drag handler: pointer down, begin
        /// drag, ten drag steps each followed by a frame, then end drag, pointer up and one more
        /// frame.
        /// </summary>
        static void Drag(string name, float dx)
        {
            GameObject target = FindActive(name, 1, typeof(IDragHandler));
            if (target == null) { Console.WriteLine("no active object " + name); return; }
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            // The press point is the starting position, so after the ten steps position minus
            // pressPosition equals (dx, 0).
            data.pressPosition = data.position;
            foreach (IPointerDownHandler h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            foreach (IBeginDragHandler h in target.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
            for (int i = 0; i < 10; i++)
            {
                // Each step moves dx/10, e.g. dx 50 gives ten steps of 5 that add up to 50.
                data.delta = new Vector2(dx / 10f, 0f);
                data.position += data.delta;
                foreach (IDragHandler h in target.GetComponents<IDragHandler>()) h.OnDrag(data);
                Engine.Frame();
            }
            foreach (IEndDragHandler h in target.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
            foreach (IPointerUpHandler h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
            Engine.Frame();
        }

        /// <summary>
        /// Prints what is visible: texts, toggles, open menus, any open dialog with its buttons,
        /// then character, theme, height and score when their objects exist.
        /// </summary>
        static void Screen()
        {
            // Only Text that is active, enabled and not fully transparent counts as visible.
            foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.gameObject.activeInHierarchy && t.enabled && t.color.a > 0))
                Console.WriteLine("text " + t.name + ": " + t.text);
            foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(t => t.gameObject.activeInHierarchy))
                Console.WriteLine("text " + t.name + ": " + t.text);
            foreach (Toggle t in UnityEngine.Object.FindObjectsOfType<Toggle>().Where(t => t.gameObject.activeInHierarchy))
                Console.WriteLine("toggle " + t.name + ": " + (t.isOn ? "on" : "off"));
            var menus = UnityEngine.Object.FindObjectsOfType<MenuScreenBase>().Where(m => m.menuScreen != null && m.menuScreen.activeInHierarchy).Select(m => m.name).ToList();
            // MainMenu goes first; the menus checked below are appended after the MenuScreenBase
            // names.
            if (MainMenu.instance != null && MainMenu.instance.isOpen) menus.Insert(0, "MainMenu");
            if (LevelSelectMenu.instance != null && LevelSelectMenu.instance.isOpen) menus.Add("LevelSelect");
            if (CharacterMenu.instance != null && CharacterMenu.instance.IsOpen()) menus.Add("CharacterMenu");
            if (Alrenix.Module.Character.CharacterSelect.instance != null && Alrenix.Module.Character.CharacterSelect.instance.isOn) menus.Add("CharacterSelect");
            Console.WriteLine("menus: " + string.Join(", ", menus));
            if (NPBinding.UI.OpenDialog != null)
                Console.WriteLine("dialog: " + NPBinding.UI.OpenDialog.Title + " [" + string.Join("|", NPBinding.UI.OpenDialog.Buttons) + "]");
            // A null selected character is shown as random.
            if (CharacterMenu.instance != null && ThemeBuilder.instance != null)
                Console.WriteLine("character: " + (CharacterMenu.instance.GetSelectedCharacter()?.Name ?? "random") + ", theme: " + ThemeBuilder.instance.getActiveTheme()?.name);
            // Height is the player's y position with two decimals.
            if (Player.Instance != null) Console.WriteLine("height: " + Player.Instance.transform.position.y.ToString("0.00"));
            if (ChunksManager.instance != null) Console.WriteLine("score: " + ChunksManager.instance.Score);
        }
    }
}
