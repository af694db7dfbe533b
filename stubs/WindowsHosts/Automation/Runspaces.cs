// Stand-in for Windows PowerShell's runspace API (System.Management.Automation), which no served
// package has, with Defender's Add-MpPreference: each preference it is given is recorded in the
// registry under SOFTWARE\Microsoft\Windows Defender\Preferences\<parameter>, one value a path.
// Any other command fails as PowerShell does.
using System.Collections.Generic;
using Microsoft.Win32;

namespace System.Management.Automation
{
    /// <summary>Thrown when a pipeline names a command that is not there.</summary>
    public class CommandNotFoundException : Exception
    {
        public CommandNotFoundException(string message) : base(message)
        {
        }
    }
}

namespace System.Management.Automation.Runspaces
{
    public sealed class RunspaceConfiguration
    {
        public static RunspaceConfiguration Create()
        {
            return new RunspaceConfiguration();
        }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace(RunspaceConfiguration runspaceConfiguration)
        {
            return new Runspace();
        }
    }

    public sealed class Runspace : IDisposable
    {
        private bool m_open;

        public void Open()
        {
            m_open = true;
        }

        public void Close()
        {
            m_open = false;
        }

        public void Dispose()
        {
            Close();
        }

        public Pipeline CreatePipeline()
        {
            if (!m_open)
            {
                throw new InvalidOperationException("The runspace is not open.");
            }
            return new Pipeline();
        }
    }

    public sealed class Pipeline
    {
        /// <summary>Where Add-MpPreference keeps what it is given.</summary>
        public const string PreferencesKey = @"SOFTWARE\Microsoft\Windows Defender\Preferences";

        public List<Command> Commands { get; } = new List<Command>();

        public void Invoke()
        {
            foreach (var command in Commands)
            {
                if (!command.CommandText.Equals("Add-MpPreference", StringComparison.OrdinalIgnoreCase))
                {
                    throw new CommandNotFoundException("The term '" + command.CommandText +
                        "' is not recognized as the name of a cmdlet, function, script file, or operable program.");
                }
                foreach (var parameter in command.Parameters)
                {
                    using (var key = Registry.LocalMachine.CreateSubKey(PreferencesKey + @"\" + parameter.Key))
                    {
                        key.SetValue(Convert.ToString(parameter.Value), 0, RegistryValueKind.DWord);
                    }
                }
            }
        }
    }

    public sealed class Command
    {
        public Command(string command)
        {
            CommandText = command;
        }

        public string CommandText { get; private set; }

        public CommandParameterCollection Parameters { get; } = new CommandParameterCollection();
    }

    public sealed class CommandParameterCollection : List<KeyValuePair<string, object>>
    {
        public void Add(string name, object value)
        {
            Add(new KeyValuePair<string, object>(name, value));
        }
    }
}
