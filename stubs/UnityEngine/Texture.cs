// Stand-in for the Unity engine's Texture and Texture2D: pixels kept in memory, real PNG encoding and decoding, no GPU.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a texture's pixels in a managed Color32 array and converts them to and from PNG bytes.
    /// GetPixel and SetPixel go through Index, which wraps coordinates and gives -1 for a
    /// zero-sized texture, so reads then yield clear black and writes are dropped. EncodeToPNG
    /// hands the array to PngCodec.Encode, which writes one unfiltered RGBA8 IDAT chunk with the
    /// rows flipped so the top row comes first. LoadImage calls TryDecode, which checks each
    /// chunk's CRC, joins the IDAT data, inflates and unfilters it, converts every pixel to Color32
    /// and flips the rows back; it replaces the size and pixels only when decoding succeeds.
    /// </summary>
    public class Texture : Object
    {
        internal int widthValue;
        internal int heightValue;

        internal Texture()
        {
        }

        public virtual int width
        {
            get { return widthValue; }
        }

        public virtual int height
        {
            get { return heightValue; }
        }
    }

    public class Texture2D : Texture
    {
        // Row-major, bottom row first (y = 0 is the bottom of the image), as Unity orders pixels.
        internal Color32[] pixels;

        internal Texture2D()
            : this(4, 4)
        {
        }

        public Texture2D(int width, int height)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentException("Texture2D size must not be negative.");
            }
            Resize(width, height);
            Fill(new Color32(255, 255, 255, 255));
        }

        internal void Resize(int newWidth, int newHeight)
        {
            widthValue = newWidth;
            heightValue = newHeight;
            pixels = new Color32[newWidth * newHeight];
        }

        internal void Fill(Color32 color)
        {
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = color;
            }
        }

        internal int Index(int x, int y)
        {
            if (widthValue == 0 || heightValue == 0)
            {
                return -1;
            }
            // Unity's default wrap mode for a new texture is Repeat: out-of-range coordinates wrap.
            x %= widthValue;
            if (x < 0)
            {
                x += widthValue;
            }
            y %= heightValue;
            if (y < 0)
            {
                y += heightValue;
            }
            return y * widthValue + x;
        }

        public Color GetPixel(int x, int y)
        {
            int i = Index(x, y);
            if (i < 0)
            {
                return new Color(0f, 0f, 0f, 0f);
            }
            return pixels[i];
        }

        public void SetPixel(int x, int y, Color color)
        {
            int i = Index(x, y);
            if (i >= 0)
            {
                pixels[i] = color;
            }
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null)
            {
                throw new ArgumentNullException(nameof(colors));
            }
            if (colors.Length < pixels.Length)
            {
                throw new ArgumentException("SetPixels32: the array has " + colors.Length
                    + " colors but the texture has " + pixels.Length + " pixels.");
            }
            Array.Copy(colors, pixels, pixels.Length);
        }

        // Nothing is uploaded anywhere.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }

        public byte[] EncodeToPNG()
        {
            return PngCodec.Encode(widthValue, heightValue, pixels);
        }

        /// <summary>
        /// Only PNG data is read here: JPEG bytes, which Unity's LoadImage also accepts, make this
        /// return false and leave the texture unchanged.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            int w;
            int h;
            Color32[] decoded;
            if (!PngCodec.TryDecode(data, out w, out h, out decoded))
            {
                return false;
            }
            widthValue = w;
            heightValue = h;
            pixels = decoded;
            return true;
        }

        internal override void OnClonedFrom(Object original, Func<Object, Object> remap)
        {
            base.OnClonedFrom(original, remap);
            pixels = (Color32[])pixels.Clone();
        }
    }

    // PNG reading and writing: signature, chunks with CRC32, zlib-compressed scanlines.
    internal static class PngCodec
    {
        internal static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        private static uint[] crcTable;

        internal static uint Crc32(byte[] data, int offset, int count, uint crc = 0xFFFFFFFFu)
        {
            if (crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                crcTable = table;
            }
            for (int i = offset; i < offset + count; i++)
            {
                crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }

        internal static byte[] Encode(int width, int height, Color32[] pixels)
        {
            // Raw scanlines, top row first, each with filter byte 0 and RGBA8 samples.
            int stride = width * 4;
            byte[] raw = new byte[(stride + 1) * height];
            int p = 0;
            for (int row = 0; row < height; row++)
            {
                raw[p++] = 0;
                int y = height - 1 - row;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    raw[p++] = c.r;
                    raw[p++] = c.g;
                    raw[p++] = c.b;
                    raw[p++] = c.a;
                }
            }

            byte[] compressed;
            using (MemoryStream zs = new MemoryStream())
            {
                using (ZLibStream z = new ZLibStream(zs, CompressionLevel.Optimal, true))
                {
                    z.Write(raw, 0, raw.Length);
                }
                compressed = zs.ToArray();
            }

            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(Signature, 0, Signature.Length);
                byte[] ihdr = new byte[13];
                WriteUInt32(ihdr, 0, (uint)width);
                WriteUInt32(ihdr, 4, (uint)height);
                ihdr[8] = 8;  // bit depth
                ihdr[9] = 6;  // colour type RGBA
                ihdr[10] = 0; // deflate
                ihdr[11] = 0; // adaptive filtering
                ihdr[12] = 0; // no interlace
                WriteChunk(ms, "IHDR", ihdr);
                WriteChunk(ms, "IDAT", compressed);
                WriteChunk(ms, "IEND", new byte[0]);
                return ms.ToArray();
            }
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] buffer = new byte[12 + data.Length];
            WriteUInt32(buffer, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++)
            {
                buffer[4 + i] = (byte)type[i];
            }
            Array.Copy(data, 0, buffer, 8, data.Length);
            uint crc = Crc32(buffer, 4, 4 + data.Length) ^ 0xFFFFFFFFu;
            WriteUInt32(buffer, 8 + data.Length, crc);
            s.Write(buffer, 0, buffer.Length);
        }

        private static void WriteUInt32(byte[] b, int offset, uint v)
        {
            b[offset] = (byte)(v >> 24);
            b[offset + 1] = (byte)(v >> 16);
            b[offset + 2] = (byte)(v >> 8);
            b[offset + 3] = (byte)v;
        }

        private static uint ReadUInt32(byte[] b, int offset)
        {
            return ((uint)b[offset] << 24) | ((uint)b[offset + 1] << 16) | ((uint)b[offset + 2] << 8) | b[offset + 3];
        }

        internal static bool TryDecode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = 0;
            height = 0;
            pixels = null;
            try
            {
                return Decode(data, out width, out height, out pixels);
            }
            catch (InvalidDataException)
            {
                return false;
            }
            catch (IndexOutOfRangeException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        private static bool Decode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = 0;
            height = 0;
            pixels = null;
            if (data == null || data.Length < Signature.Length)
            {
                return false;
            }
            for (int i = 0; i < Signature.Length; i++)
            {
                if (data[i] != Signature[i])
                {
                    return false;
                }
            }

            int bitDepth = 0;
            int colorType = -1;
            int interlace = 0;
            byte[] palette = null;
            byte[] transparency = null;
            MemoryStream idat = new MemoryStream();
            bool sawHeader = false;
            bool sawEnd = false;

            int pos = Signature.Length;
            while (pos + 12 <= data.Length && !sawEnd)
            {
                int length = (int)ReadUInt32(data, pos);
                if (length < 0 || pos + 12 + length > data.Length)
                {
                    return false;
                }
                string type = "" + (char)data[pos + 4] + (char)data[pos + 5] + (char)data[pos + 6] + (char)data[pos + 7];
                uint expected = ReadUInt32(data, pos + 8 + length);
                uint actual = Crc32(data, pos + 4, 4 + length) ^ 0xFFFFFFFFu;
                if (expected != actual)
                {
                    return false;
                }
                int body = pos + 8;
                switch (type)
                {
                    case "IHDR":
                        if (length < 13)
                        {
                            return false;
                        }
                        width = (int)ReadUInt32(data, body);
                        height = (int)ReadUInt32(data, body + 4);
                        bitDepth = data[body + 8];
                        colorType = data[body + 9];
                        interlace = data[body + 12];
                        if (data[body + 10] != 0 || data[body + 11] != 0)
                        {
                            return false;
                        }
                        sawHeader = true;
                        break;
                    case "PLTE":
                        palette = new byte[length];
                        Array.Copy(data, body, palette, 0, length);
                        break;
                    case "tRNS":
                        transparency = new byte[length];
                        Array.Copy(data, body, transparency, 0, length);
                        break;
                    case "IDAT":
                        idat.Write(data, body, length);
                        break;
                    case "IEND":
                        sawEnd = true;
                        break;
                }
                pos += 12 + length;
            }

            if (!sawHeader || width <= 0 || height <= 0 || interlace != 0)
            {
                return false;
            }
            int channels;
            switch (colorType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: return false;
            }
            bool depthOk = bitDepth == 8
                || (bitDepth == 16 && colorType != 3)
                || ((bitDepth == 1 || bitDepth == 2 || bitDepth == 4) && (colorType == 0 || colorType == 3));
            if (!depthOk || (colorType == 3 && palette == null))
            {
                return false;
            }

            int bitsPerPixel = channels * bitDepth;
            int bytesPerPixel = Math.Max(1, bitsPerPixel / 8);
            int stride = (width * bitsPerPixel + 7) / 8;
            byte[] raw = new byte[(stride + 1) * height];
            idat.Position = 0;
            using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                int read = 0;
                while (read < raw.Length)
                {
                    int n = z.Read(raw, read, raw.Length - read);
                    if (n <= 0)
                    {
                        return false;
                    }
                    read += n;
                }
            }

            byte[] previous = new byte[stride];
            byte[] current = new byte[stride];
            pixels = new Color32[width * height];
            for (int row = 0; row < height; row++)
            {
                int start = row * (stride + 1);
                int filter = raw[start];
                Array.Copy(raw, start + 1, current, 0, stride);
                if (!Unfilter(filter, current, previous, bytesPerPixel))
                {
                    return false;
                }
                int y = height - 1 - row;
                for (int x = 0; x < width; x++)
                {
                    pixels[y * width + x] = ReadPixel(current, x, colorType, bitDepth, palette, transparency);
                }
                byte[] swap = previous;
                previous = current;
                current = swap;
            }
            return true;
        }

        private static bool Unfilter(int filter, byte[] line, byte[] prior, int bpp)
        {
            switch (filter)
            {
                case 0:
                    return true;
                case 1:
                    for (int i = bpp; i < line.Length; i++)
                    {
                        line[i] = (byte)(line[i] + line[i - bpp]);
                    }
                    return true;
                case 2:
                    for (int i = 0; i < line.Length; i++)
                    {
                        line[i] = (byte)(line[i] + prior[i]);
                    }
                    return true;
                case 3:
                    for (int i = 0; i < line.Length; i++)
                    {
                        int left = i >= bpp ? line[i - bpp] : 0;
                        line[i] = (byte)(line[i] + ((left + prior[i]) >> 1));
                    }
                    return true;
                case 4:
                    for (int i = 0; i < line.Length; i++)
                    {
                        int a = i >= bpp ? line[i - bpp] : 0;
                        int b = prior[i];
                        int c = i >= bpp ? prior[i - bpp] : 0;
                        line[i] = (byte)(line[i] + Paeth(a, b, c));
                    }
                    return true;
                default:
                    return false;
            }
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a);
            int pb = Math.Abs(p - b);
            int pc = Math.Abs(p - c);
            if (pa <= pb && pa <= pc)
            {
                return a;
            }
            return pb <= pc ? b : c;
        }

        // Sample number `index` of the line at the given bit depth, as its raw value.
        private static int Sample(byte[] line, int index, int bitDepth)
        {
            switch (bitDepth)
            {
                case 8:
                    return line[index];
                case 16:
                    return (line[index * 2] << 8) | line[index * 2 + 1];
                default:
                    int bit = index * bitDepth;
                    int shift = 8 - bitDepth - (bit & 7);
                    return (line[bit >> 3] >> shift) & ((1 << bitDepth) - 1);
            }
        }

        private static byte Scale(int value, int bitDepth)
        {
            switch (bitDepth)
            {
                case 16: return (byte)(value >> 8);
                case 8: return (byte)value;
                case 4: return (byte)(value * 17);
                case 2: return (byte)(value * 85);
                default: return (byte)(value * 255);
            }
        }

        private static Color32 ReadPixel(byte[] line, int x, int colorType, int bitDepth, byte[] palette, byte[] trns)
        {
            switch (colorType)
            {
                case 0:
                {
                    int v = Sample(line, x, bitDepth);
                    byte g = Scale(v, bitDepth);
                    byte a = 255;
                    if (trns != null && trns.Length >= 2 && v == ((trns[0] << 8) | trns[1]))
                    {
                        a = 0;
                    }
                    return new Color32(g, g, g, a);
                }
                case 2:
                {
                    int r = Sample(line, x * 3, bitDepth);
                    int g = Sample(line, x * 3 + 1, bitDepth);
                    int b = Sample(line, x * 3 + 2, bitDepth);
                    byte a = 255;
                    if (trns != null && trns.Length >= 6
                        && r == ((trns[0] << 8) | trns[1])
                        && g == ((trns[2] << 8) | trns[3])
                        && b == ((trns[4] << 8) | trns[5]))
                    {
                        a = 0;
                    }
                    return new Color32(Scale(r, bitDepth), Scale(g, bitDepth), Scale(b, bitDepth), a);
                }
                case 3:
                {
                    int i = Sample(line, x, bitDepth);
                    if (i * 3 + 2 >= palette.Length)
                    {
                        throw new InvalidDataException("Palette index out of range.");
                    }
                    byte a = trns != null && i < trns.Length ? trns[i] : (byte)255;
                    return new Color32(palette[i * 3], palette[i * 3 + 1], palette[i * 3 + 2], a);
                }
                case 4:
                {
                    byte g = Scale(Sample(line, x * 2, bitDepth), bitDepth);
                    byte a = Scale(Sample(line, x * 2 + 1, bitDepth), bitDepth);
                    return new Color32(g, g, g, a);
                }
                default:
                {
                    return new Color32(
                        Scale(Sample(line, x * 4, bitDepth), bitDepth),
                        Scale(Sample(line, x * 4 + 1, bitDepth), bitDepth),
                        Scale(Sample(line, x * 4 + 2, bitDepth), bitDepth),
                        Scale(Sample(line, x * 4 + 3, bitDepth), bitDepth));
                }
            }
        }
    }
}
