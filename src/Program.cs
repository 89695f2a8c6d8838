/*
 * Reads each module listed in the first argument, collects string constants whose whole text is a
 * dotted name such as "a.B1.c", and writes the distinct set as a one-line JSON array to the second
 * argument's path. A wrong argument count or any thrown exception prints an error and exits with
 * -1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text.RegularExpressions;
using Mono.Cecil;


namespace DLLAnalyzer
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Expecting two arguments. Found " + args.Length + ", aborting.");
                Environment.Exit(-1);
            }

            try
            {
                // arg0 is a list of paths separated with PathSeparator OS separator.
                string[] initPackagePaths = args[0].Split(Path.PathSeparator);
                // arg1 is the output path.
                string outputPath = args[1];

                // The set drops duplicates found across all modules.
                HashSet<string> set = new HashSet<string>();
                foreach (string initPackagePath in initPackagePaths)
                {
                    ModuleDefinition module = ModuleDefinition.ReadModule(initPackagePath);

                    // Cecil's module.Types lists top-level types, so fields of nested types are
                    // not visited.
                    foreach (var type in module.Types)
                    {
                        foreach (var field in type.Fields)
                        {
                            if (field.IsLiteral && field.FieldType.Name == "String" && field.Constant != null)
                            {
                                string str = field.Constant.ToString();
                                if (isClassName(str))
                                    set.Add(str);
                            }
                        }
                    }
                    module.Dispose();
                }

                // Serialize it into JSON and dump it to the output path.
                string jsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(set);
                File.WriteAllLines(outputPath, new string[] { jsonStr });
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.ToString());
                Environment.Exit(-1);
            }

        }

        static bool isClassName(string str)
        {
            Regex regex = new Regex("([a-zA-Z][a-zA-Z0-9]*\\.)+[a-zA-Z][a-zA-Z0-9]*");
            Match m = regex.Match(str);
            // Equal lengths force the match to span the whole string: "a.b c" matches only "a.b",
            // so 3 ≠ 5 rejects it, and "Foo" fails because at least one dot is required.
            return m.Success && m.Length == str.Length;
        }
    }
}
