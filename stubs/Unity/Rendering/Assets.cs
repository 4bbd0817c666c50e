// Stand-in for the game engine's asset types Sprite, TextAsset, Texture and Texture2D (UnityEngine); see README.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    /// <summary>An image asset; only its name matters here (the host names sprites).</summary>
    public class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }

        /// <summary>Counts <see cref="Texture2D.Apply"/> calls.</summary>
        public uint updateCount { get; protected set; }
    }

    /// <summary>A CPU-side RGBA image, rows stored bottom-up as in the engine.</summary>
    public class Texture2D : Texture
    {
        private readonly byte[] m_Pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new byte[width * height * 4];
        }

        /// <summary>Copies a screen area to (destX, destY). Nothing renders, so the screen is blank white.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            // source.x and source.y are never read: every area gives white here, while in the
            // engine they choose which part of the screen is read.
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int tx = destX + x;
                    int ty = destY + y;
                    if (tx >= 0 && ty >= 0 && tx < width && ty < height)
                    {
                        Array.Fill(m_Pixels, (byte)255, (ty * width + tx) * 4, 4);
                    }
                }
            }
        }

        /// <summary>
        /// Only counts the call; in the engine Apply uploads the pixels to the GPU.
        /// </summary>
        public void Apply()
        {
            updateCount++;
        }

        /// <summary>A PNG file (8-bit RGBA) of the pixels.</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                for (int y = height - 1; y >= 0; y--)
                {
                    zlib.WriteByte(0);
                    zlib.Write(m_Pixels, y * width * 4, width * 4);
                }
            }
            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 6;
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            byte[] typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
            data.CopyTo(typeAndData, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typeAndData)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            byte[] number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
            png.Write(number);
            png.Write(typeAndData);
            BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            png.Write(number);
        }
    }
}
