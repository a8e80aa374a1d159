/*
 * Builds primitives files in memory, reads them through ReadPrimitives from a chosen stream
 * position, and compares the resulting XML children with expected entries of name, data position
 * and length. Build lays the data blocks out after the 4-byte value in table order, so each
 * expected position is 4 plus the padded lengths before it.
 */
namespace Primitive_File_Reader
{
	public class Primitive_File_Tests
	{
		// A primitives file: a 4-byte value, each section's data padded to 4, the table, its length.
		private static System.Byte[] Build(params (System.String Name, System.Int32 Length)[] sections)
		{
			System.IO.MemoryStream file = new System.IO.MemoryStream();
			System.IO.BinaryWriter writer = new System.IO.BinaryWriter(file);
			writer.Write(1);
			// Addition binds before the mask, so each length rounds up to a multiple of 4, e.g. 5
			// to 8 and 13 to 16.
			writer.Write(new System.Byte[System.Linq.Enumerable.Sum(sections, section => section.Length + 3 & ~3)]);
			System.Int64 tableStart = file.Length;
			foreach ((System.String Name, System.Int32 Length) section in sections)
			{
				writer.Write(section.Length);
				writer.Write(new System.Byte[16]);
				writer.Write(section.Name.Length);
				writer.Write(section.Name.ToCharArray());
				// Pads the name to a multiple of 4: a 13-character name gives -13 & 3 = 3 bytes.
				writer.Write(new System.Byte[-section.Name.Length & 3]);
			}
			// Counts only the table bytes, not this trailing value.
			writer.Write((System.Int32)(file.Length - tableStart));
			return file.ToArray();
		}

		private static System.String Read(System.Byte[] file, System.Int32 start)
		{
			System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
			System.Xml.XmlNode element = xDoc.CreateElement("primitives");
			System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.MemoryStream(file));
			reader.BaseStream.Position = start;
			new Primitive_File().ReadPrimitives(reader, element, xDoc);
			return element.InnerXml;
		}

		private static System.String Entry(System.String name, System.Int32 position, System.Int32 length)
		{
			return "<primitive id=\"" + name + "\"><position>" + position + "</position><length>" + length + "</length></primitive>";
		}

		[Xunit.Theory]
		[Xunit.InlineData(0)]
		[Xunit.InlineData(4)]
		public void Lists_each_section_wherever_the_reader_starts(System.Int32 start)
		{
			// The last name, padded, is 8 bytes; a caller may have read the 4-byte value first.
			System.Byte[] file = Build(("Hull.vertices", 5), ("Hull.indices", 13), ("Hull.uv2", 8));
			// Positions 4, 12 and 28 follow from the padded lengths 8 and 16.
			Xunit.Assert.Equal(Entry("Hull.vertices", 4, 5) + Entry("Hull.indices", 12, 13) + Entry("Hull.uv2", 28, 8), Read(file, start));
		}

		[Xunit.Fact]
		public void Next_entry_starts_after_the_padded_name()
		{
			Xunit.Assert.Equal(Entry("Hull.vertices", 4, 6) + Entry("x", 12, 4), Read(Build(("Hull.vertices", 6), ("x", 4)), 0));
			// Data lengths whose low byte is zero.
			Xunit.Assert.Equal(Entry("x", 4, 256) + Entry("y", 260, 0), Read(Build(("x", 256), ("y", 0)), 0));
		}

		[Xunit.Fact]
		public void Throws_where_a_length_points_outside_the_file()
		{
			System.Byte[] text = System.Text.Encoding.ASCII.GetBytes("plain text, not primitives\n");
			Xunit.Assert.Equal("Header length is outside the file.", Xunit.Assert.Throws<System.IO.InvalidDataException>(() => Read(text, 0)).Message);
			System.Byte[] file = Build(("x", 4));
			// The name length of the one entry.
			file[28] = 99;
			// The one entry's table starts at 8, after the value and 4 data bytes, so its name
			// length sits at 8 + 4 + 16 = 28 and is set to 99.
			Xunit.Assert.Equal("Primitive name length is outside the file.", Xunit.Assert.Throws<System.IO.InvalidDataException>(() => Read(file, 0)).Message);
		}
	}
}
