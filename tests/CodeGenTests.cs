using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.MSXML6;
using Xunit;
using DTRW = Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace ISCodeGen.Tests
{
    public class CodeGenTests
    {
        /// <summary>
        /// The module that the program writes for the sample compiles, and CreatePackage() rebuilds
        /// the sample, with task data naming the rebuilt connections
        /// </summary>
        [Fact]
        public void ModuleRebuildsTheSample()
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            int exitCode = Program.Main(new string[] { "Sample.dtsx" });
            Console.SetOut(console);
            Assert.Equal(0, exitCode);

            Package rebuilt = (Package)Compile(output.ToString()).GetType("ISCodeGen.Generated.PackageBuilder").GetMethod("CreatePackage").Invoke(null, null);

            Package sample = new Application().LoadPackage("Sample.dtsx", null);
            Assert.Equal(Describe(sample), Describe(rebuilt));
        }

        /// <summary>
        /// Without a package file the program fails
        /// </summary>
        [Fact]
        public void MainWithoutArgumentFails()
        {
            Assert.Equal(1, Program.Main(new string[0]));
        }

        /// <summary>
        /// A property equal to the stock object's is left out and a changed one is written, both
        /// for a type built new and for one cloned in the test package
        /// </summary>
        [Fact]
        public void OnlyChangedPropertiesAreWritten()
        {
            Package package = new Package();
            package.Name = "Changed";
            Executable first = package.Executables.Add("STOCK:SEQUENCE");
            Executable second = package.Executables.Add("STOCK:SEQUENCE");
            package.PrecedenceConstraints.Add(first, second).Value = DTSExecResult.Failure;

            string source = new CodeGen().GetSource(package, new Package());

            Assert.Contains("package.Name = @\"Changed\";", source);
            Assert.DoesNotContain("package.Description", source);
            Assert.Contains("pc1.Value = DTSExecResult.Failure;", source);
            Assert.DoesNotContain("pc1.EvalOp", source);
        }

        /// <summary>
        /// An inherited variable is written once, by its own container, and a collection that is
        /// empty or holds only inherited variables gets no Fill method
        /// </summary>
        [Fact]
        public void OnlyLocalVariablesAndFullCollectionsAreWritten()
        {
            Package package = new Package();
            package.Variables.Add("Outer", false, "User", 1);
            Sequence inherits = (Sequence)package.Executables.Add("STOCK:SEQUENCE");
            inherits.Name = "Inherits";
            Sequence owns = (Sequence)package.Executables.Add("STOCK:SEQUENCE");
            owns.Name = "Owns";
            owns.Variables.Add("Inner", false, "User", 2);

            string source = new CodeGen().GetSource(package, new Package());

            Assert.Equal(2, source.Split("property.Add(\"Outer\"").Length);
            Assert.Contains("property.Add(\"Inner\"", source);
            Assert.DoesNotContain("FillVariables_Inherits", source);
            Assert.DoesNotContain("FillConnections", source);
        }

        /// <summary>
        /// Collections whose owners share a name get numbered method names, and the pipeline's
        /// class id is written as its stock moniker
        /// </summary>
        [Fact]
        public void ExecutablesGetUniqueMethodsAndStockMonikers()
        {
            Package package = new Package();
            for (int i = 0; i < 2; i++)
            {
                Sequence loop = (Sequence)package.Executables.Add("STOCK:SEQUENCE");
                loop.Name = "Loop";
                loop.Executables.Add("{C3BF9DC1-4715-4694-936F-D3CFDA9E42C5}");
            }

            string source = new CodeGen().GetSource(package, new Package());

            Assert.Contains("FillExecutables_Loop(exec1.Executables, exec1);", source);
            Assert.Contains("FillExecutables_Loop2(exec2.Executables, exec2);", source);
            Assert.Contains("property.Add(\"STOCK:PipelineTask\")", source);
            Assert.DoesNotContain("C3BF9DC1", source);
        }

        /// <summary>
        /// One CodeGen used twice gives the same source
        /// </summary>
        [Fact]
        public void CodeGenCanBeReused()
        {
            Package sample = new Application().LoadPackage("Sample.dtsx", null);
            CodeGen codeGen = new CodeGen();
            Assert.Equal(codeGen.GetSource(sample, new Package()), codeGen.GetSource(sample, new Package()));
        }

        /// <summary>
        /// Compiles a module against the framework and the stand-in runtime
        /// </summary>
        /// <param name="module">Module source</param>
        /// <returns>The loaded assembly</returns>
        private static Assembly Compile(string module)
        {
            List<MetadataReference> references = new List<MetadataReference>();
            foreach (string path in Directory.GetFiles(Path.GetDirectoryName(typeof(object).Assembly.Location), "*.dll"))
            {
                references.Add(MetadataReference.CreateFromFile(path));
            }
            references.Add(MetadataReference.CreateFromFile(typeof(Package).Assembly.Location));
            CSharpCompilation compilation = CSharpCompilation.Create("Module", new SyntaxTree[] { CSharpSyntaxTree.ParseText(module) }, references, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            MemoryStream stream = new MemoryStream();
            EmitResult result = compilation.Emit(stream);
            Assert.True(result.Success, string.Join("\n", result.Diagnostics));
            return Assembly.Load(stream.ToArray());
        }

        /// <summary>
        /// Lists a package's values and those of everything it holds, IDs left out and connection
        /// IDs given as the connections' names
        /// </summary>
        /// <param name="package">Package to list</param>
        /// <returns>One line a value</returns>
        private static string Describe(Package package)
        {
            StringBuilder text = new StringBuilder();
            Describe(package, text);
            string result = text.ToString();
            foreach (ConnectionManager connection in package.Connections)
            {
                result = result.Replace(connection.ID, connection.Name);
            }
            return result;
        }

        /// <summary>
        /// Lists an object's values by reflection, with the saved XML of connections and tasks
        /// </summary>
        /// <param name="o">Object to list</param>
        /// <param name="text">Gets the lines</param>
        private static void Describe(object o, StringBuilder text)
        {
            foreach (PropertyInfo property in o.GetType().GetProperties())
            {
                object value = property.GetValue(o, null);
                if (value is DTSReadOnlyCollectionBase)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        Describe(item, text);
                    }
                }
                else if (value is IDTSName)
                {
                    text.AppendLine(property.Name + ": " + ((IDTSName)value).Name);
                }
                else if (value is IDTSComponentPersist)
                {
                    XmlDocument doc = new XmlDocument();
                    ((IDTSComponentPersist)value).SaveToXML(doc, null);
                    text.AppendLine(doc.InnerXml);
                }
                else if (value is DTRW.IDTSComponentPersist90)
                {
                    IXMLDOMDocument doc = new DOMDocument60Class();
                    ((DTRW.IDTSComponentPersist90)value).SaveToXML(doc, null);
                    text.AppendLine(doc.xml);
                }
                else if (property.Name != "ID")
                {
                    text.AppendLine(property.Name + ": " + value);
                }
            }
            if (o is ConnectionManager)
            {
                XmlDocument doc = new XmlDocument();
                ((ConnectionManager)o).SaveToXML(ref doc, null, null);
                text.AppendLine(doc.InnerXml);
            }
        }
    }
}
