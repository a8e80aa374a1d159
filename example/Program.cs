/*
 * Converts the primitives file named by the first argument into XML on standard output, returning
 * 1 with the error message when the reader rejects the data.
 */
namespace Primitive_File_Example
{
	public static class Program
	{
		public static System.Int32 Main(System.String[] args)
		{
			System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
			System.Xml.XmlNode element = xDoc.CreateElement("primitives");
			using (System.IO.BinaryReader reader = new System.IO.BinaryReader(System.IO.File.OpenRead(args[0])))
			{
				try
				{
					new Primitive_File_Reader.Primitive_File().ReadPrimitives(reader, element, xDoc);
				}
				catch (System.IO.InvalidDataException e)
				{
					System.Console.Error.WriteLine(e.Message);
					return 1;
				}
			}
			// The element is attached only after a successful read.
			xDoc.AppendChild(element);
			xDoc.Save(System.Console.Out);
			System.Console.WriteLine();
			return 0;
		}
	}
}
