// Stands in for the SSIS runtime assemblies (here Microsoft.SqlServer.ManagedDTS, namespace
// Microsoft.SqlServer.Dts.Runtime), which no registry here serves: the members that ISCodeGen and
// the modules it writes call, keeping packages in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using DTRW = Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Microsoft.SqlServer.Dts.Runtime
{
    /// <summary>
    /// A task or container
    /// </summary>
    public interface Executable
    {
    }

    /// <summary>
    /// An object with a name
    /// </summary>
    public interface IDTSName
    {
        string Name { get; }
    }

    /// <summary>
    /// Receives the events of loading a package or connection
    /// </summary>
    public interface IDTSEvents
    {
    }

    /// <summary>
    /// Receives the events of loading or saving task data
    /// </summary>
    public interface IDTSInfoEvents
    {
    }

    /// <summary>
    /// Saves and loads a task's own data as System.Xml
    /// </summary>
    public interface IDTSComponentPersist
    {
        void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents);

        void LoadFromXML(XmlElement elem, IDTSInfoEvents infoEvents);
    }

    /// <summary>
    /// Outcome of an executable that a precedence constraint tests
    /// </summary>
    public enum DTSExecResult
    {
        Success,
        Failure,
        Completion,
        Canceled
    }

    /// <summary>
    /// How a precedence constraint combines its expression and its outcome
    /// </summary>
    public enum DTSPrecedenceEvalOp
    {
        Expression = 1,
        Constraint,
        ExpressionAndConstraint,
        ExpressionOrConstraint
    }

    /// <summary>
    /// Base of the collections: counts and enumerates their items
    /// </summary>
    public abstract class DTSReadOnlyCollectionBase : IEnumerable
    {
        /// <summary>
        /// The items added to this collection
        /// </summary>
        internal List<object> items = new List<object>();

        /// <summary>
        /// The container that owns this collection, where it has one
        /// </summary>
        internal DtsContainer owner;

        public int Count
        {
            get { return this.GetItems().Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return this.GetItems().GetEnumerator();
        }

        /// <summary>
        /// Lists what the collection holds
        /// </summary>
        /// <returns>The items</returns>
        internal virtual List<object> GetItems()
        {
            return this.items;
        }
    }

    /// <summary>
    /// Base of packages, sequences, task hosts and event handlers
    /// </summary>
    public abstract class DtsContainer : Executable, IDTSName
    {
        internal string id = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
        internal DtsContainer parent;
        private string creationName;
        private Variables variables;

        // The collections that the subclasses show; connections only on a package
        internal Connections connections;
        internal Executables executables;
        internal PrecedenceConstraints precedenceConstraints = new PrecedenceConstraints();
        internal DtsEventHandlers eventHandlers;

        internal DtsContainer(string creationName)
        {
            this.creationName = creationName;
            this.Name = string.Empty;
            this.variables = new Variables(this);
            this.executables = new Executables(this);
            this.eventHandlers = new DtsEventHandlers(this);
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ID
        {
            get { return this.id; }
        }

        public string CreationName
        {
            get { return this.creationName; }
        }

        public DtsContainer Parent
        {
            get { return this.parent; }
        }

        public Variables Variables
        {
            get { return this.variables; }
        }
    }

    /// <summary>
    /// A package: connections, then executables and the constraints between them
    /// </summary>
    public class Package : DtsContainer
    {
        public Package() : base("SSIS.Package.2")
        {
            this.connections = new Connections();
        }

        public Connections Connections
        {
            get { return this.connections; }
        }

        public Executables Executables
        {
            get { return this.executables; }
        }

        public PrecedenceConstraints PrecedenceConstraints
        {
            get { return this.precedenceConstraints; }
        }

        public DtsEventHandlers EventHandlers
        {
            get { return this.eventHandlers; }
        }
    }

    /// <summary>
    /// A sequence container
    /// </summary>
    public class Sequence : DtsContainer
    {
        internal Sequence() : base("STOCK:SEQUENCE")
        {
        }

        public Executables Executables
        {
            get { return this.executables; }
        }

        public PrecedenceConstraints PrecedenceConstraints
        {
            get { return this.precedenceConstraints; }
        }

        public DtsEventHandlers EventHandlers
        {
            get { return this.eventHandlers; }
        }
    }

    /// <summary>
    /// Hosts a task, whose own object keeps the task's data
    /// </summary>
    public class TaskHost : DtsContainer
    {
        private object innerObject;

        internal TaskHost(string creationName, object innerObject) : base(creationName)
        {
            this.innerObject = innerObject;
        }

        public object InnerObject
        {
            get { return this.innerObject; }
        }

        public DtsEventHandlers EventHandlers
        {
            get { return this.eventHandlers; }
        }
    }

    /// <summary>
    /// Executables that run when their container raises an event
    /// </summary>
    public class DtsEventHandler : DtsContainer
    {
        internal DtsEventHandler(string eventName) : base(eventName)
        {
            this.Name = eventName;
        }

        public Executables Executables
        {
            get { return this.executables; }
        }

        public PrecedenceConstraints PrecedenceConstraints
        {
            get { return this.precedenceConstraints; }
        }
    }

    /// <summary>
    /// The tasks and containers of a container
    /// </summary>
    public class Executables : DTSReadOnlyCollectionBase
    {
        /// <summary>
        /// Creation name of the pipeline task
        /// </summary>
        private const string PipelineClassId = "{C3BF9DC1-4715-4694-936F-D3CFDA9E42C5}";

        internal Executables(DtsContainer owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Finds an executable by name
        /// </summary>
        public Executable this[object index]
        {
            get
            {
                foreach (DtsContainer executable in this.items)
                {
                    if (index.Equals(executable.Name))
                    {
                        return executable;
                    }
                }
                throw new ArgumentException("No executable is named " + index);
            }
        }

        /// <summary>
        /// Adds a sequence, a pipeline task or another task
        /// </summary>
        /// <param name="moniker">STOCK:SEQUENCE, STOCK:PipelineTask or the pipeline's class id, or a task's creation name</param>
        /// <returns>The new executable</returns>
        public Executable Add(string moniker)
        {
            DtsContainer executable;
            if (moniker == "STOCK:SEQUENCE")
            {
                executable = new Sequence();
            }
            else if (moniker == "STOCK:PipelineTask" || moniker == PipelineClassId)
            {
                executable = new TaskHost(PipelineClassId, new DTRW.PipelineData());
            }
            else
            {
                executable = new TaskHost(moniker, new TaskData());
            }
            executable.parent = this.owner;
            this.items.Add(executable);
            return executable;
        }
    }

    /// <summary>
    /// The event handlers of a container
    /// </summary>
    public class DtsEventHandlers : DTSReadOnlyCollectionBase
    {
        internal DtsEventHandlers(DtsContainer owner)
        {
            this.owner = owner;
        }

        public DtsEventHandler Add(string eventName)
        {
            DtsEventHandler handler = new DtsEventHandler(eventName);
            handler.parent = this.owner;
            this.items.Add(handler);
            return handler;
        }
    }

    /// <summary>
    /// The precedence constraints between the executables of a container
    /// </summary>
    public class PrecedenceConstraints : DTSReadOnlyCollectionBase
    {
        public PrecedenceConstraint Add(Executable from, Executable to)
        {
            PrecedenceConstraint constraint = new PrecedenceConstraint(from, to);
            this.items.Add(constraint);
            return constraint;
        }
    }

    /// <summary>
    /// Runs one executable after another, on its outcome, an expression or both
    /// </summary>
    public class PrecedenceConstraint
    {
        private Executable precedenceExecutable;
        private Executable constrainedExecutable;

        internal PrecedenceConstraint(Executable from, Executable to)
        {
            this.precedenceExecutable = from;
            this.constrainedExecutable = to;
            this.Value = DTSExecResult.Success;
            this.EvalOp = DTSPrecedenceEvalOp.Constraint;
            this.LogicalAnd = true;
        }

        public Executable PrecedenceExecutable
        {
            get { return this.precedenceExecutable; }
        }

        public Executable ConstrainedExecutable
        {
            get { return this.constrainedExecutable; }
        }

        public DTSExecResult Value { get; set; }

        public DTSPrecedenceEvalOp EvalOp { get; set; }

        public string Expression { get; set; }

        public bool LogicalAnd { get; set; }
    }

    /// <summary>
    /// The variables in scope of a container
    /// </summary>
    public class Variables : DTSReadOnlyCollectionBase
    {
        internal Variables(DtsContainer owner)
        {
            this.owner = owner;
        }

        public Variable Add(string name, bool readOnly, string nameSpace, object val)
        {
            Variable variable = new Variable(name, readOnly, nameSpace, val);
            this.items.Add(variable);
            return variable;
        }

        /// <summary>
        /// Tells whether a variable in scope has the name or ID
        /// </summary>
        public bool Contains(object index)
        {
            foreach (Variable variable in this)
            {
                if (index.Equals(variable.Name) || index.Equals(variable.ID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lists the owner's own variables, then those of its parents
        /// </summary>
        /// <returns>The variables in scope</returns>
        internal override List<object> GetItems()
        {
            if (this.owner.parent == null)
            {
                return this.items;
            }
            List<object> all = new List<object>(this.items);
            all.AddRange(this.owner.parent.Variables.GetItems());
            return all;
        }
    }

    /// <summary>
    /// A named value
    /// </summary>
    public class Variable
    {
        internal string id = "{" + Guid.NewGuid().ToString().ToUpper() + "}";

        internal Variable(string name, bool readOnly, string nameSpace, object val)
        {
            this.Name = name;
            this.ReadOnly = readOnly;
            this.Namespace = nameSpace;
            this.Value = val;
        }

        public string Name { get; set; }

        public string Namespace { get; set; }

        public bool ReadOnly { get; set; }

        public object Value { get; set; }

        public string ID
        {
            get { return this.id; }
        }

        public bool SystemVariable
        {
            get { return string.Compare(this.Namespace, "System", true) == 0; }
        }
    }

    /// <summary>
    /// The connections of a package
    /// </summary>
    public class Connections : DTSReadOnlyCollectionBase
    {
        public ConnectionManager Add(string creationName)
        {
            ConnectionManager connection = new ConnectionManager(creationName);
            this.items.Add(connection);
            return connection;
        }
    }

    /// <summary>
    /// A connection, with the data of its kind (such as a flat file's columns) kept as XML
    /// </summary>
    public class ConnectionManager
    {
        internal string id = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
        private string creationName;
        private XmlElement objectData;

        internal ConnectionManager(string creationName)
        {
            this.creationName = creationName;
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ConnectionString { get; set; }

        public string ID
        {
            get { return this.id; }
        }

        public string CreationName
        {
            get { return this.creationName; }
        }

        /// <summary>
        /// Writes the connection as one DTS:ConnectionManager element
        /// </summary>
        /// <param name="doc">Document that gets the element</param>
        /// <param name="node">Parent of the element, or null for the document itself</param>
        /// <param name="events">Not used</param>
        public void SaveToXML(ref XmlDocument doc, XmlNode node, IDTSEvents events)
        {
            XmlElement element = doc.CreateElement("DTS", "ConnectionManager", Application.Dts);
            Application.WriteProperty(element, "ObjectName", this.Name);
            Application.WriteProperty(element, "DTSID", this.id);
            Application.WriteProperty(element, "Description", this.Description);
            Application.WriteProperty(element, "CreationName", this.creationName);
            Application.WriteProperty(element, "ConnectionString", this.ConnectionString);
            if (this.objectData != null)
            {
                element.AppendChild(doc.ImportNode(this.objectData, true));
            }
            (node == null ? doc : node).AppendChild(element);
        }

        /// <summary>
        /// Reads the connection from a DTS:ConnectionManager element
        /// </summary>
        /// <param name="node">The element</param>
        /// <param name="events">Not used</param>
        public void LoadFromXML(XmlNode node, IDTSEvents events)
        {
            Application.ReadProperties(this, (XmlElement)node, ref this.id);
            this.objectData = node["ObjectData", Application.Dts];
        }
    }

    /// <summary>
    /// The own object of a task other than the pipeline, keeping the task's data
    /// </summary>
    internal class TaskData : IDTSComponentPersist
    {
        private XmlElement data;

        public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
        {
            if (this.data != null)
            {
                doc.AppendChild(doc.ImportNode(this.data, true));
            }
        }

        public void LoadFromXML(XmlElement elem, IDTSInfoEvents infoEvents)
        {
            this.data = elem;
        }
    }
}
