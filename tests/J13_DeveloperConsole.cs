using System.Collections.Generic;
using Evlemex.DevConsole;
using UnityEngine;
using Xunit;

/// <summary>J13: a typed command runs the [Cheat] method of a [Cheatable] class and a log line is written.</summary>
public class J13_DeveloperConsole : EngineTest
{
    /// <summary>The console's view side: keeps the lines it is given.</summary>
    private class ConsoleLines : IConsoleViewController
    {
        public readonly List<string> Lines = new List<string>();
        public int Cleared;
        public bool Enabled => true;
        public void Log(Evlemex.DevConsole.LogType type, string message) => Lines.Add(type + ": " + message);
        public void ClearInputField() => Cleared++;
        public void Show() { }
        public void Hide() { }
        public void PredictCommand(string prediction) { }
        public bool TryChangeSelectedPreviousCommand(int dir) => false;
        public void Select() { }
        public void InsertPrediction() { }
        public void Execute(string command) { }
    }

    [Fact]
    public void HelpCommandRunsAndUnknownCommandIsReported()
    {
        var go = new GameObject("DeveloperConsole");
        var container = go.AddComponent<CommandsContainer>();
        var executor = go.AddComponent<CommandsExecutor>();
        var lines = new ConsoleLines();
        Set(executor, "consoleViewController", lines);
        Set(executor, "container", container);
        Frames(1);

        Assert.Contains("help", container.GetCommands());
        Assert.Equal("help", executor.PredictCommand("he"));

        executor.Execute("help");
        Assert.Equal(2, lines.Lines.Count);
        Assert.StartsWith("DEBUG: ", lines.Lines[0]);
        Assert.Contains("help</color> : _Default : This command, show every command grouped and its parameters;", lines.Lines[0]);
        Assert.Equal("DEBUG: Invoked command: help", lines.Lines[1]);
        Assert.Equal(1, lines.Cleared);

        // Keys are kept lower-cased; anything else is not a command and the input stays as typed.
        executor.Execute("Help");
        Assert.Equal("ERROR: Command Help is not defined! Type 'help' to see avaliable commands", lines.Lines[2]);
        Assert.Equal(1, lines.Cleared);

        // Too many arguments: the invocation fails, the failure is logged and the field cleared.
        executor.Execute("help", "1");
        Assert.StartsWith("ERROR: Failed to invoke command: help!", lines.Lines[3]);
        Assert.Equal(2, lines.Cleared);
    }
}
