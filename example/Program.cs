// The start: plays the Unity player's part for MainController. It builds the scene in code, lets
// Awake run through AddComponent and FixedUpdate on "tick", and turns typed commands into the
// buttons' calls, printing the board after each.
using System;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
    public const int Rows = 75;
    public const int Columns = 50;
    public readonly MainController Controller;
    public readonly Toggle[] Cells = new Toggle[Rows * Columns];
    public readonly Transform Panel;
    public readonly GameObject ImportPanel = new GameObject("ImportPanel");
    public readonly Text SpeedText = new GameObject("SpeedText").AddComponent<Text>();

    public Scene()
    {
        var root = new GameObject("MainController");
        var view = new GameObject("View");
        view.transform.SetParent(root.transform);
        Panel = new GameObject("Panel").transform;
        Panel.SetParent(view.transform);
        for (int i = 0; i < Cells.Length; i++)
        {
            var cell = new GameObject("Slay (" + i + ")");
            cell.transform.SetParent(Panel);
            cell.AddComponent<Image>();
            Cells[i] = cell.AddComponent<Toggle>();
        }
        ImportPanel.SetActive(false);
        SpeedText.text = "4";
        Controller = root.AddComponent<MainController>();
        Controller.ImportPanel = ImportPanel;
        Controller.SpeedText = SpeedText;
    }

    /// <summary>Lets count fixed steps of 0.02 s pass.</summary>
    public void Tick(int count)
    {
        var fixedUpdate = typeof(MainController).GetMethod("FixedUpdate", BindingFlags.Instance | BindingFlags.NonPublic);
        for (int i = 0; i < count; i++)
        {
            fixedUpdate.Invoke(Controller, null);
        }
    }

    /// <summary>
    /// "tick N", "click ROW COLUMN", or a public method of MainController with its argument, as
    /// its button calls it.
    /// </summary>
    public void Run(string command)
    {
        var words = command.Trim().Split(' ', 2);
        var argument = words.Length > 1 ? words[1] : "";
        var method = typeof(MainController).GetMethod(words[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
        try
        {
            if (words[0] == "tick")
            {
                Tick(Convert.ToInt32(argument));
            }
            else if (words[0] == "click")
            {
                var position = argument.Split(' ');
                var cell = Cells[Convert.ToInt32(position[0]) * Columns + Convert.ToInt32(position[1])];
                cell.isOn = !cell.isOn;
            }
            else if (method == null)
            {
                Console.WriteLine("no such command: " + words[0]);
            }
            else
            {
                var parameters = method.GetParameters();
                method.Invoke(Controller, parameters.Length == 0 ? null : new[] { Convert.ChangeType(argument, parameters[0].ParameterType) });
            }
        }
        catch (Exception e)
        {
            // As in the player, a failing call is logged and the game goes on.
            Debug.Log((e.InnerException ?? e).Message);
        }
    }

    /// <summary>The board, 'o' where a cell is on, then the status line.</summary>
    public override string ToString()
    {
        var board = new StringBuilder();
        for (int i = 0; i < Cells.Length; i++)
        {
            board.Append(Cells[i].isOn ? 'o' : '.');
            if (i % Columns == Columns - 1)
            {
                board.AppendLine();
            }
        }
        return board.Append("speed " + SpeedText.text + ", scale " + Panel.localScale.x + ", import panel "
            + (ImportPanel.activeSelf ? "shown" : "hidden")).ToString();
    }

    public static void Main()
    {
        var scene = new Scene();
        bool quit = false;
        Application.quitting += () => quit = true;
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            scene.Run(line);
            Console.WriteLine(scene);
        }
    }
}
