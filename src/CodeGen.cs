using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.SqlServer.Dts.Runtime;
using System.Collections.Specialized;
using System.Text;
using DTRW = Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Microsoft.SqlServer.MSXML6;

namespace ISCodeGen
{
    internal partial class CodeGen
    {
        /// <summary>
        /// A set of properties to ignore when generating output
        /// </summary>
        private StringCollection ignoreProperties = new StringCollection();

        /// <summary>
        /// A dictionary of custom callbacks for output generation
        /// </summary>
        private Dictionary<string, Delegate> callbackProperties = new Dictionary<string, Delegate>();

        /// <summary>
        /// Translates internal object names to friendly names
        /// </summary>
        private Dictionary<string, string> creationNameTranslations = new Dictionary<string, string>();

        /// <summary>
        /// Queue of inner functions to write
        /// </summary>
        private Queue<MethodData> writeQueue = new Queue<MethodData>();

        /// <summary>
        /// A list of used method names to keep from creating duplicates
        /// </summary>
        private StringCollection usedMethodNames = new StringCollection();

        /// <summary>
        /// Output StringBuilder
        /// </summary>
        private StringBuilder source = new StringBuilder();

        /// <summary>
        /// The package used for testing purposes
        /// </summary>
        private Package testPackage;

        /// <summary>
        /// A PrecedenceConstraint used to create clones
        /// </summary>
        private PrecedenceConstraint constraintClone;

        /// <summary>
        /// Constructor
        /// </summary>
        public CodeGen()
        {
            // Ignored Properties
            ignoreProperties.Add("Package.Properties");
            // Every entry is matched as "TypeName.PropertyName" or "*.PropertyName" in
            // ProcessProperty, so the type part must be the runtime type's short name, not a base
            // class name.
            ignoreProperties.Add("Package.ExtendedProperties");
            ignoreProperties.Add("Package.EventInfos");
            ignoreProperties.Add("Package.LogEntryInfos");
            ignoreProperties.Add("Package.VariableDispenser");
            ignoreProperties.Add("Variable.Value");

            // Custom Callbacks
            callbackProperties.Add("Package.Connections", new WritePropertyDelegate(WriteConnections));
            // Wildcard keys apply to any owner type; a full "Type.Property" key is tried first, so
            // it wins over the wildcard for the same property.
            callbackProperties.Add("*.Executables", new WritePropertyDelegate(WriteExecutables));
            callbackProperties.Add("*.EventHandlers", new WritePropertyDelegate(WriteEventHandlers));
            callbackProperties.Add("*.PrecedenceConstraints", new WritePropertyDelegate(WritePrecedenceConstraints));
            callbackProperties.Add("*.Variables", new WritePropertyDelegate(WriteVariables));

            // Creation Names
            creationNameTranslations.Add("{C3BF9DC1-4715-4694-936F-D3CFDA9E42C5}", "STOCK:PipelineTask");
        }

        /// <summary>
        /// Generate a method that creates a package object structure
        /// </summary>
        /// <param name="package">The package to collect source for</param>
        /// <param name="test">The fully validated test package</param>
        /// <returns>Source code</returns>
        public string GetSource(Package package, Package test)
        {
            // Held only while this call runs; CreateObjectClone adds throwaway containers,
            // connections and variables to this package to get default values to compare against.
            this.testPackage = test;

            source.Append("\t\tpublic static Package CreatePackage()\r\n\t\t{\r\n");
            // The map is static, so a second call must not find the first call's IDs in it.
            source.Append("\t\t\tguidTranslations.Clear();\r\n");
            source.Append("\t\t\tPackage package = new Package();\r\n\r\n");
            WriteSourceForType(package, "package");
            source.Append("\r\n\t\t\treturn package;\r\n\t\t}\r\n");
            source.Append("\r\n\t\tprivate static Dictionary<String, String> guidTranslations = new Dictionary<String, String>();\r\n");

            // Callbacks can enqueue more Fill methods while they run (nested executables,
            // handlers, variables), so the loop drains until no new work appears rather than
            // walking a fixed list.
            while (this.writeQueue.Count != 0)
            {
                MethodData tag = this.writeQueue.Dequeue();
                // The generated parameter types come from the runtime types of the collection and
                // its owner, so the Fill signature matches whatever was queued.
                source.AppendFormat("\r\n\t\tprivate static void {0}({1} property, {2} obj)\r\n\t\t{{\r\n", tag.MethodName, tag.Value.GetType().Name, tag.Object.GetType().Name);
                tag.Callback.DynamicInvoke(tag.Object, tag.PropertyInfo, tag.Value);
                source.Append("\t\t}\r\n");
            }

            source.Append("\r\n\t\tprivate static string TranslateGuids(string persisted)\r\n\t\t{\r\n");
            source.Append("\t\t\tforeach (string old in guidTranslations.Keys)\r\n\t\t\t{\r\n");
            source.Append("\t\t\t\tpersisted = persisted.Replace(old, guidTranslations[old]);\r\n\t\t\t}\r\n");
            source.Append("\t\t\treturn persisted;\r\n\t\t}\r\n");

            // State is reset after each call so one CodeGen can be reused; leftover method names
            // would otherwise push later names to suffixed forms such as "FillVariables2".
            string result = source.ToString();
            source.Remove(0, source.Length);
            usedMethodNames.Clear();
            constraintClone = null;
            testPackage = null;
            return result;
        }

        /// <summary>
        /// Generate a module from source
        /// </summary>
        /// <param name="source">Source code to include in module</param>
        /// <returns>A fully formed module</returns>
        public string GetModule(string source)
        {
            // The template must be an embedded resource with this exact name; a missing resource
            // makes the stream null and the reader constructor throw.
            System.IO.StreamReader sr = new System.IO.StreamReader(this.GetType().Assembly.GetManifestResourceStream("ISCodeGen.Program.txt"));
            string module = sr.ReadToEnd();
            sr.Close();
            // Every "####" in the template is replaced, so the template should hold that marker
            // exactly once.
            return module.Replace("####", source);
        }

        #region Type Processing

        /// <summary>
        /// Generate source for a type
        /// </summary>
        /// <param name="o">Instance of a type to create source for</param>
        /// <param name="variableName">Variable name to use in source</param>
        private void WriteSourceForType(object o, string variableName)
        {
            Type t = o.GetType();

            // Create a stock implementation to compare to
            object exampleInstance = null;
            // Types without a public parameterless constructor (or whose constructor fails) fall
            // back to a clone built inside the test package; a null result means every writable
            // non-null property is emitted.
            try
            {
                exampleInstance = Activator.CreateInstance(t);
            }
            catch (Exception)
            {
                exampleInstance = this.CreateObjectClone(o);
            }

            foreach (PropertyInfo propertyInfo in t.GetProperties())
            {
                if (propertyInfo.CanRead)
                {
                    object value = propertyInfo.GetValue(o, null);
                    // Ignored and callback properties return true and never reach the default
                    // comparison, so they are not also written as assignments.
                    if (ProcessProperty(variableName, o, propertyInfo, value) == false)
                    {
                        // Compare to example values
                        object exampleValue = null;
                        if (exampleInstance != null)
                        {
                            exampleValue = propertyInfo.GetValue(exampleInstance, null);
                        }
                        // Only writable properties that differ from the stock instance are
                        // emitted, which keeps defaults out of the generated code.
                        if (propertyInfo.CanWrite && !EqualPropertyValues(propertyInfo, value, exampleValue))
                        {
                            source.AppendFormat("\t\t\t{0}.{1} = {2};\r\n", variableName, propertyInfo.Name, GetIdentifier(propertyInfo, value));
                        }
                    }
                }
            }
        }
        #endregion

        #region Collection Processing

        /// <summary>
        /// Generate source for connections
        /// </summary>
        /// <param name="o">Object containing collection</param>
        /// <param name="propertyInfo">Metadata</param>
        /// <param name="value">The collection value</param>
        private void WriteConnections(object o, PropertyInfo propertyInfo, object value)
        {
            Connections connections = (Connections)value;
            int count = 0;
            foreach (ConnectionManager conn in connections)
            {
                count++;
                string cmVar = "cm" + count;

                if (count != 1)
                {
                    source.Append("\r\n");
                }
                // The saved ID is mapped to the ID the rebuilt connection gets, so TranslateGuids
                // can rewrite references to it inside persisted XML written later.
                source.AppendFormat("\t\t\tConnectionManager {0} = property.Add(\"{1}\");\r\n\t\t\tguidTranslations.Add(\"{2}\", {0}.ID);\r\n\r\n", cmVar, conn.CreationName, conn.ID);
                WriteSourceForType(conn, cmVar);

                // Do a special case for Flat File connections
                if (conn.CreationName == "FLATFILE" || conn.CreationName == "MULTIFLATFILE")
                {
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    conn.SaveToXML(ref doc, null, null);

                    // Output the literal value to the source
                    source.AppendFormat("\r\n\t\t\tXmlDocument doc{0} = new XmlDocument();\r\n", count);
                    // Quotes are doubled because the XML is emitted inside a verbatim string
                    // literal; the mapping is applied when the generated code runs, after all
                    // connections are added.
                    source.AppendFormat("\t\t\tdoc{0}.LoadXml(TranslateGuids(@\"{1}\"));\r\n", count, doc.InnerXml.Replace("\"", "\"\""));
                    source.AppendFormat("\t\t\t{0}.LoadFromXML(doc{1}.DocumentElement, null);\r\n", cmVar, count);
                }
            }
        }

        /// <summary>
        /// Generate source for tasks and containers
        /// </summary>
        /// <param name="o">Object containing collection</param>
        /// <param name="propertyInfo">Property metadata</param>
        /// <param name="value">Value that holds the collection</param>
        private void WriteExecutables(object o, PropertyInfo propertyInfo, object value)
        {
            Executables executables = (Executables)value;
            int count = 0;
            foreach (DtsContainer child in executables)
            {
                count++;
                string execVar = "exec" + count;

                // Pipeline tasks can report a class identifier as their creation name; it is
                // swapped for the stock moniker before being written to Add.
                string creationName = GetCanonicalCreationName(child.CreationName);
                object container = GetSpecializedContainer(child);

                if (count != 1)
                {
                    source.Append("\r\n");
                }
                source.AppendFormat("\t\t\t{0} {1} = ({0}) property.Add(\"{2}\");\r\n\r\n", container.GetType().Name, execVar, creationName);
                WriteSourceForType(container, execVar);

                // Process Task.InnerObject
                if (child is TaskHost)
                {
                    TaskHost taskHost = (TaskHost)child;

                    // System provided tasks expose IDTSComponentPersist
                    IDTSComponentPersist ser = taskHost.InnerObject as IDTSComponentPersist;
                    if (ser != null)
                    {
                        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                        ser.SaveToXML(doc, null);

                        // Output the literal value to the source
                        source.AppendFormat("\r\n\t\t\tXmlDocument doc{0} = new XmlDocument();\r\n", count);
                        source.AppendFormat("\t\t\tdoc{0}.LoadXml(TranslateGuids(@\"{1}\"));\r\n", count, doc.InnerXml.Replace("\"", "\"\""));
                        source.AppendFormat("\t\t\t((IDTSComponentPersist) {0}.InnerObject).LoadFromXML(doc{1}.DocumentElement, null);\r\n", execVar, count);
                    }
                    else
                    {
                        // Older tasks expose only the wrapper persist interface, which works with
                        // an MSXML document instead of System.Xml, hence the separate doc type and
                        // lowercase loadXML/documentElement calls.
                        DTRW.IDTSComponentPersist90 ser90 = taskHost.InnerObject as DTRW.IDTSComponentPersist90;
                        if (ser90 != null)
                        {
                            IXMLDOMDocument doc = new DOMDocument60Class();
                            ser90.SaveToXML(doc, null);

                            // Output the literal value to the source
                            source.AppendFormat("\r\n\t\t\tIXMLDOMDocument doc{0} = new DOMDocument60Class();\r\n", count);
                            source.AppendFormat("\t\t\tdoc{0}.loadXML(TranslateGuids(@\"{1}\"));\r\n", count, doc.xml.Replace("\"", "\"\""));
                            source.AppendFormat("\t\t\t((DTRW.IDTSComponentPersist90) {0}.InnerObject).LoadFromXML(doc{1}.documentElement, null);\r\n", execVar, count);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Generate source for event handlers
        /// </summary>
        /// <param name="o">Object containing collection</param>
        /// <param name="propertyInfo">Property metadata</param>
        /// <param name="value">Value that holds the collection</param>
        private void WriteEventHandlers(object o, PropertyInfo propertyInfo, object value)
        {
            DtsEventHandlers handlers = (DtsEventHandlers)value;
            int count = 0;
            foreach (DtsEventHandler child in handlers)
            {
                count++;
                string execVar = "evh" + count;

                string creationName = GetCanonicalCreationName(child.CreationName);

                if (count != 1)
                {
                    source.Append("\r\n");
                }
                source.AppendFormat("\t\t\tDtsEventHandler {0} = (DtsEventHandler) property.Add(\"{1}\");\r\n\r\n", execVar, creationName);
                WriteSourceForType(GetSpecializedContainer(child), execVar);
            }
        }

        /// <summary>
        /// Generate source for precedence constraints
        /// </summary>
        /// <param name="o">Object containing collection</param>
        /// <param name="propertyInfo">Property metadata</param>
        /// <param name="value">Value that holds the collection</param>
        private void WritePrecedenceConstraints(object o, PropertyInfo propertyInfo, object value)
        {
            PrecedenceConstraints precedence = (PrecedenceConstraints)value;
            int count = 0;
            foreach (PrecedenceConstraint pc in precedence)
            {
                count++;
                string pcVar = "pc" + count;

                if (count != 1) { source.Append("\r\n"); }
                // Constraints are rebuilt by looking up both ends by name in the owner's
                // Executables, so they rely on names that are unique in that container and on the
                // executables being written before this Fill method.
                source.AppendFormat("\t\t\tPrecedenceConstraint {0} = property.Add(obj.Executables[@\"{1}\"], obj.Executables[@\"{2}\"]);\r\n\r\n", pcVar, ((IDTSName)pc.PrecedenceExecutable).Name.Replace("\"", "\"\""), ((IDTSName)pc.ConstrainedExecutable).Name.Replace("\"", "\"\""));
                WriteSourceForType(pc, pcVar);
            }
        }

        private void WriteVariables(object o, PropertyInfo propertyInfo, object value)
        {
            Variables variables = (Variables)value;

            // Retrieve the reference Variables object
            Variables parentVariables = null;
            // Variables whose ID also appears in the parent's collection are taken as inherited
            // and skipped; for objects that are not containers, or a container with no parent,
            // every non-system variable is written.
            if (o is DtsContainer)
            {
                DtsContainer container = (DtsContainer)o;
                DtsContainer parent = container.Parent;
                if (parent != null)
                {
                    parentVariables = parent.Variables;
                }
            }

            // Write out source for each variable
            int count = 0;
            foreach (Variable v in variables)
            {
                if (!v.SystemVariable)
                {
                    // Determine if this variable is inherited
                    if (parentVariables == null || !parentVariables.Contains(v.ID))
                    {
                        // Write out source
                        count++;
                        string varVar = "var" + count;

                        if (count != 1) { source.Append("\r\n"); }
                        // Value goes into Add because "Variable.Value" is in the ignore list and
                        // so is never written as an assignment.
                        source.AppendFormat("\t\t\tVariable {0} = property.Add(\"{1}\", {2}, \"{3}\", {4});\r\n\r\n", varVar, v.Name, GetIdentifier(null, v.ReadOnly), v.Namespace, GetIdentifier(null, v.Value));
                        WriteSourceForType(v, varVar);
                    }
                }
            }
        }
        #endregion

        #region Utility
        /// <summary>
        /// Process a property
        /// </summary>
        /// <param name="variableName">Variable reference for writing source code</param>
        /// <param name="o">Owner object</param>
        /// <param name="propertyInfo">Metadata about the property</param>
        /// <param name="value">Property value</param>
        /// <returns>True if the property was processed, false if default processing should occur</returns>
        private bool ProcessProperty(string variableName, object o, PropertyInfo propertyInfo, object value)
        {
            // The short runtime type name is used, so keys such as "Package.Connections" match
            // only that exact type.
            string fullPath = string.Format("{0}.{1}", o.GetType().Name, propertyInfo.Name);
            string wildCardPath = string.Format("*.{0}", propertyInfo.Name);

            // Check if we should ignore the property
            if (ignoreProperties.Contains(fullPath) || ignoreProperties.Contains(wildCardPath))
            {
                return true;
            }

            Delegate d;
            if (callbackProperties.TryGetValue(fullPath, out d) || callbackProperties.TryGetValue(wildCardPath, out d))
            {
                // Empty collections do not need generation
                if (value is DTSReadOnlyCollectionBase)
                {
                    DTSReadOnlyCollectionBase collection = (DTSReadOnlyCollectionBase)value;
                    if (collection.Count == 0)
                    {
                        return true;
                    }
                }

                // Variables without local entries do not need generation
                if (value is Variables && this.GetLocalVariableCount((DtsContainer)o) == 0) { return true; }

                // Generate source
                MethodData tag;
                tag.Callback = d;
                // The owner's name is folded in so that collections on different objects get
                // separate method names, e.g. "FillVariables_Loop".
                tag.MethodName = CreateMethodName("Fill", propertyInfo.Name, o as IDTSName);
                tag.Object = o;
                tag.PropertyInfo = propertyInfo;
                tag.Value = value;

                // Write out some code
                writeQueue.Enqueue(tag);
                // The call is written now at the current position in the parent method, while its
                // body is written later from the queue.
                source.AppendFormat("\t\t\t{0}({1}.{2}, {1});\r\n", tag.MethodName, variableName, propertyInfo.Name);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares to properties
        /// </summary>
        /// <param name="propertyInfo">Metadata</param>
        /// <param name="val1">Value to compare</param>
        /// <param name="val2">Value to compare</param>
        /// <returns>True if equal</returns>
        private bool EqualPropertyValues(PropertyInfo propertyInfo, object val1, object val2)
        {
            // Special case empty string business
            if (val1 is string && (string)val1 == string.Empty)
            {
                if (val2 == null || val2 is string && (string)val2 == string.Empty)
                {
                    return true;
                }
            }
            if (val1 == null)
            {
                return (val2 == null || val2 is string && (string)val2 == string.Empty);
            }
            if (val2 == null)
            {
                return false;
            }
            // Empty collections should compare to each other
            if (val1 is DTSReadOnlyCollectionBase && ((DTSReadOnlyCollectionBase)val1).Count == 0 && ((DTSReadOnlyCollectionBase)val2).Count == 0)
            {
                return true;
            }
            return val1.Equals(val2);
        }

        /// <summary>
        /// Retrieves the source identifier
        /// </summary>
        /// <param name="propertyInfo">Metadata about the property</param>
        /// <param name="value">The property value</param>
        /// <returns>An identifier based on the value</returns>
        private string GetIdentifier(PropertyInfo propertyInfo, object value)
        {
            if (value == null)
            {
                return "null";
            }
            if (value is string)
            {
                // Quotes are doubled to fit a verbatim literal; other characters, line breaks
                // included, pass through as they are.
                return string.Format("@\"{0}\"", ((string)value).Replace("\"", "\"\""));
            }
            if (value is bool)
            {
                return ((bool)value) ? "true" : "false";
            }
            if (value is DateTime)
            {
                DateTime dateValue = (DateTime)value;
                // Sub-millisecond ticks are dropped, so a DateTime that carries them is rebuilt
                // with millisecond precision only.
                return string.Format("new DateTime({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7})", dateValue.Year, dateValue.Month, dateValue.Day, dateValue.Hour, dateValue.Minute, dateValue.Second, dateValue.Millisecond, GetEnumValue(dateValue.Kind));
            }
            if (value.GetType().IsEnum)
            {
                return GetEnumValue(value);
            }
            // Other values fall back to ToString, which gives valid source only for types such as
            // numbers; the invariant culture keeps a decimal point whatever the machine's culture.
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Retrieves an enumerated value for source
        /// </summary>
        /// <param name="o">Enum value object</param>
        /// <returns>An enumerated value for generated source</returns>
        private string GetEnumValue(object o)
        {
            // Uses the short type name, so the generated module must import the enum's namespace.
            // A flags combination with several bits gives "A, B", which is not a valid expression.
            return string.Format("{0}.{1}", o.GetType().Name, o.ToString());
        }

        /// <summary>
        /// Creates a unique method name
        /// </summary>
        /// <param name="baseName">A name that will be used as the method name base</param>
        /// <param name="propertyName">Name of the property that the object is associated with</param>
        /// <param name="objectName">Additional context to associate with the method name</param>
        /// <returns>A method name</returns>
        private string CreateMethodName(string baseName, string propertyName, IDTSName objectName)
        {
            string methodName = baseName + propertyName;
            if (objectName != null)
            {
                methodName += "_" + GetSafeName(objectName.Name);
            }
            string testName = methodName;
            int counter = 1;
            // A repeated name gets a counter starting at 2: "FillX", then "FillX2", "FillX3".
            while (usedMethodNames.Contains(testName))
            {
                counter++;
                testName = methodName + counter;
            }
            usedMethodNames.Add(testName);
            return testName;
        }

        /// <summary>
        /// Retrieve the number of local variables for a given container
        /// </summary>
        /// <param name="container">Container to examine</param>
        /// <returns>Count</returns>
        private int GetLocalVariableCount(DtsContainer container)
        {
            DtsContainer parent = container.Parent;
            int total = 0;
            // Counts the parent's non-System variables, which appear again in the child's
            // collection; subtracting them leaves only the entries defined on the container
            // itself.
            int inheritedCount = 0;
            if (parent != null)
            {
                foreach (Variable parentVariable in parent.Variables)
                {
                    if (string.Compare(parentVariable.Namespace, "System", true) != 0)
                    {
                        inheritedCount++;
                    }
                }
            }
            foreach (Variable v in container.Variables)
            {
                if (string.Compare(v.Namespace, "System", true) != 0)
                {
                    total++;
                }
            }
            return total - inheritedCount;
        }

        private object CreateObjectClone(object subject)
        {
            object result = null;
            if (subject is DtsEventHandler)
            {
                // Event handlers cannot be added on their own, so a throwaway Sequence hosts the
                // reference handler.
                Sequence seq = this.testPackage.Executables.Add("STOCK:SEQUENCE") as Sequence;
                result = seq.EventHandlers.Add(((DtsEventHandler)subject).CreationName);
            }
            else if (subject is DtsContainer)
            {
                result = this.testPackage.Executables.Add(((DtsContainer)subject).CreationName);
            }
            else if (subject is ConnectionManager)
            {
                result = this.testPackage.Connections.Add(((ConnectionManager)subject).CreationName);
            }
            else if (subject is Variable)
            {
                // A random name avoids clashes with earlier reference variables in the same test
                // package.
                result = this.testPackage.Variables.Add("V" + Guid.NewGuid().ToString("N"), false, "User", 0);
            }
            else if (subject is PrecedenceConstraint)
            {
                // One reference constraint is built once per GetSource call and shared, since it
                // is only read for its default values.
                if (this.constraintClone == null)
                {
                    // Need two sequence containers to create a precedence constraint
                    Executable c1 = this.testPackage.Executables.Add("STOCK:SEQUENCE");
                    Executable c2 = this.testPackage.Executables.Add("STOCK:SEQUENCE");
                    this.constraintClone = this.testPackage.PrecedenceConstraints.Add(c1, c2);
                }
                result = this.constraintClone;
            }
            return result;
        }

        private string GetCanonicalCreationName(string creationName)
        {
            string result;
            if (this.creationNameTranslations.TryGetValue(creationName, out result))
            {
                return result;
            }
            return creationName;
        }

        /// <summary>
        /// Retrieves a valid source-code safe name
        /// </summary>
        /// <param name="objectName">Name to clean up</param>
        /// <returns>A safe name</returns>
        private string GetSafeName(string objectName)
        {
            StringBuilder sb = new StringBuilder(objectName.Length);
            for (int i = 0; i < objectName.Length; i++)
            {
                // Keeps letters anywhere and digits only after the first character; with a digit
                // first it is dropped, e.g. "1st Load" becomes "stLoad". A name with no letters
                // gives an empty suffix.
                if (char.IsLetter(objectName[i]) || (i > 0 && char.IsDigit(objectName[i])))
                {
                    sb.Append(objectName[i]);
                }
            }
            return sb.ToString();
        }
        #endregion

        private delegate void WritePropertyDelegate(object o, PropertyInfo propertyInfo, object value);
    }
}
