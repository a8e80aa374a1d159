/*
 * Builds an XML index of the primitives in a binary file from a table stored at its end. Each
 * table entry holds a data length, a name length and a name, and becomes a primitive element with
 * id, position and length, appended to the given element. Positions are computed rather than read,
 * with data blocks packed from offset 4.
 */
using System;

namespace Primitive_File_Reader
{
	public class Primitive_File
	{
		public Primitive_File()
		{
		}

		public void ReadPrimitives(System.IO.BinaryReader reader, System.Xml.XmlNode element, System.Xml.XmlDocument xDoc)
		{
			System.Int32 fileLength = (System.Int32)reader.BaseStream.Length;
			System.Int32 headerEnd = (System.Int32)reader.BaseStream.Position + 4;
			// The last 4 bytes of the file hold the table length, wherever the reader starts.
			reader.BaseStream.Position = fileLength - 4;
			System.Int32 headerLength = reader.ReadInt32();
			// A negative or oversized length is rejected, so the table start computed next never
			// falls before the file start.
			if (headerLength < 0 || headerLength > fileLength - 4)
			{
				throw new System.IO.InvalidDataException("Header length is outside the file.");
			}
			System.Int32 currentPosition = fileLength - (headerLength + 4);
			reader.BaseStream.Position = currentPosition;
			System.Int64 prmPosition = 4;
			// The loop ends when the table reaches the trailing length field.
			while (currentPosition < fileLength - 4)
			{
				System.Int32 prmLength = 0;
				System.Int32 stringLength = 0;
				System.Int32 i;
				// The data length is read from the entry's start, whatever zero bytes it holds.
				for (i = 0; reader.BaseStream.Position < fileLength; i++)
				{
					System.Byte nullByteTest = reader.ReadByte();
					if (nullByteTest != 0x00)
					{
						reader.BaseStream.Position = reader.BaseStream.Position - 1 - i;
						prmLength = reader.ReadInt32();
						break;
					}
				}
				System.Int32 i2;
				// Zero bytes before the name length are skipped, and the first nonzero byte is
				// stepped back over so it begins the Int32.
				for (i2 = 0; reader.BaseStream.Position < fileLength; i2++)
				{
					System.Byte nullByteTest = reader.ReadByte();
					if (nullByteTest != 0x00)
					{
						reader.BaseStream.Position = reader.BaseStream.Position - 1;
						stringLength = reader.ReadInt32();
						break;
					}
				}
				if (stringLength < 0 || stringLength > fileLength - reader.BaseStream.Position)
				{
					throw new System.IO.InvalidDataException("Primitive name length is outside the file.");
				}
				System.String prmString = new String(reader.ReadChars(stringLength), 0, stringLength);
				System.Xml.XmlNode prmEntry = xDoc.CreateElement("primitive");
				System.Xml.XmlAttribute prmName = xDoc.CreateAttribute("id");
				prmName.InnerText = prmString;
				prmEntry.Attributes.Append(prmName);
				System.Xml.XmlNode prmIDPos = xDoc.CreateElement("position");
				prmIDPos.InnerText = System.Convert.ToString(prmPosition);
				System.Xml.XmlNode prmIDLength = xDoc.CreateElement("length");
				prmIDLength.InnerText = System.Convert.ToString(prmLength);
				// Each block is rounded up to a multiple of 4: a length of 5 moves the position
				// from 4 to 12.
				prmPosition = prmPosition + (prmLength + 3 & ~3);
				prmEntry.AppendChild(prmIDPos);
				prmEntry.AppendChild(prmIDLength);
				// The next entry starts after the name's zero padding to a multiple of 4.
				currentPosition = (System.Int32)reader.BaseStream.Position - stringLength + (stringLength + 3 & ~3);
				reader.BaseStream.Position = currentPosition;
				element.AppendChild(prmEntry);
			}
		}
	}
}
