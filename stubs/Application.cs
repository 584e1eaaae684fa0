// Stands in for the SSIS runtime assemblies (here Microsoft.SqlServer.ManagedDTS, namespace
// Microsoft.SqlServer.Dts.Runtime), which no registry here serves: loads package files in the
// SSIS 2005/2008 .dtsx layout.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using Microsoft.SqlServer.MSXML6;
using DTRW = Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Microsoft.SqlServer.Dts.Runtime
{
    /// <summary>
    /// Loads packages
    /// </summary>
    public class Application
    {
        /// <summary>
        /// Namespace of the DTS elements and attributes
        /// </summary>
        internal const string Dts = "www.microsoft.com/SqlServer/Dts";

        /// <summary>
        /// Loads a package file
        /// </summary>
        /// <param name="fileName">Path of the .dtsx file</param>
        /// <param name="events">Passed on to the connections</param>
        /// <returns>The package</returns>
        public Package LoadPackage(string fileName, IDTSEvents events)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            Package package = new Package();
            ReadContainer(package, doc.DocumentElement, events);
            return package;
        }

        /// <summary>
        /// Reads a container's properties and what it holds
        /// </summary>
        /// <param name="container">Container to fill</param>
        /// <param name="element">Its DTS:Executable or DTS:EventHandler element</param>
        /// <param name="events">Passed on to the connections</param>
        private static void ReadContainer(DtsContainer container, XmlElement element, IDTSEvents events)
        {
            ReadProperties(container, element, ref container.id);
            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (child == null)
                {
                    continue;
                }
                switch (child.LocalName)
                {
                    case "ConnectionManager":
                        container.connections.Add(GetProperties(child)["CreationName"]).LoadFromXML(child, events);
                        break;
                    case "Variable":
                        Variable variable = container.Variables.Add(string.Empty, false, "User", ReadValue(child["VariableValue", Dts]));
                        ReadProperties(variable, child, ref variable.id);
                        break;
                    case "Executable":
                        ReadContainer((DtsContainer)container.executables.Add(child.GetAttribute("ExecutableType", Dts)), child, events);
                        break;
                    case "PrecedenceConstraint":
                        string constraintId = null;
                        ReadProperties(container.precedenceConstraints.Add(FindEnd(container, child, "-1"), FindEnd(container, child, "0")), child, ref constraintId);
                        break;
                    case "EventHandler":
                        ReadContainer(container.eventHandlers.Add(GetProperties(child)["EventName"]), child, events);
                        break;
                    case "ObjectData":
                        ReadTaskData((TaskHost)container, (XmlElement)child.FirstChild);
                        break;
                }
            }
        }

        /// <summary>
        /// Hands a task's data to its own object, through the interface that the object has
        /// </summary>
        /// <param name="host">The task host</param>
        /// <param name="data">The element inside DTS:ObjectData</param>
        private static void ReadTaskData(TaskHost host, XmlElement data)
        {
            IDTSComponentPersist persist = host.InnerObject as IDTSComponentPersist;
            if (persist != null)
            {
                persist.LoadFromXML(data, null);
            }
            else
            {
                IXMLDOMDocument doc = new DOMDocument60Class();
                doc.loadXML(data.OuterXml);
                ((DTRW.IDTSComponentPersist90)host.InnerObject).LoadFromXML(doc.documentElement, null);
            }
        }

        /// <summary>
        /// Finds one end of a precedence constraint among the container's executables
        /// </summary>
        /// <param name="container">Container of the constraint</param>
        /// <param name="constraint">DTS:PrecedenceConstraint element</param>
        /// <param name="isFrom">-1 for the end that runs first, 0 for the other</param>
        /// <returns>The executable, or null</returns>
        private static Executable FindEnd(DtsContainer container, XmlElement constraint, string isFrom)
        {
            foreach (XmlNode node in constraint.ChildNodes)
            {
                XmlElement end = node as XmlElement;
                if (end != null && end.LocalName == "Executable" && end.GetAttribute("IsFrom", Dts) == isFrom)
                {
                    foreach (DtsContainer executable in container.executables)
                    {
                        if (executable.ID == end.GetAttribute("IDREF"))
                        {
                            return executable;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Collects the DTS:Property children of an element
        /// </summary>
        /// <param name="element">Element to read</param>
        /// <returns>Text of each property by its DTS:Name</returns>
        internal static Dictionary<string, string> GetProperties(XmlElement element)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();
            foreach (XmlNode node in element.ChildNodes)
            {
                if (node.LocalName == "Property")
                {
                    properties[((XmlElement)node).GetAttribute("Name", Dts)] = node.InnerText;
                }
            }
            return properties;
        }

        /// <summary>
        /// Sets an object's properties from the DTS:Property children of an element: ObjectName
        /// is Name, DTSID is the ID, and others set the writable property of that name
        /// </summary>
        /// <param name="target">Object to set</param>
        /// <param name="element">Element to read</param>
        /// <param name="id">Gets the DTSID, where the element has one</param>
        internal static void ReadProperties(object target, XmlElement element, ref string id)
        {
            foreach (KeyValuePair<string, string> property in GetProperties(element))
            {
                if (property.Key == "DTSID")
                {
                    id = property.Value;
                }
                PropertyInfo info = target.GetType().GetProperty(property.Key == "ObjectName" ? "Name" : property.Key);
                if (info == null || !info.CanWrite)
                {
                    continue;
                }
                // Booleans are written -1 or 0 and enums as numbers
                if (info.PropertyType == typeof(bool))
                {
                    info.SetValue(target, property.Value == "-1", null);
                }
                else if (info.PropertyType.IsEnum)
                {
                    info.SetValue(target, Enum.ToObject(info.PropertyType, int.Parse(property.Value)), null);
                }
                else
                {
                    info.SetValue(target, property.Value, null);
                }
            }
        }

        /// <summary>
        /// Writes a DTS:Property child
        /// </summary>
        /// <param name="element">Element that gets the property</param>
        /// <param name="name">DTS:Name of the property</param>
        /// <param name="value">Its text</param>
        internal static void WriteProperty(XmlElement element, string name, string value)
        {
            XmlElement property = element.OwnerDocument.CreateElement("DTS", "Property", Dts);
            property.SetAttribute("Name", Dts, name);
            property.InnerText = value;
            element.AppendChild(property);
        }

        /// <summary>
        /// Reads a variable's value by its DTS:DataType
        /// </summary>
        /// <param name="value">DTS:VariableValue element</param>
        /// <returns>The value</returns>
        private static object ReadValue(XmlElement value)
        {
            switch (value.GetAttribute("DataType", Dts))
            {
                case "3":
                    return int.Parse(value.InnerText, CultureInfo.InvariantCulture);
                case "5":
                    return double.Parse(value.InnerText, CultureInfo.InvariantCulture);
                case "7":
                    return DateTime.Parse(value.InnerText, CultureInfo.InvariantCulture);
                case "11":
                    return value.InnerText == "-1";
                default:
                    return value.InnerText;
            }
        }
    }
}
