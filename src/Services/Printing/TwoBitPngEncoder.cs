/*
 * Writes rows of an 8-bit grayscale buffer as a standalone PNG with a four-entry gray palette.
 * Encode writes the signature and header, quantises each pixel to two bits, packs four pixels per
 * byte, zlib-compresses the rows into one data chunk, then ends the file; WriteChunk frames each
 * chunk with its length and a table-driven CRC-32.
 */
using System.Buffers.Binary;
using System.IO.Compression;
using System.Text;

namespace Weltetor.Wildcat.Shared.Services.Printing;

/// <summary>
/// Encodes one section of 8-bit grayscale pixels as a 2-bit paletted PNG.
/// </summary>
internal static class TwoBitPngEncoder
{
	private static readonly byte[] Signature = [137, 80, 78, 71, 13, 10, 26, 10];
	private static readonly uint[] CrcTable = CreateCrcTable();

	public static void Encode(byte[] luminance, int width, int firstRow, int rowCount, Stream output)
	{
		output.Write(Signature);

		var header = new byte[13];
		// Height is rowCount, not the buffer's height; header bytes 10 to 12 stay zero, meaning
		// deflate compression, standard filtering and no interlace.
		BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(0), width);
		BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), rowCount);
		header[8] = 2; // 2-bit pixels.
		header[9] = 3; // Paletted.
		WriteChunk(output, "IHDR", header);

		// Black, dark gray, light gray, and white. Images pack as 0, 1, 2, and 3 respectively.
		WriteChunk(output, "PLTE", [
			0, 0, 0,
			85, 85, 85,
			170, 170, 170,
			255, 255, 255
		]);

		// Four pixels fit in each byte, rounded up, so width 10 needs 3 bytes. The extra leading
		// byte is the row's filter type, which Array.Clear keeps at zero (none).
		var rowBytes = (width + 3) / 4;
		using var raw = new MemoryStream();
		using (var zlib = new ZLibStream(raw, CompressionLevel.SmallestSize, leaveOpen: true))
		{
			var row = new byte[rowBytes + 1];
			for (var y = firstRow; y < firstRow + rowCount; y++)
			{
				Array.Clear(row);
				// Rows are read from y * width, so luminance must hold at least (firstRow +
				// rowCount) * width bytes.
				var sourceRow = y * width;
				for (var x = 0; x < width; x++)
				{
					// Maps 0-42 to 0, 43-127 to 1, 128-212 to 2 and 213-255 to 3; the first pixel
					// of each group of four lands in the top two bits.
					var pixel = (luminance[sourceRow + x] + 42) / 85;
					row[1 + x / 4] |= (byte)(pixel << (6 - (x % 4) * 2));
				}
				zlib.Write(row);
			}
		}

		// The zlib stream is disposed before this line so its final block is flushed into raw;
		// leaveOpen keeps raw readable.
		WriteChunk(output, "IDAT", raw.ToArray());
		WriteChunk(output, "IEND", []);
	}

	private static void WriteChunk(Stream output, string type, byte[] data)
	{
		Span<byte> length = stackalloc byte[4];
		BinaryPrimitives.WriteInt32BigEndian(length, data.Length);
		output.Write(length);

		var typeBytes = Encoding.ASCII.GetBytes(type);
		output.Write(typeBytes);
		output.Write(data);

		// The CRC covers the type and data but not the length; it starts from all ones and is
		// inverted at the end.
		var crc = uint.MaxValue;
		crc = UpdateCrc(crc, typeBytes);
		crc = UpdateCrc(crc, data);
		Span<byte> checksum = stackalloc byte[4];
		BinaryPrimitives.WriteUInt32BigEndian(checksum, crc ^ uint.MaxValue);
		output.Write(checksum);
	}

	private static uint UpdateCrc(uint crc, byte[] data)
	{
		foreach (var b in data)
		{
			crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
		}
		return crc;
	}

	private static uint[] CreateCrcTable()
	{
		var table = new uint[256];
		for (uint i = 0; i < table.Length; i++)
		{
			var value = i;
			for (var bit = 0; bit < 8; bit++)
			{
				value = (value & 1) != 0 ? 0xEDB88320 ^ (value >> 1) : value >> 1;
			}
			table[i] = value;
		}
		return table;
	}
}
