using System;
using Microsoft.SqlServer.Dts.Runtime;

namespace ISCodeGen
{
    internal static class Program
    {
        /// <summary>
        /// Writes the module that rebuilds the package named by the one argument
        /// </summary>
        /// <param name="args">The package file</param>
        /// <returns>0, or 1 when no package file is named</returns>
        internal static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: ISCodeGen <package.dtsx>");
                return 1;
            }
            Package package = new Application().LoadPackage(args[0], null);
            CodeGen codeGen = new CodeGen();
            Console.Write(codeGen.GetModule(codeGen.GetSource(package, new Package())));
            return 0;
        }
    }
}
