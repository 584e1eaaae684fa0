// Stands in for the SSIS runtime assemblies (here Microsoft.SqlServer.DTSRuntimeWrap, namespace
// Microsoft.SqlServer.Dts.Runtime.Wrapper), which no registry here serves.
using Microsoft.SqlServer.MSXML6;

namespace Microsoft.SqlServer.Dts.Runtime.Wrapper
{
    /// <summary>
    /// Receives the events of loading or saving pipeline data
    /// </summary>
    public interface IDTSInfoEvents90
    {
    }

    /// <summary>
    /// Saves and loads an object's data as an MSXML document
    /// </summary>
    public interface IDTSComponentPersist90
    {
        void SaveToXML(IXMLDOMDocument pDOM, IDTSInfoEvents90 pEvents);

        void LoadFromXML(IXMLDOMElement pElement, IDTSInfoEvents90 pEvents);
    }

    /// <summary>
    /// The pipeline task's own object, keeping the pipeline's data
    /// </summary>
    internal class PipelineData : IDTSComponentPersist90
    {
        private string xml;

        public void SaveToXML(IXMLDOMDocument pDOM, IDTSInfoEvents90 pEvents)
        {
            if (this.xml != null)
            {
                pDOM.loadXML(this.xml);
            }
        }

        public void LoadFromXML(IXMLDOMElement pElement, IDTSInfoEvents90 pEvents)
        {
            this.xml = ((DOMElement)pElement).element.OuterXml;
        }
    }
}
