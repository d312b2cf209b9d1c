// Stand-in for the terminal program: it does the host's part for the plugin and no more. It checks no licence.
using System;
using Resto.Front.Api;

namespace FrontHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: FrontHost <terminal name> <restaurant name> <department code>");
                return 2;
            }

            PluginContext.Log = new ConsoleLog();
            PluginContext.Operations = new Operations(args[0], args[1], args[2]);
            var plugin = new Plugin.EntryPoint();
            Console.ReadLine();
            plugin.Dispose();
            return 0;
        }
    }

    /// <summary>
    /// Writes each line to the console with its level.
    /// </summary>
    public sealed class ConsoleLog : ILog
    {
        public void Info(string message) => Console.WriteLine("INFO " + message);
        public void Warn(string message) => Console.WriteLine("WARN " + message);
        public void Error(string message) => Console.WriteLine("ERROR " + message);
        public void Error(string message, Exception exception) => Console.WriteLine("ERROR " + message + " " + exception);
    }

    /// <summary>
    /// Answers the terminal and restaurant given on the command line; the terminal's id is new each run.
    /// </summary>
    public sealed class Operations : IOperationService, ITerminal, IRestaurant
    {
        private readonly string _terminalName;
        private readonly string _restaurantName;

        public Operations(string terminalName, string restaurantName, string departmentCode)
        {
            _terminalName = terminalName;
            _restaurantName = restaurantName;
            DepartmentCode = departmentCode;
        }

        public Guid Id { get; } = Guid.NewGuid();
        string ITerminal.Name => _terminalName;
        string IRestaurant.Name => _restaurantName;
        public string DepartmentCode { get; }
        public ITerminal GetHostTerminal() => this;
        public IRestaurant GetHostRestaurant() => this;
    }
}
