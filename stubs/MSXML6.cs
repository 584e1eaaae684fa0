// Stands in for the SSIS runtime assemblies (here Microsoft.SqlServer.MSXML6), which no registry
// here serves: an MSXML document on System.Xml.
using System.Xml;

namespace Microsoft.SqlServer.MSXML6
{
    /// <summary>
    /// An element of an MSXML document
    /// </summary>
    public interface IXMLDOMElement
    {
    }

    /// <summary>
    /// An MSXML document
    /// </summary>
    public interface IXMLDOMDocument
    {
        string xml { get; }

        IXMLDOMElement documentElement { get; }

        void loadXML(string bstrXML);
    }

    /// <summary>
    /// An MSXML 6.0 document, kept as a System.Xml document
    /// </summary>
    public class DOMDocument60Class : IXMLDOMDocument
    {
        private XmlDocument document = new XmlDocument();

        public string xml
        {
            get { return this.document.OuterXml; }
        }

        public IXMLDOMElement documentElement
        {
            get { return new DOMElement(this.document.DocumentElement); }
        }

        public void loadXML(string bstrXML)
        {
            this.document.LoadXml(bstrXML);
        }
    }

    /// <summary>
    /// An element of a DOMDocument60Class
    /// </summary>
    internal class DOMElement : IXMLDOMElement
    {
        internal XmlElement element;

        internal DOMElement(XmlElement element)
        {
            this.element = element;
        }
    }
}
