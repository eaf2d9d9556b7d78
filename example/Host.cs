/*
 * Turns each command line into calls on the engine and collects every line it prints into one
 * buffer, which Run returns. Run splits the line and dispatches on its first word. Most input
 * commands then advance the game through Frames, which runs the player loop, reports URLs opened
 * since the last report and quits when the game asks to. The constructor builds the scene and runs
 * one frame first, so a drawn frame exists for screen and for clicks by point. Once finished is
 * set, Frames runs nothing more and Quit does nothing.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Does the engine's part for the scene: runs the player loop one frame per step and turns typed
/// commands into keys, clicks, typing, collisions and triggers, and prints what the GUI drew.
/// </summary>
public class Host
{
    /// <summary>
    /// Set once by Quit and never cleared; the reading loop in Program stops on it.
    /// </summary>
    public bool finished;
    readonly StringBuilder output = new StringBuilder();
    /// <summary>
    /// Count of Application.openedURLs already printed, kept across commands so that each URL is
    /// printed once.
    /// </summary>
    int urlsPrinted;

    public Host()
    {
        Scene.Build();
        Frames(1);
    }

    /// <summary>Runs one command and returns what it printed.</summary>
    public string Run(string line)
    {
        // Anything printed during construction, such as URLs opened in the first frame, is
        // discarded here; those URLs stay counted and are not printed later.
        output.Clear();
        string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // The text after the command word with its inner spaces kept: for "click Start Game" it is
        // "Start Game".
        string rest = w.Length > 1 ? line.Trim().Substring(w[0].Length).Trim() : "";
        // An empty or blank line has no words and falls to the unknown-command case.
        switch (w.Length == 0 ? "" : w[0])
        {
            case "frames": Frames(int.Parse(w[1])); break;
            case "press": Hold(new[] { w[1] }, 1); break;
            // Every word between the command and the last one is a key, and the last word is the
            // frame count: "hold W A 5" holds W and A together for five frames.
            case "hold": Hold(w.Skip(1).Take(w.Length - 2).ToArray(), int.Parse(w[w.Length - 1])); break;
            case "click":
                float x, y;
                // Two numbers click a point; anything else, including a single number, is taken as
                // a button's text.
                if (w.Length == 3 && float.TryParse(w[1], out x) && float.TryParse(w[2], out y))
                {
                    if (!GUI.ClickPoint(x, y)) Print("no button at " + x + " " + y);
                }
                else
                {
                    GUI.ClickText(rest);
                }
                // A click is only taken while the GUI draws its buttons, so one frame runs; a
                // click that no button takes is dropped at the end of that frame.
                Frames(1);
                break;
            case "focus": GUI.FocusControl(rest); Frames(1); break;
            case "type": GUI.Type(rest); Frames(1); break;
            // Two frames: the first sees the key go down, the second sees it come up.
            case "key": GUI.SendKey(Input.ToKeyCode(rest)); Frames(2); break;
            case "collide": Collide(new Vector3(Number(w[1]), Number(w[2]), Number(w[3]))); break;
            // Any word other than enter sends OnTriggerExit, and no frame runs.
            case "trigger": PlayerLoop.SendMessage(Scene.trigger, w[1] == "enter" ? "OnTriggerEnter" : "OnTriggerExit", null); break;
            // The level name is matched without regard to case.
            case "quality": QualitySettings.currentLevel = (QualityLevel)Enum.Parse(typeof(QualityLevel), w[1], true); Frames(1); break;
            case "screen":
                // Prints the controls of the last drawn frame without running another.
                foreach (GUIControl c in GUI.lastFrame) Print(c.ToString());
                break;
            case "view": View(); break;
            case "show": Show(rest); break;
            case "quit": Quit(); break;
            default: Print("unknown command: " + line); break;
        }
        return output.ToString();
    }

    void Print(string text) { output.AppendLine(text); }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    void Frames(int n)
    {
        // Stops early once a quit inside the loop sets finished, so the remaining frames are not
        // run.
        for (int i = 0; i < n && !finished; i++)
        {
            PlayerLoop.Frame();
            for (; urlsPrinted < Application.openedURLs.Count; urlsPrinted++)
            {
                Print("open url: " + Application.openedURLs[urlsPrinted]);
            }
            if (Application.quitRequested)
            {
                Quit();
            }
        }
    }

    void Hold(string[] keys, int n)
    {
        KeyCode[] codes = keys.Select(Input.ToKeyCode).ToArray();
        foreach (KeyCode k in codes) Input.Press(k);
        // Keys stay down for all n frames and are released only after the last of them.
        Frames(n);
        foreach (KeyCode k in codes) Input.Release(k);
    }

    void Quit()
    {
        // A second quit, whether from a command or from quitRequested in a later frame, prints
        // nothing and does not call PlayerLoop.Quit again.
        if (!finished)
        {
            PlayerLoop.Quit();
            finished = true;
            Print("quit");
        }
    }

    /// <summary>
    /// Looked up by name on every use, so it follows whatever object is named ControlCenter at that
    /// moment.
    /// </summary>
    static mManager Manager { get { return GameObject.Find("ControlCenter").GetComponent<mManager>(); } }

    /// <summary>
    /// choosenCar counts from 1: a value of 1 gives cars[0], the Renault.
    /// </summary>
    public static GameObject ActiveCar { get { return Scene.cars[Manager.choosenCar - 1]; } }

    /// <summary>The car is hit with that relative velocity, on the side it comes from, the normal
    /// pointing towards the car. Then the contact stops the car's motion into it.</summary>
    void Collide(Vector3 velocity)
    {
        // A zero velocity gives a zero normal, so the contact sits at the car's position and the
        // motion is left unchanged.
        Vector3 normal = velocity.normalized;
        Collision c = new Collision { relativeVelocity = velocity };
        c.contacts = new[] { new ContactPoint { point = ActiveCar.transform.position - normal * 2f, normal = normal } };
        // The message goes out before the velocity change, so OnCollisionEnter still sees the car
        // moving into the contact.
        PlayerLoop.SendMessage(ActiveCar, "OnCollisionEnter", c);
        Rigidbody body = ActiveCar.rigidbody;
        // Only motion against the normal is removed. Example: velocity (0, 0, -5) gives normal (0,
        // 0, -1). A car moving at (0, 0, 3) has into = -3 and ends at (0, 0, 0), while a car
        // moving at (0, 0, -3) has into = 3 and keeps its speed.
        float into = Vector3.Dot(body.velocity, normal);
        if (into < 0f)
        {
            body.velocity -= normal * into;
        }
    }

    void View()
    {
        GameObject car = ActiveCar;
        Drivetrain d = car.GetComponent<Drivetrain>();
        Print(string.Format("car {0} at {1} yaw {2:F0} speed {3:F1} gear {4} rpm {5:F0} condition {6:F1}", car.name, car.transform.position, car.transform.eulerAngles.y, car.rigidbody.velocity.magnitude, d.gear, d.rpm, Manager.CarCondition));
        // choosenUFO counts from 1 and indexes the Enemy-tagged objects in the order the find
        // returns them.
        GameObject rival = GameObject.FindGameObjectsWithTag("Enemy")[Manager.choosenUFO - 1];
        Print("rival " + rival.name + " at " + rival.transform.position);
        GameObject cam = GameObject.Find("Main Camera");
        Print(string.Format("camera at {0} field of view {1:F1}", cam.transform.position, cam.GetComponent<Camera>().fieldOfView));
        // Only children named audio are kept, and entries 0, 1, 3 and 4 are read by position with
        // 2 left out, so the line depends on the order these sources come back in.
        AudioSource[] s = car.transform.GetComponentsInChildren<AudioSource>().Where(a => a.name == "audio").ToArray();
        Print(string.Format("engine pitch {0:F2} volume {1:F2} skid {2:F2} crash {3:F2} {4:F2}", s[0].pitch, s[0].volume, s[1].volume, s[3].volume, s[4].volume));
    }

    void Show(string name)
    {
        // Roots are searched in build order, each depth first, so the first object with that name
        // wins.
        foreach (GameObject root in Scene.roots)
        {
            Transform t = Find(root.transform, name);
            if (t != null)
            {
                Show(t, "");
                return;
            }
        }
        Print("no object " + name);
    }

    static Transform Find(Transform t, string name)
    {
        // The node itself is checked before its children, so a match higher up is found before any
        // deeper one.
        if (t.name == name) return t;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform found = Find(t.GetChild(i), name);
            if (found != null) return found;
        }
        return null;
    }

    void Show(Transform t, string indent)
    {
        GameObject g = t.gameObject;
        // The position is the world position, so nested objects show where they are in the scene,
        // not where they are relative to their parent.
        StringBuilder line = new StringBuilder(indent + g.name + (g.active ? "" : " (inactive)") + " at " + t.position);
        Renderer r = g.GetComponent<Renderer>();
        if (r != null) line.Append(r.enabled ? " shown" : " hidden");
        MeshFilter f = g.GetComponent<MeshFilter>();
        if (f != null && f.sharedMesh != null) line.Append(" vertices " + f.sharedMesh.vertices.Length);
        // GetComponentsInChildren also returns the behaviours of descendants; the filter keeps
        // only those on this object, since each child gets its own line below.
        foreach (Behaviour b in t.GetComponentsInChildren<Behaviour>().Where(b => b.gameObject == g))
        {
            line.Append(" " + b.GetType().Name + (b.enabled ? "" : " (off)"));
        }
        Print(line.ToString());
        for (int i = 0; i < t.childCount; i++)
        {
            Show(t.GetChild(i), indent + "  ");
        }
    }
}
