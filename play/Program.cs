// The console host that stands where Unity's player would: it loads main_menu, reads typed
// commands, runs frames of the engine stand-in (stubs/UnityEngine) and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Printed after any command that is not recognised or whose arguments fail to parse, so it
    /// serves as the usage message.
    /// </summary>
    const string Help = "commands: move V H S (hold Vertical V and Horizontal H, -1..1, for S seconds) | press KEY (Space, E, LeftShift, LeftControl) | click TEXT | wait S | quit";

    public static void Main()
    {
        // Load runs the frames that build main_menu and start its behaviours before the first
        // screen is printed.
        Scenes.Load("main_menu");
        Console.Write(Screen());
        string line;
        // The quit flag is checked before each read, so a click on the Quit button ends the loop
        // only after the screen for that command has printed.
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Do(line);
            Console.Write(Screen());
        }
    }

    /// <summary>Runs one typed command.</summary>
    public static void Do(string line)
    {
        // A limit of 2 keeps everything after the first space in words[1], so click can match a
        // label that contains spaces.
        string[] words = line.Trim().Split(' ', 2);
        try
        {
            switch (words[0])
            {
                case "move":
                    // For example, move 1 0 0.5 holds Vertical at 1 for 0.5 seconds, which Run
                    // turns into 25 frames of 0.02 seconds.
                    float[] v = words[1].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Number).ToArray();
                    Engine.SetAxis("Vertical", v[0]);
                    Engine.SetAxis("Horizontal", v[1]);
                    Run(v[2]);
                    // The axes go back to 0 so that later press or wait commands do not keep the
                    // player walking.
                    Engine.SetAxis("Vertical", 0);
                    Engine.SetAxis("Horizontal", 0);
                    return;
                case "press":
                    Engine.Press(Enum.Parse<KeyCode>(words[1], true));
                    // The key counts as down for this one frame only, because Frame clears the
                    // pressed keys at its end.
                    Engine.Frame();
                    return;
                case "click":
                    // The text matches as a case-sensitive substring of either the object name or
                    // the label, and the first match in scene order wins, so "click Start" picks
                    // the button named Start.
                    Button button = Buttons().FirstOrDefault(b => b.gameObject.name.Contains(words[1]) || Label(b).Contains(words[1]));
                    if (button == null)
                    {
                        Console.WriteLine("no such button");
                        return;
                    }
                    button.onClick.Invoke();
                    // A click may request a scene load, which takes effect at the end of the first
                    // frame; the second frame sends OnEnable and Start to the new scene's
                    // behaviours.
                    Engine.Frame();
                    Engine.Frame();
                    return;
                case "wait":
                    Run(Number(words[1]));
                    return;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) { }
        // Reached after a command fails with one of the caught errors, such as an unknown key
        // name, a bad number or a missing argument, or when the first word matches no case.
        Console.WriteLine(Help);
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Run(float seconds)
    {
        // The frame count is seconds divided by 0.02 and rounded, so wait 1 runs 50 frames.
        for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++) Engine.Frame();
    }

    /// <summary>The first component of that type on each active object of the scene.</summary>
    public static IEnumerable<T> All<T>() where T : class => Engine.Objects.Select(g => g.GetComponent<T>()).Where(c => c != null);

    /// <summary>The buttons a player can click: active, on no disabled canvas.</summary>
    static IEnumerable<Button> Buttons() => All<Button>().Where(b => b.gameObject.GetComponentInParent<Canvas>()?.enabled != false);

    /// <summary>
    /// Takes the first Text on the button or its children, with line breaks turned into spaces; a
    /// button with no Text gives an empty label.
    /// </summary>
    static string Label(Button b) => b.gameObject.GetComponentInChildren<Text>()?.text.Replace("\n", " ") ?? "";

    /// <summary>
    /// Used only after a PlayerController has been found, that is, in level2, where Scenes builds
    /// each of the named Text objects.
    /// </summary>
    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    public static string Screen()
    {
        var s = new StringBuilder("--\n");
        foreach (Button b in Buttons()) s.AppendLine("button " + b.gameObject.name + (Label(b) == "" ? "" : ": " + Label(b)));
        // The presence of a player tells level2 apart from the menu, so the menu screen lists only
        // its buttons.
        PlayerController player = All<PlayerController>().FirstOrDefault();
        if (player == null) return s.ToString();
        s.AppendLine("prompt: " + Text("PickupText"));
        // fillAmount runs from 0 to 1 and is shown as a percent, so 0.734 prints as 73%.
        s.AppendLine(Text("ScoreText") + ", awakeness " + Math.Round(GameObject.Find("EnergyBarEmpty").GetComponent<Image>().fillAmount * 100) + "%");
        s.AppendLine("Player " + player.transform.position);
        // Prints the class name of Mom's current state, for example PatrolState.
        foreach (AiFsm mom in All<AiFsm>()) s.AppendLine("Mom " + mom.transform.position + " " + mom.state.GetType().Name);
        foreach (Collectible c in All<Collectible>()) s.AppendLine("pickup " + c.type.displayName + " " + c.transform.position);
        foreach (Usable u in All<Usable>()) s.AppendLine("usable " + u.displayName + " " + u.transform.position);
        foreach (Hideable h in All<Hideable>()) s.AppendLine("hideout " + h.description + " " + h.transform.position);
        s.AppendLine("HomeZone " + GameObject.FindGameObjectWithTag("HomeZone").transform.position);
        // The final score appears only once the game-over canvas has been enabled.
        if (GameObject.Find("GameOverCanvas").GetComponent<Canvas>().enabled) s.AppendLine("end: " + Text("FinalScore").Replace("\n", " "));
        return s.ToString();
    }
}
