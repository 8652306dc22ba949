using System.Linq;
using Evlemex.DevConsole;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>J13: a line typed in the console ends its edit (ConsoleViewInput.OnEndEdit) and the game's ConsoleViewController
/// hands it to CommandsExecutor: the [Cheat] method of a [Cheatable] class runs with its parsed argument and a log line
/// shows in the console's view; an unknown command is reported and the typed text stays; once the view is full, a new
/// line still shows last.</summary>
public class J13_DeveloperConsole : EngineTest
{
    static readonly string[] Panels = { "AddingPanel", "RoomCheatPanel", "RoverParametersPanel", "QuestCheatPanel" };

    public override void Dispose()
    {
        foreach (var p in Panels) Resources.Assets.Remove("DevConsole/" + p);
        base.Dispose();
    }

    [Fact]
    public void TypedCommandRunsWithArgumentsAndUnknownIsReported()
    {
        foreach (var p in Panels) Resources.Assets["DevConsole/" + p] = new GameObject(p);
        var cheatCamera = new GameObject("CheatCamera").AddComponent<Camera>();
        Set(new GameObject("CheatRig").AddComponent<CheatCameraController>(), "cheatCamera", cheatCamera);

        var panel = new GameObject("ConsolePanel");
        var viewGo = new GameObject("ConsoleView");
        viewGo.SetActive(false);
        viewGo.transform.SetParent(panel.transform);
        var field = new GameObject("Input").AddComponent<TMP_InputField>();
        var holder = new GameObject("Logs").AddComponent<LogHolder>();
        var line = new GameObject("Line");
        line.transform.SetParent(holder.transform);
        line.SetActive(false);
        var lineText = line.AddComponent<TextMeshProUGUI>();
        var logView = line.AddComponent<LogView>();
        Set(logView, "textField", lineText);
        var view = viewGo.AddComponent<ConsoleView>();
        Set(view, "predictionText", new GameObject("Prediction").AddComponent<TextMeshProUGUI>());
        Set(view, "inputField", field);
        Set(view, "logViewObject", logView);
        Set(view, "logHolder", holder);
        viewGo.SetActive(true);

        var console = new GameObject("DeveloperConsole");
        var container = console.AddComponent<CommandsContainer>();
        var executor = console.AddComponent<CommandsExecutor>();
        var controller = console.AddComponent<ConsoleViewController>();
        Set(controller, "consoleView", view);
        Set(controller, "commandsExecutor", executor);
        Set(executor, "consoleViewController", controller);
        Set(executor, "container", container);
        var input = console.AddComponent<ConsoleViewInput>();
        Set(input, "inputListener", controller);
        Frames(1);

        string[] Lines() => holder.GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();

        field.text = "ChangeGameSpeed 2";
        input.OnEndEdit(field.text);
        Assert.Equal(2f, Time.timeScale);
        Assert.Equal(0.04f, Time.fixedDeltaTime, 5);
        Assert.Equal(new[] { "<color=#0000FF>DEBUG</color>: Invoked command: changegamespeed with args: 2, " }, Lines());
        Assert.Equal("", field.text);

        field.text = "warp 3";
        input.OnEndEdit(field.text);
        Assert.Equal("<color=#FF0000>ERROR</color>: Command warp is not defined! Type 'help' to see avaliable commands", Lines()[1]);
        Assert.Equal("warp 3", field.text);
        Assert.Equal(2f, Time.timeScale);

        // The view full (51 lines): the oldest line is taken for the next log, which shows below the others.
        for (int i = 3; i <= 52; i++) { field.text = "ChangeGameSpeed " + i; input.OnEndEdit(field.text); }
        Assert.Equal("<color=#0000FF>DEBUG</color>: Invoked command: changegamespeed with args: 52, ", Lines()[^1]);
    }
}
