using System;
using System.IO;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A game started as the host starts it, with its own save folder, its log captured.
    /// The engine is one per process, so tests run one at a time.
    /// </summary>
    public sealed class GameSession : IDisposable
    {
        private readonly StringWriter _log = new StringWriter();
        private readonly TextWriter _console = Console.Out;

        public string SaveFolder { get; }

        public GameSession()
        {
            SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(SaveFolder);
            Console.SetOut(_log);
            Player.Boot(SaveFolder);
        }

        /// <summary>Runs host command lines, as typed on standard input.</summary>
        public GameSession Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                Player.Execute(line);
            }
            return this;
        }

        public string Log => _log.ToString();

        public string Screen => ScreenPrinter.Describe();

        public void Dispose()
        {
            Console.SetOut(_console);
            Player.Shutdown();
        }
    }
}
