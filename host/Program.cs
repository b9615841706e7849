// The host example: plays Unity's part for Gridmageddon from typed commands (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using NDream.AirConsole;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Arguments: --platform takes a platform name in any case and --seed takes an integer. Any
    /// other argument is the script path, and the last one wins. Without a script, commands come
    /// from standard input.
    /// </summary>
    static int Main(string[] args)
    {
        int seed = 0;
        string script = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--platform") GameScenes.platform = Enum.Parse<PlatformManager.Platform>(args[++i], true);
            else if (args[i] == "--seed") seed = int.Parse(args[++i]);
            else script = args[i];
        }

        GameScenes.Register();
        UnityEngine.Random.InitState(seed);
        StandIn.Reset();
        SceneManager.LoadScene("Initialization");
        StandIn.RunFrame();

        TextReader input = script != null ? new StreamReader(script) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            // After trimming, lines that are blank or start with # are skipped. Every other line
            // is echoed after "> ", and quit stops the loop, after which Main returns 0.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            try
            {
                Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries), line);
            }
            catch (Exception e)
            {
                // A failing command prints "! " and the message, and the loop goes on. Reflection
                // wraps a called method's exceptions in TargetInvocationException, so the inner
                // exception is shown.
                Console.WriteLine("! " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message);
            }
        }
        return 0;
    }

    /// <summary>
    /// w always has at least one word, because Main skips blank lines. line is kept whole so that
    /// phone messages can keep their spaces.
    /// </summary>
    static void Run(string[] w, string line)
    {
        switch (w[0])
        {
            case "wait":
                // Seconds become frames at 30 a second, read with a dot decimal in any locale.
                // wait 1.5 runs 45 frames; wait 0.01 rounds 0.3 down to none.
                int frames = Mathf.RoundToInt(float.Parse(w[1], CultureInfo.InvariantCulture) * 30f);
                for (int i = 0; i < frames; i++) StandIn.RunFrame();
                break;
            case "key":
                StandIn.PressKey(Enum.Parse<KeyCode>(w[1], true));
                // key, click and phone each run one frame, so the game reacts before the next
                // command.
                StandIn.RunFrame();
                break;
            case "click":
                Click(w[1], w[2], w.Length > 3 ? w[3] : null);
                StandIn.RunFrame();
                break;
            case "phone":
                // The forms are phone connect with an id and three values, the last of which is
                // optional; phone leave with an id; or phone with an id and a message. Splitting
                // into three keeps everything after the id as one message.
                if (w[1] == "connect") AirConsole.instance.ConnectDevice(int.Parse(w[2]), w[3], w[4], w.Length > 5 ? w[5] : "");
                else if (w[1] == "leave") AirConsole.instance.DisconnectDevice(int.Parse(w[2]));
                else AirConsole.instance.ReceiveMessage(int.Parse(w[1]), line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries)[2]);
                StandIn.RunFrame();
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("! unknown command: " + w[0]);
                break;
        }
    }

    /// <summary>
    /// The open GetComponent&lt;T&gt;() definition, looked up once. Live closes it over a type
    /// known only at run time.
    /// </summary>
    static readonly MethodInfo getComponent = typeof(GameObject).GetMethod("GetComponent", Type.EmptyTypes);

    /// <summary>
    /// Returns the component from the first live object that has one, in LiveObjects order, limited
    /// to objects with the given name when there is one. Throws when no object matches.
    /// </summary>
    static Component Live(Type type, string objectName = null)
    {
        MethodInfo get = getComponent.MakeGenericMethod(type);
        foreach (GameObject go in StandIn.LiveObjects())
        {
            if (objectName != null && go.name != objectName) continue;
            Component c = (Component)get.Invoke(go, null);
            if (c != null) return c;
        }
        throw new Exception("no live " + type.Name + (objectName != null ? " on " + objectName : ""));
    }

    /// <summary>
    /// Looks up the type by full name in GameSession's assembly and uses its first live instance.
    /// It calls the first public method with that name that has no more required parameters than
    /// the arguments given and no fewer parameters in all. For Foo(int a, bool b = false) and the
    /// argument 3, the call receives 3 and false. A non-null result is printed after "= ".
    /// </summary>
    static void Click(string typeName, string methodName, string arg)
    {
        Type type = typeof(GameSession).Assembly.GetType(typeName) ?? throw new Exception("no type " + typeName);
        Component target = Live(type);
        int argCount = arg == null ? 0 : 1;
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= argCount && m.GetParameters().Length >= argCount)
            ?? throw new Exception("no method " + typeName + "." + methodName + " with " + argCount + " argument(s)");
        ParameterInfo[] ps = method.GetParameters();
        object[] values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
        {
            values[i] = i == 0 && arg != null ? Convert(arg, ps[i].ParameterType) : ps[i].DefaultValue;
        }
        object result = method.Invoke(target, values);
        if (result != null) Console.WriteLine("= " + result);
    }

    /// <summary>
    /// Enum names match in any case. A Component parameter takes a live object's name and receives
    /// that object's component. Anything else is converted with invariant culture, so "0.5" becomes
    /// 0.5.
    /// </summary>
    static object Convert(string arg, Type type)
    {
        if (type.IsEnum) return Enum.Parse(type, arg, true);
        if (typeof(Component).IsAssignableFrom(type)) return Live(type, arg);
        return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    static void Show()
    {
        Board board = GameSession.instance != null ? GameSession.instance.currentBoard : null;
        if (board != null && board.generated)
        {
            // Chests are marked first and creatures overwrite them, but a dead creature leaves a
            // chest's mark in place. Player index 0 shows as 1.
            Dictionary<Tile, char> marks = new Dictionary<Tile, char>();
            if (ChestSpawner.instance != null)
                foreach (ItemCache chest in ChestSpawner.instance.chests)
                    if (chest != null && chest.currentTile != null) marks[chest.currentTile] = chest.opened ? 'c' : 'C';
            foreach (Creature c in GameSession.instance.allCreatures)
                if (c != null && c.currentTile != null && !(c.dead && marks.ContainsKey(c.currentTile)))
                    marks[c.currentTile] = c.dead ? 'x' : c.playerIndex >= 0 ? (char)('1' + c.playerIndex) : 'e';
            // Bounds of the non-wall tiles. Tiles at x 2–5 and y 1–3 print rows 4 down to 0 and
            // columns 1 to 6, a margin of one tile each way.
            int x0 = int.MaxValue, y0 = int.MaxValue, x1 = 0, y1 = 0;
            for (int x = 0; x < board.maxPosition.x; x++)
                for (int y = 0; y < board.maxPosition.y; y++)
                    if (board[x, y] != null && board[x, y].type != TileType.Wall)
                    {
                        x0 = Math.Min(x0, x); y0 = Math.Min(y0, y); x1 = Math.Max(x1, x); y1 = Math.Max(y1, y);
                    }
            StringBuilder sb = new StringBuilder();
            for (int y = y1 + 1; y >= y0 - 1; y--)
            {
                for (int x = x0 - 1; x <= x1 + 1; x++) sb.Append(Mark(board, board[x, y], marks));
                sb.AppendLine();
            }
            Console.Write(sb.ToString());
            Console.WriteLine("legend: # wall . floor D door o obstacle E exit C chest (c open) 1-4 players e enemy x dead ~ fog");
        }
        foreach (GameObject go in StandIn.LiveObjects())
        {
            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled && go.activeInHierarchy && !string.IsNullOrEmpty(text.text) && Visible(text))
                Console.WriteLine("[" + (go.transform.parent != null ? go.transform.parent.name + "/" : "") + go.name + "] " + text.text.Replace("\n", " / "));
        }
    }

    // a text is drawn unless it or a CanvasGroup above it is fully transparent
    static bool Visible(Text text)
    {
        if (text.color.a <= 0f) return false;
        // The walk starts at the text's own object, and a disabled CanvasGroup hides nothing.
        for (Transform t = text.transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && group.enabled && group.alpha <= 0f) return false;
        }
        return true;
    }

    /// <summary>
    /// The order decides what wins: fog hides creatures and chests in an undiscovered room, and a
    /// creature or chest mark covers a door, exit or prop.
    /// </summary>
    static char Mark(Board board, Tile tile, Dictionary<Tile, char> marks)
    {
        if (tile == null) return ' ';
        if (tile.type == TileType.Wall) return '#';
        if (tile.sourceRoom != null && !tile.sourceRoom.discovered) return '~';
        if (marks.TryGetValue(tile, out char mark)) return mark;
        if (tile is Door) return 'D';
        if (board.teleporterTiles != null && board.teleporterTiles.Contains(tile)) return 'E';
        if (tile.isProp) return 'o';
        return '.';
    }
}
