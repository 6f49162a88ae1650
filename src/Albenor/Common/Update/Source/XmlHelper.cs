using System.Xml;

namespace Albenor.Common.Update.Source
{
	internal static class XmlHelper
	{
		/// <summary>
		/// Liest einen Attributwert eines XML-Knotens.
		/// </summary>
		public static string GetAttributeValue (XmlNode node, string name)
		{
			// Returns null when the attribute is missing. The node must have an Attributes
			// collection, as element nodes do.
			XmlAttribute att = node.Attributes [name];
			if (att != null)
			{
				return att.Value;
			}
			return null;
		}
	}
}
