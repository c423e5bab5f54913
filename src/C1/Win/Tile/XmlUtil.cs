using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Xml;

namespace C1.Win.Tile
{
	/// <summary>
	/// Reads and writes XML attributes. A value equal to its default is not written, and a missing
	/// attribute reads as the default.
	/// </summary>
	internal static class XmlUtil
	{
		internal static string Read(XmlNode node, string name, string defaultValue)
		{
			XmlAttribute attr = node.Attributes == null ? null : node.Attributes[name];
			return attr == null ? defaultValue : attr.Value;
		}

		internal static int Read(XmlNode node, string name, int defaultValue)
		{
			string s = Read(node, name, (string)null);
			return s == null ? defaultValue : int.Parse(s, CultureInfo.InvariantCulture);
		}

		internal static float Read(XmlNode node, string name, float defaultValue)
		{
			string s = Read(node, name, (string)null);
			return s == null ? defaultValue : float.Parse(s, CultureInfo.InvariantCulture);
		}

		internal static bool Read(XmlNode node, string name, bool defaultValue)
		{
			string s = Read(node, name, (string)null);
			return s == null ? defaultValue : XmlConvert.ToBoolean(s);
		}

		internal static void Write(XmlWriter writer, string name, string value, string defaultValue)
		{
			if (value != defaultValue)
				writer.WriteAttributeString(name, value);
		}

		internal static void Write(XmlWriter writer, string name, int value, int defaultValue)
		{
			if (value != defaultValue)
				writer.WriteAttributeString(name, value.ToString(CultureInfo.InvariantCulture));
		}

		internal static void Write(XmlWriter writer, string name, float value, float defaultValue)
		{
			if (value != defaultValue)
				writer.WriteAttributeString(name, value.ToString("R", CultureInfo.InvariantCulture));
		}

		internal static void Write(XmlWriter writer, string name, bool value, bool defaultValue)
		{
			if (value != defaultValue)
				writer.WriteAttributeString(name, XmlConvert.ToString(value));
		}

		/// <summary>
		/// Reads an image written by WriteImage: a base64 PNG in the attribute.
		/// </summary>
		internal static Image ReadImage(XmlNode node, string name)
		{
			string s = Read(node, name, string.Empty);
			if (s.Length == 0)
				return null;
			// GDI+ keeps reading from the stream, so the bitmap is copied out of it.
			using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(s)))
			using (Image image = Image.FromStream(ms))
				return new Bitmap(image);
		}

		/// <summary>
		/// Writes the image as a base64 PNG; a null image writes nothing.
		/// </summary>
		internal static void WriteImage(XmlWriter writer, string name, Image image)
		{
			if (image == null)
				return;
			using (MemoryStream ms = new MemoryStream())
			{
				image.Save(ms, ImageFormat.Png);
				writer.WriteAttributeString(name, Convert.ToBase64String(ms.ToArray()));
			}
		}
	}
}
