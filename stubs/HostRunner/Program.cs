// The host runner's command line:
// HostRunner <add-in.dll> [--project <file.elk>] [--select <number,number>] [ActionName [Name=Value ...]]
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
                Console.Error.WriteLine("usage: HostRunner <add-in.dll> [--project <file.elk>] [--select <number,number>] [ActionName [Name=Value ...]]");
                return 2;
            }

            var rest = args.Skip(1).ToList();
            string projectPath = null;
            var selection = new int[0];
            while (rest.Count > 1 && rest[0].StartsWith("--"))
            {
                if (rest[0] == "--project") projectPath = rest[1];
                if (rest[0] == "--select") selection = rest[1].Split(',').Select(int.Parse).ToArray();
                rest.RemoveRange(0, 2);
            }

            var host = new EplanHost(Console.Out);
            host.Start(args[0]);
            host.PrintRibbon();
            host.PrintActions();

            var project = projectPath == null ? null : host.Open(projectPath, selection);
            var result = true;
            if (rest.Count > 0)
            {
                result = host.Run(rest[0], rest.Skip(1));
            }

            if (project != null)
            {
                host.PrintMessages(project);
                project.Save();
                Console.WriteLine($"Project written: {project.ProjectLinkFilePath}");
            }

            host.End();
            Console.WriteLine("After main end:");
            host.PrintRibbon();
            return result ? 0 : 1;
        }
    }
}
