// Stands in for Pathfinding.Ionic.Zip / Pathfinding.Ionic.Zlib, the copy of DotNetZip that the A* path-finding plug-in ships:
// the same library, taken from the DotNetZip package, under the names that zipLoader uses.
namespace Pathfinding.Ionic.Zlib
{
	public enum CompressionLevel
	{
		None = global::Ionic.Zlib.CompressionLevel.None,
		BestSpeed = global::Ionic.Zlib.CompressionLevel.BestSpeed,
		Default = global::Ionic.Zlib.CompressionLevel.Default,
		BestCompression = global::Ionic.Zlib.CompressionLevel.BestCompression
	}
}

namespace Pathfinding.Ionic.Zip
{
	public enum Zip64Option
	{
		Never = global::Ionic.Zip.Zip64Option.Never,
		AsNecessary = global::Ionic.Zip.Zip64Option.AsNecessary,
		Always = global::Ionic.Zip.Zip64Option.Always
	}

	public class ZipInputStream : global::Ionic.Zip.ZipInputStream
	{
		// DotNetZip names entries in code page 437, which .NET provides once its code-page encodings are registered
		static ZipInputStream() { System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance); }

		public ZipInputStream(System.IO.Stream _stream) : base(_stream) { }
	}

	public class ZipOutputStream : global::Ionic.Zip.ZipOutputStream
	{
		static ZipOutputStream() { System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance); }

		public ZipOutputStream(System.IO.Stream _stream) : base(_stream) { }

		public new global::Pathfinding.Ionic.Zlib.CompressionLevel CompressionLevel
		{
			get { return (global::Pathfinding.Ionic.Zlib.CompressionLevel)base.CompressionLevel; }
			set { base.CompressionLevel = (global::Ionic.Zlib.CompressionLevel)value; }
		}

		public new Zip64Option EnableZip64
		{
			get { return (Zip64Option)base.EnableZip64; }
			set { base.EnableZip64 = (global::Ionic.Zip.Zip64Option)value; }
		}
	}
}
