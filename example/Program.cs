// The start: plays the engine's and the scene's part. It builds StartScene as the scene would wire
// it (blank objects, no art), then runs typed commands and prints what changed after each one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// The snapshot from the previous Show, as key to text; Show compares the new snapshot against
    /// it so that only changes are printed.
    /// </summary>
    static Dictionary<string, string> last = new Dictionary<string, string>();

    public static void Main()
    {
        Boot();
        Show();
        string line;
        // The loop ends at the end of input, where ReadLine gives null, or once Engine.quit is set
        // by Application.Quit during a command.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                Command(line);
            }
            catch (Exception e)
            {
                // A failing command only prints its exception type and message, and the loop goes
                // on, so one bad command does not end the session.
                Console.WriteLine(e.GetType().Name + ": " + e.Message);
            }
            // Show runs after failed and unknown commands too; it prints nothing when no value
            // changed.
            Show();
        }
    }

    // Loads StartScene and runs its first frame.
    public static void Boot()
    {
        // Engine.Start builds StartScene and runs Awake; the Frame after it runs the scripts'
        // Start and Update, so the first Show already sees the started menu.
        Engine.Start(BuildStartScene);
        Engine.Frame();
    }

    // click METHOD [BUTTON], key KEY, wait SECONDS or score N.
    public static void Command(string line)
    {
        // Repeated spaces give no empty words; an empty line gives no words at all, so verb is
        // null and the line falls through to unknown command.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string verb = words.FirstOrDefault();
        string word = words.Length > 1 ? words[1] : "";
        if (verb == "click")
        {
            // The third word, when present, names the UIButton that the handler sees as
            // UIButton.current, as in "click OnSoundOnOff OFF".
            Click(word, words.Length > 2 ? words[2] : null);
        }
        else if (verb == "key" && Enum.TryParse(word, out KeyCode key))
        {
            // The key becomes Input.down in the first of the two frames and Input.up in the
            // second, so scripts see GetKeyDown and then GetKeyUp.
            Engine.Press(key);
            Frames(2);
        }
        else if (verb == "wait" && float.TryParse(word, out float seconds))
        {
            // Seconds become 60 frames each, rounded: "wait 0.7" runs 42 frames and "wait 1.1"
            // runs 66; a negative count runs none.
            Frames((int)Math.Round(seconds * 60));
        }
        else if (verb == "score" && int.TryParse(word, out int score))
        {
            BikeController.score = score;
            // One frame runs so that scripts reading the score in their Update have done so before
            // Show prints.
            Frames(1);
        }
        else
        {
            Console.WriteLine("unknown command: " + line);
        }
    }

    static void Click(string method, string button)
    {
        BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
        // DeclaredOnly limits the search to public methods each script type declares itself, so
        // inherited members such as StartCoroutine are never clicked; when two scripts declare the
        // name, the first in Engine.objects order wins.
        MonoBehaviour script = Engine.Scripts().FirstOrDefault(s => s.GetType().GetMethod(method, flags) != null);
        // Set before the check so the handler can read it; when no button is named, the lookup
        // matches nothing and current stays null.
        UIButton.current = Engine.Scripts().OfType<UIButton>().FirstOrDefault(b => b.name == button);
        // A click without a button name is allowed; a named button that no UIButton carries, or a
        // method no script declares, is refused.
        if (script == null || button != null && UIButton.current == null)
        {
            Console.WriteLine("unknown method or button: " + method + " " + button);
            return;
        }
        // The handler runs as the frame's input step, after Start and before Update;
        // DoNotWrapExceptions lets its own exception reach Main's catch instead of a
        // TargetInvocationException.
        Engine.Frame(() => script.GetType().GetMethod(method, flags).Invoke(script, BindingFlags.DoNotWrapExceptions, null, null, null));
        UIButton.current = null;
    }

    static void Frames(int count)
    {
        // Stops early once a frame quits the application, so no frame runs after Quit.
        for (int i = 0; i < count && !Engine.quit; i++)
        {
            Engine.Frame();
        }
    }

    // Prints each shown or hidden object, alpha, text, slider value, position and scale that
    // changed, and the scene and time scale. Values at their default are left out.
    static void Show()
    {
        Dictionary<string, string> now = new Dictionary<string, string>();
        // The scene and timeScale keys have no known suffix, so their default is "shown", which
        // their values never equal; they are stored on every call and printed whenever they
        // change.
        now["scene"] = Application.loadedLevelName;
        now["timeScale"] = Time.timeScale.ToString();
        foreach (GameObject o in Engine.objects)
        {
            // The key is the chain of names from the root, such as "Main/Home/Play", which keeps
            // same-named objects like the two LeftArrow objects apart.
            string path = Path(o.transform);
            // activeSelf, not activeInHierarchy, so a child of a hidden parent still counts as
            // shown.
            Note(now, path, o.activeSelf ? "shown" : "hidden");
            Note(now, path + " position", o.transform.localPosition.ToString());
            Note(now, path + " scale", o.transform.localScale.ToString());
            // The null-conditional gives null when the object has no such component, and Note then
            // stores nothing.
            Note(now, path + " alpha", o.GetComponent<UIPanel>()?.alpha.ToString("0.##"));
            Note(now, path + " value", o.GetComponent<UISlider>()?.value.ToString("0.##"));
            Note(now, path + " text", o.GetComponent<UILabel>()?.text);
        }
        // The union also visits keys present only in the old snapshot, so a value that went back
        // to its default, or an object that is gone after StartScene was rebuilt, is still
        // compared.
        foreach (string key in last.Keys.Union(now.Keys))
        {
            // A missing key stands for its default: a panel whose alpha goes from 0 back to 1 has
            // no key now, reads as "1", differs from the stored "0" and prints "alpha: 1".
            string value = now.GetValueOrDefault(key, Default(key));
            if (value != last.GetValueOrDefault(key, Default(key)))
            {
                Console.WriteLine(key + ": " + value);
            }
        }
        last = now;
    }

    static void Note(Dictionary<string, string> state, string key, string value)
    {
        // Values equal to their default are never stored, which is why Show can read a missing key
        // as that default on both sides.
        if (value != null && value != Default(key))
        {
            state[key] = value;
        }
    }

    /// <summary>
    /// The default follows the key's suffix and matches the Vector3 text format, so "Main/Home
    /// position" defaults to "(0, 0, 0)"; a bare path means the shown or hidden state.
    /// </summary>
    static string Default(string key) => key.EndsWith(" position") ? "(0, 0, 0)" : key.EndsWith(" scale") ? "(1, 1, 1)"
        : key.EndsWith(" alpha") ? "1" : key.EndsWith(" value") ? "0" : key.EndsWith(" text") ? "" : "shown";

    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    static GameObject Make(string name, Component parent = null, bool shown = true)
    {
        GameObject o = new GameObject(name);
        if (parent != null)
        {
            // Parenting comes before SetActive, and a Component parent lets a script, a panel or a
            // Transform serve as the parent alike.
            o.transform.parent = parent.transform;
        }
        o.SetActive(shown);
        return o;
    }

    static T Add<T>(string name, Component parent = null, bool shown = true) where T : Component, new()
    {
        return Make(name, parent, shown).AddComponent<T>();
    }

    // A tween at rest at from (factor 0) or at to (factor 1).
    static T Tween<T>(Component on, Vector3 from, Vector3 to, float factor) where T : UITweener, new()
    {
        // The tween starts disabled, so it stays put until Play or PlayReverse; setting
        // tweenFactor does not move the object, which is why rest positions and scales are also
        // set directly below.
        T tween = on.gameObject.AddComponent<T>();
        tween.from = from;
        tween.to = to;
        tween.tweenFactor = factor;
        tween.enabled = false;
        return tween;
    }

    // StartScene as the scene wires it; the engine builds it on every load of StartScene.
    public static void BuildStartScene()
    {
        // The order of creation is the order of Engine.objects, which decides the order of Awake,
        // Start and Update calls and which script Click finds first.
        UIManager ui = Add<UIManager>("UIManager");
        LevelComplete complete = Add<LevelComplete>("LevelComplete");
        SoundManger sound = Add<SoundManger>("SoundManger");
        sound.engineAudio = Add<AudioSource>("EngineSound", sound);
        sound.starAudio = Add<AudioSource>("StarSound", sound);
        Add<GameManager>("GameManager");
        BikeController bike = Add<BikeController>("Bike");
        bike.characterRagdoll = Make("Ragdoll", bike);
        Add<StartAppBackPlugin>("StartAppBackPlugin");
        Add<Functions>("Functions");

        // The home panel slides up by 1000 to leave, and the level panel rises from 1000 below to
        // the centre.
        Vector3 off = new Vector3(0, 1000, 0);
        ui.mainPanel = Add<UIPanel>("Main");
        ui.homePanel = Add<UIPanel>("Home", ui.mainPanel);
        Tween<TweenPosition>(ui.homePanel, Vector3.zero, off, 0);
        ui.home = Make("Title", ui.homePanel);
        ui.play = Make("Play", ui.homePanel).transform;
        ui.settings = Make("Settings", ui.homePanel).transform;
        ui.upgrades = Make("Upgrades", ui.homePanel).transform;
        foreach (Transform button in new[] { ui.play, ui.settings, ui.upgrades })
        {
            // Each home button rests at its end point, zero, and slides back to x -1000 when
            // played in reverse.
            Tween<TweenPosition>(button, new Vector3(-1000, 0, 0), Vector3.zero, 1);
        }
        ui.setting = Make("Setting", ui.homePanel, false);
        Add<UIButton>("ON", ui.setting.transform);
        Add<UIButton>("OFF", ui.setting.transform);

        ui.levelPanel = Add<UIPanel>("Levels", ui.mainPanel);
        Tween<TweenPosition>(ui.levelPanel, Vector3.zero - off, Vector3.zero, 0);
        ui.levelPanel.transform.localPosition = Vector3.zero - off;
        ui.levelScrollView = Add<UIScrollView>("ScrollView", ui.levelPanel);
        ui.levelScrollView.gameObject.AddComponent<SpringPanel>();
        ui.Levels = new GameObject[30];
        ui.minScore = new int[30];
        ui.coinsPerLevel = new int[30];
        for (int i = 0; i < 30; i++)
        {
            // Each level button's child 0 is its Label and child 1 its Lock, the child DataManager
            // shows or hides.
            ui.Levels[i] = Add<UIButton>("Level" + (i + 1), ui.levelScrollView).gameObject;
            Make("Label", ui.Levels[i].transform);
            Make("Lock", ui.Levels[i].transform);
            // Level 1 gets a minimum score of 1000 and 10 coins, level 2 gets 1100 and 11, up to
            // level 30 with 3900 and 39.
            ui.minScore[i] = 1000 + 100 * i;
            ui.coinsPerLevel[i] = 10 + i;
        }
        ui.leftArrow = Make("LeftArrow", ui.levelPanel).transform;
        ui.rightArrow = Make("RightArrow", ui.levelPanel).transform;
        ui.loadingpanel = Add<UIPanel>("Loading", ui.mainPanel, false);
        ui.loadingSlider = Add<UISlider>("Bar", ui.loadingpanel);

        // The in-game panels sit at the root, not under Main, so hiding Main does not hide them.
        ui.inGamePlayPanel = Add<UIPanel>("InGame", null, false);
        ui.levelDisplay = Add<UILabel>("Level", ui.inGamePlayPanel);
        ui.collectedCoins = Add<UILabel>("Coins", ui.inGamePlayPanel);
        ui.scoreDisplay = Add<UILabel>("Score", ui.inGamePlayPanel);
        ui.pausePanel = Add<UIPanel>("Pause", null, false);
        ui.levelCompletePanel = Add<UIPanel>("LevelComplete");
        // The level-complete panel stays shown but fully transparent; its alpha alone tells
        // whether it is up.
        ui.levelCompletePanel.alpha = 0;
        complete.stars = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            complete.stars[i] = Make("Star" + (i + 1), ui.levelCompletePanel);
            // Each star's Fill starts hidden at scale zero, and its scale tween grows it to full
            // size.
            GameObject fill = Make("Fill", complete.stars[i].transform, false);
            fill.transform.localScale = Vector3.zero;
            Tween<TweenScale>(fill.transform, Vector3.zero, new Vector3(1, 1, 1), 0);
        }
        complete.score = Add<UILabel>("Score", ui.levelCompletePanel);
        ui.NextlevelButton = Make("Next", ui.levelCompletePanel);
        ui.gameOverPanel = Add<UIPanel>("GameOver", null, false);
        ui.fadepanel = Add<UIPanel>("Fade");
        ui.fadepanel.alpha = 0;
        ui.instructionPanel = Add<UIPanel>("Instructions", null, false);
        ui.newBikePos = new Vector3(100, 20, 0);

        ui.bikeSelectionPanel = Add<UIPanel>("BikeShop", null, false);
        ui.Bikes = new List<Transform>();
        for (int i = 0; i < 3; i++)
        {
            ui.Bikes.Add(Make("Bike" + (i + 1), ui.bikeSelectionPanel).transform);
            // The bikes are 1000 apart along x, bike i at -1000 i, so the first stands at 0 and
            // the third at -2000.
            ui.Bikes[i].localPosition = new Vector3(-1000 * i, 0, 0);
        }
        ui.bikeLeftArrow = Make("LeftArrow", ui.bikeSelectionPanel).transform;
        ui.bikeRightArrow = Make("RightArrow", ui.bikeSelectionPanel).transform;
    }
}
