// The engine's part of the start: runs frames at 60 a second, hands typed input to the game, prints its state.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// Set by the Application.quitting handler. Once it is true, Wait stops running frames and the
    /// command loop in Program stops reading input.
    /// </summary>
    public bool Quit;

    public Host(int? seed = null)
    {
        // The engine is reset before anything registers or loads. Scenes are registered before the
        // first LoadScene, which asks for "Menu" by name.
        Engine.Reset();
        // With a seed, UnityEngine.Random gives the same sequence on every run. Without one it is
        // not seeded here.
        if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
        Application.quitting += () => Quit = true;
        Scenes.Register();
        SceneManager.LoadScene("Menu");
    }

    public void Wait(float seconds)
    {
        // Seconds are turned into frames at 60 a second and rounded, so 0.5 runs 30 frames and
        // 1.01 (60.6) runs 61. The loop ends early once Quit is set.
        for (int i = 0; i < Math.Round(seconds * 60) && !Quit; i++) Engine.Frame();
    }

    static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    static PlayerInputController PlayerInput() => GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerInputController>();

    /// <summary>
    /// A held input is sent with the Performed phase and a released one with Canceled, which is the
    /// phase the context's canceled property tests.
    /// </summary>
    static InputAction.CallbackContext Context(object value, bool held) =>
        new InputAction.CallbackContext(value, held ? InputActionPhase.Performed : InputActionPhase.Canceled);

    /// <summary>
    /// Invariant culture makes "0.5" parse the same whatever the machine's locale.
    /// </summary>
    static float Number(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

    static Vector2 Vector(string[] args) => new Vector2(Number(args[0]), Number(args[1]));

    public void Run(string line)
    {
        // Blank lines and lines starting with # do nothing. The first word picks the command and
        // args holds the later words. rest is everything after the command with inner spaces kept,
        // so "type two words" sets the field to "two words".
        line = line.Trim();
        if (line == "" || line.StartsWith("#")) return;
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var args = words.Skip(1).ToArray();
        var rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "wait": Wait(Number(args[0])); break;
            case "scene": SceneManager.LoadScene(rest); break;
            case "click": Click(rest); break;
            case "type": Find<LoginPanel>().inp.text = rest; break;
            case "key":
                // Key names are matched without case, so "space" gives KeyCode.Space. One frame
                // runs right after the press, and the same goes for scroll.
                Input.PressKey(Enum.Parse<KeyCode>(rest, true));
                Engine.Frame();
                break;
            case "scroll":
                Input.Scroll(Number(rest));
                Engine.Frame();
                break;
            // "move 0 0" sends a zero vector as Canceled, and any other vector is sent as
            // Performed.
            case "move": PlayerInput().GetMoveInput(Context(Vector(args), Vector(args) != Vector2.zero)); break;
            case "aim": PlayerInput().GetRotateInput(Context(Vector(args), true)); break;
            // Only the word "on" counts as pressed and sends true as Performed. Any other word
            // sends false as Canceled.
            case "shoot": PlayerInput().GetShootInput(Context(rest == "on", rest == "on")); break;
            case "dash": PlayerInput().GetDashInput(Context(rest == "on", rest == "on")); break;
            // "on" connects a new Gamepad and any other word leaves no pad connected.
            case "pad": Gamepad.current = rest == "on" ? new Gamepad() : null; break;
            // The first argument is Type.Method and the rest are that method's arguments.
            case "call": Call(args[0], args.Skip(1).ToArray()); break;
            case "status": Console.WriteLine(Status()); break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
    }

    // What each button of the lost scenes is wired to.
    void Click(string button)
    {
        // Stays null when the button name is unknown or its panel is not found, so a message is
        // printed instead of a click.
        Action pressed = null;
        switch (button)
        {
            case "start": if (Find<MenuPanel>() is MenuPanel m) pressed = m.OnStartGameButtonDown; break;
            case "exit": if (Find<MenuPanel>() is MenuPanel e) pressed = e.OnExitGameButtonDown; break;
            case "confirm": if (Find<LoginPanel>() is LoginPanel l) pressed = l.OnConfirmButton; break;
            // Besides the panel's own handler, "play" sets the game state and turns on generation,
            // all in the same frame.
            case "play":
                if (Find<StartGamePanel>() is StartGamePanel s)
                    pressed = () =>
                    {
                        s.OnStartGameButtonDown();
                        GameManager.Instance.SetGameState(true);
                        Find<PlayerController>().SetGenerate(true);
                    };
                break;
            case "quit": if (Find<Exit>() is Exit q) pressed = q.QuitGame; break;
        }
        if (pressed == null) Console.WriteLine($"no button '{button}' in {Scenes.Current}");
        else Engine.Frame(pressed);
    }

    // A public method of the first live component of that type, as an animation event or a button calls it.
    void Call(string target, string[] args)
    {
        // Splitting at the last dot lets a namespaced type name keep its own dots.
        var dot = target.LastIndexOf('.');
        // The full name is looked up in GameManager's assembly first, then a plain class name in
        // Engine's assembly. First throws when neither matches, and Program reports that as a
        // failed command.
        var type = typeof(GameManager).Assembly.GetType(target.Substring(0, dot))
            ?? typeof(Engine).Assembly.GetTypes().First(t => t.Name == target.Substring(0, dot));
        var found = typeof(UnityEngine.Object).GetMethod("FindObjectOfType").MakeGenericMethod(type).Invoke(null, null);
        // The method is chosen by name and argument count alone, so when two overloads have the
        // same count, the first one listed wins.
        var method = type.GetMethods().First(m => m.Name == target.Substring(dot + 1) && m.GetParameters().Length == args.Length);
        // Each string is converted to its parameter's type, so "10" becomes 10f for a float
        // parameter. A string that cannot be converted throws here, before any frame runs.
        var values = method.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        if (found == null) Console.WriteLine($"no {type.Name} in {Scenes.Current}");
        else Engine.Frame(() =>
        {
            var result = method.Invoke(found, values);
            // Only a non-void result is printed.
            if (method.ReturnType != typeof(void)) Console.WriteLine(result);
        });
    }

    public static string Status()
    {
        // Each field falls back to "-" when its object is missing (kills to 0, gaming to false),
        // so the line can be printed in any scene.
        var player = GameObject.FindGameObjectWithTag("Player");
        var manager = GameManager.Instance;
        var gas = Find<PlayerGasInfo>();
        var sea = Find<PlayerController>();
        // The sea player's dialo is used first; on land it is the DIA object of PlayerControlLand.
        // When that object is active, the Text on its first child is printed.
        var dialogue = sea != null ? sea.dialo : Find<PlayerControlLand>()?.DIA?.transform;
        var audio = manager != null ? manager.GetComponent<AudioSource>() : null;
        // bar reads "green", "red", both joined or nothing. gas counts stored gases per type in
        // order of first appearance, so O2, O2, CO2 gives "O2x2,CO2x1".
        return string.Join(" ",
            $"scene={Scenes.Current}",
            $"pos={(player != null ? ((Vector2)player.transform.position).ToString() : "-")}",
            $"hp={(manager != null ? manager.hpbar.CurHp + "/" + manager.hpbar.MaxHp : "-")} bar={(manager == null ? "-" : (manager.hpbar.greenBar.activeSelf ? "green" : "") + (manager.hpbar.redBar.activeSelf ? "red" : ""))}",
            $"gas={(gas != null && gas.gasList != null ? string.Join(",", gas.gasList.GroupBy(g => g).Select(g => g.Key + "x" + g.Count())) + " cur=" + gas.curGasType : "-")}",
            $"depth={(manager != null ? manager.meterDepthText.text : "-")} clip={(audio != null && audio.clip != null ? audio.clip.name : "-")}",
            $"kills={(manager != null ? manager.KillFishNum : 0)} enemies={GameObject.FindGameObjectsWithTag("Enemy").Length}",
            $"gaming={(manager != null && manager.IsGaming)} player={(manager != null ? manager.curPlayer : "-")}",
            $"scheme={(player != null ? player.GetComponent<PlayerInput>().currentControlScheme : "-")} cursor={Cursor.lockState}",
            $"dialogue={(dialogue != null && dialogue.gameObject.activeSelf ? "\"" + dialogue.GetChild(0).GetComponent<Text>().text + "\"" : "-")}");
    }
}
