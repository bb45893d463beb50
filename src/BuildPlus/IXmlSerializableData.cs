/*
 * Hooks for an XML-serialized data type: a fix-up after deserializing, preparation before
 * serializing, and handlers for unknown elements and nodes.
 */
namespace BuildPlus
{
	// Namespace: BuildPlus
	public interface IXmlSerializableData
	{
		// Methods
		void PostDeserialize();
		void PreSerialize();
		/// <summary>
		/// These two handlers have the same parameters as the delegates for XmlSerializer's
		/// UnknownElement and UnknownNode events.
		/// </summary>
		void OnUnknownElement(object sender, System.Xml.Serialization.XmlElementEventArgs e);
		void OnUnknownNode(object sender, System.Xml.Serialization.XmlNodeEventArgs e);
	} // BuildPlus.IXmlSerializableData
}
