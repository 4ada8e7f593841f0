// The host runner's command line: HostRunner <add-in.dll> [ActionName [Name=Value ...]]
using System;
using System.Linq;

namespace Eplan.HostRunner
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: HostRunner <add-in.dll> [ActionName [Name=Value ...]]");
                return 2;
            }

            var host = new EplanHost(Console.Out);
            host.Start(args[0]);
            host.PrintRibbon();
            host.PrintActions();

            var result = true;
            if (args.Length > 1)
            {
                result = host.Run(args[1], args.Skip(2));
            }

            host.End();
            Console.WriteLine("After main end:");
            host.PrintRibbon();
            return result ? 0 : 1;
        }
    }
}
