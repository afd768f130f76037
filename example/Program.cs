// The host's part, and no more: starts the connector's setup and release scripts the way the
// capture host would, on a batch-class file, through the Kofax.ReleaseLib stand-in.
using System;
using System.Collections.Generic;
using System.Linq;

using Kofax.ReleaseLib;

namespace TalneVel.Example
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            switch (args.FirstOrDefault())
            {
                case "setup" when args.Length >= 2:
                {
                    var setup = new ExporterSetup { SetupData = new ReleaseSetupData(args[1], args.Skip(2)) };
                    Console.WriteLine("OpenScript: " + setup.OpenScript());
                    Console.WriteLine("RunUI: " + setup.RunUI());
                    Print(setup.SetupData.ErrorLog, "error log");
                    return 0;
                }
                case "action" when args.Length >= 3:
                {
                    // The host raises one action after another on the same setup script.
                    var setup = new ExporterSetup { SetupData = new ReleaseSetupData(args[2], args.Skip(3)) };
                    foreach (var name in args[1].Split(','))
                    {
                        var action = (KfxActionValue)Enum.Parse(typeof(KfxActionValue), name);
                        string str1 = string.Empty, str2 = string.Empty;
                        int errors = setup.SetupData.ErrorLog.Count;
                        Console.WriteLine("ActionEvent " + name + ": " + setup.ActionEvent(ref action, ref str1, ref str2));
                        Print(setup.SetupData.ErrorLog.Skip(errors), "error log");
                    }
                    return 0;
                }
                case "release" when args.Length >= 3:
                {
                    // ExporterExport.Dispose and ExporterSetup.CloseScript release COM objects,
                    // and there is no COM here: neither is called.
                    var export = new ExporterExport();
                    Console.WriteLine("OpenScript: " + export.OpenScript());
                    foreach (var document in args.Skip(3))
                    {
                        var parts = document.Split(';');
                        var indexValues = new Dictionary<string, string>();
                        foreach (var field in parts.Skip(1).Select(part => part.Split(new[] { '=' }, 2)))
                            indexValues[field[0]] = field.Length > 1 ? field[1] : string.Empty;
                        export.DocumentData = new ReleaseData(args[1], args[2], parts[0], indexValues);
                        Console.WriteLine("ReleaseDoc " + parts[0] + ": " + export.ReleaseDoc());
                        Print(export.DocumentData.Messages, "message");
                        Print(export.DocumentData.ErrorLog, "error log");
                    }
                    // CloseScript reports to the last document's data.
                    var last = export.DocumentData;
                    int messages = last?.Messages.Count ?? 0, errors = last?.ErrorLog.Count ?? 0;
                    Console.WriteLine("CloseScript: " + export.CloseScript());
                    if (null != last)
                    {
                        Print(last.Messages.Skip(messages), "message");
                        Print(last.ErrorLog.Skip(errors), "error log");
                    }
                    return 0;
                }
                default:
                    Console.Error.WriteLine("usage: Example setup <batch-class file> <index field>...");
                    Console.Error.WriteLine("       Example action <action name>[,<action name>...] <batch-class file> <index field>...");
                    Console.Error.WriteLine("       Example release <batch-class file> <batch name> \"<image file>;<field>=<value>;...\"...");
                    return 2;
            }
        }

        private static void Print(IEnumerable<string> lines, string kind)
        {
            foreach (var line in lines)
                Console.WriteLine("  " + kind + ": " + line);
        }
    }
}
