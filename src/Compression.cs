using System.IO;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Packs a block of bytes as the single entry of a zip archive (deflated) and unpacks it again;
/// the cloud save package travels this way.
/// </summary>
public static class Compression
{
	private const string kEntryName = "data";

	public static byte[] CompressBytes(byte[] data)
	{
		using (MemoryStream memory = new MemoryStream())
		{
			using (ZipOutputStream zip = new ZipOutputStream(memory))
			{
				zip.SetLevel(9);
				ZipEntry entry = new ZipEntry(kEntryName);
				entry.Size = data.Length;
				zip.PutNextEntry(entry);
				zip.Write(data, 0, data.Length);
				zip.CloseEntry();
				zip.Finish();
			}
			return memory.ToArray();
		}
	}

	/// <summary>
	/// Returns the bytes of the archive's entry; throws if the data is no zip archive with an
	/// entry.
	/// </summary>
	public static byte[] UncompressBytes(byte[] data)
	{
		using (ZipInputStream zip = new ZipInputStream(new MemoryStream(data)))
		{
			if (zip.GetNextEntry() == null)
			{
				throw new InvalidDataException("Compression: the data holds no entry.");
			}
			using (MemoryStream result = new MemoryStream())
			{
				zip.CopyTo(result);
				return result.ToArray();
			}
		}
	}
}
