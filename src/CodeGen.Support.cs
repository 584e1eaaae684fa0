using System;
using System.Reflection;
using Microsoft.SqlServer.Dts.Runtime;

namespace ISCodeGen
{
    internal partial class CodeGen
    {
        /// <summary>
        /// Retrieves a container as its own class
        /// </summary>
        /// <param name="container">A container taken from a collection</param>
        /// <returns>The container as the class that its collection's Add created</returns>
        private object GetSpecializedContainer(DtsContainer container)
        {
            // Executables.Add and DtsEventHandlers.Add create the class for the creation name and
            // the collections hand back that same object, so its runtime type is already that class.
            return container;
        }

        /// <summary>
        /// A Fill method waiting to be written
        /// </summary>
        private struct MethodData
        {
            /// <summary>
            /// Writes the method body
            /// </summary>
            public Delegate Callback;

            /// <summary>
            /// Unique name of the method
            /// </summary>
            public string MethodName;

            /// <summary>
            /// Owner of the collection
            /// </summary>
            public object Object;

            /// <summary>
            /// Metadata of the collection property
            /// </summary>
            public PropertyInfo PropertyInfo;

            /// <summary>
            /// The collection value
            /// </summary>
            public object Value;
        }
    }
}
