using System.IO;
using System.Text;
using System.Xml;

namespace C1.Win.Tile
{
	public partial class C1TileControl
	{
		#region Xml

		/// <summary>
		/// Saves the templates, groups and tiles of the control to an XML file.
		/// </summary>
		/// <param name="fileName">The name of the file to write.</param>
		public void Save(string fileName)
		{
			using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
				Save(stream);
		}

		/// <summary>
		/// Saves the templates, groups and tiles of the control to a stream as XML: the templates
		/// in order, then the groups with their tiles, which refer to their templates by index.
		/// </summary>
		/// <param name="stream">The stream to write.</param>
		public void Save(Stream stream)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.Encoding = new UTF8Encoding(false);
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				writer.WriteStartDocument();
				writer.WriteStartElement("tileControl");
				writer.WriteStartElement("templates");
				for (int i = 0; i < _templates.Count; i++)
					_templates[i].WriteXml(writer);
				writer.WriteEndElement();
				writer.WriteStartElement("groups");
				for (int i = 0; i < _groups.Count; i++)
					_groups[i].WriteXml(writer);
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
		}

		/// <summary>
		/// Loads templates, groups and tiles from an XML file written by Save, in place of the
		/// control's own.
		/// </summary>
		/// <param name="fileName">The name of the file to read.</param>
		public void Load(string fileName)
		{
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
				Load(stream);
		}

		/// <summary>
		/// Loads templates, groups and tiles from a stream of XML written by Save. The control's
		/// templates and groups are disposed of and replaced by the loaded ones.
		/// </summary>
		/// <param name="stream">The stream to read.</param>
		public void Load(Stream stream)
		{
			XmlDocument document = new XmlDocument();
			document.Load(stream);
			XmlElement root = document.DocumentElement;

			_templates.Clear(true);
			_groups.Clear(true);

			// The templates come first, so the tiles find theirs by index.
			XmlNode templates = root["templates"];
			if (templates != null)
			{
				foreach (XmlNode node in templates.ChildNodes)
				{
					if (node.NodeType != XmlNodeType.Element) continue;
					Template template = new Template();
					template.ReadXml(node);
					_templates.Add(template);
				}
			}
			// A tile reads its template through its group's control, so each group joins the
			// control before it reads its tiles.
			XmlNode groups = root["groups"];
			if (groups != null)
			{
				foreach (XmlNode node in groups.ChildNodes)
				{
					if (node.NodeType != XmlNodeType.Element) continue;
					Group group = new Group();
					_groups.Add(group);
					group.ReadXml(node);
				}
			}
			RefreshLayout(true);
		}

		#endregion
	}
}
