using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The developer console's command registry. A typed line's first word names the command (in any
/// letter case) and the rest of the line, trimmed, is its argument ("" when there is none).
/// Registering a name again replaces the earlier command, so a scene object that registers in
/// Awake/Start points the command at its newest instance.
/// </summary>
public static class ConsoleCommandManager
{
    private class ConsoleCommand
    {
        public string Name;
        public string Description;
        public Action<string> Handler;
    }

    private static readonly Dictionary<string, ConsoleCommand> _commands = new Dictionary<string, ConsoleCommand>(StringComparer.OrdinalIgnoreCase);
    private static readonly List<string> _order = new List<string>();

    /// <summary>
    /// A command that takes no argument; anything typed after its name is ignored.
    /// </summary>
    public static void RegisterConsoleCommand(string name, Action handler, string description)
    {
        if (handler == null)
        {
            return;
        }
        RegisterConsoleCommand(name, (string args) => handler(), description);
    }

    /// <summary>
    /// A command that gets the rest of the line as its argument.
    /// </summary>
    public static void RegisterConsoleCommand(string name, Action<string> handler, string description)
    {
        if (string.IsNullOrEmpty(name) || handler == null)
        {
            return;
        }
        if (!_commands.ContainsKey(name))
        {
            _order.Add(name);
        }
        _commands[name] = new ConsoleCommand { Name = name, Description = description ?? string.Empty, Handler = handler };
    }

    /// <summary>
    /// Runs a typed line. Returns false for an empty line or an unknown command (which is logged);
    /// an exception thrown by the command is logged as an error.
    /// </summary>
    public static bool RunCommand(string line)
    {
        if (line == null || line.Trim().Length == 0)
        {
            return false;
        }
        string trimmed = line.Trim();
        int space = trimmed.IndexOfAny(new[] { ' ', '\t' });
        string name = space < 0 ? trimmed : trimmed.Substring(0, space);
        string args = space < 0 ? string.Empty : trimmed.Substring(space + 1).Trim();

        ConsoleCommand command;
        if (!_commands.TryGetValue(name, out command))
        {
            Debug.Log("Unknown console command: " + name);
            return false;
        }
        try
        {
            command.Handler(args);
        }
        catch (Exception e)
        {
            Debug.LogError("Console command '" + command.Name + "' failed: " + e);
        }
        return true;
    }

    /// <summary>
    /// One line per command in registration order: "name - description" (just the name when the
    /// description is empty).
    /// </summary>
    public static string[] ListCommands()
    {
        string[] lines = new string[_order.Count];
        for (int i = 0; i < _order.Count; i++)
        {
            ConsoleCommand command = _commands[_order[i]];
            lines[i] = command.Description.Length > 0 ? command.Name + " - " + command.Description : command.Name;
        }
        return lines;
    }
}
