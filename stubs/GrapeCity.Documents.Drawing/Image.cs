// Stand-in for the outside imaging library's GrapeCity.Documents.Drawing.IImage / Image: a decoded picture's pixel size and resolution, decoded by SkiaSharp.
using System;
using System.IO;
using SkiaSharp;

namespace GrapeCity.Documents.Drawing
{
    /// <summary>A picture: its pixel size and resolution (dots per inch).</summary>
    public interface IImage
    {
        int Width { get; }
        int Height { get; }
        float HorizontalResolution { get; }
        float VerticalResolution { get; }
    }

    /// <summary>A picture decoded from an encoded stream (PNG, JPEG, BMP, GIF, WEBP ...). Keeps the encoded bytes.</summary>
    public class Image : IImage
    {
        private const float DefaultDpi = 96f;

        private readonly byte[] _data;
        private readonly int _width;
        private readonly int _height;
        private readonly float _dpiX;
        private readonly float _dpiY;

        private Image(byte[] data, int width, int height, float dpiX, float dpiY)
        {
            _data = data;
            _width = width;
            _height = height;
            _dpiX = dpiX;
            _dpiY = dpiY;
        }

        public int Width { get { return _width; } }

        public int Height { get { return _height; } }

        public float HorizontalResolution { get { return _dpiX; } }

        public float VerticalResolution { get { return _dpiY; } }

        /// <summary>The encoded bytes the picture was read from.</summary>
        public byte[] Data { get { return _data; } }

        /// <summary>
        /// Reads a picture from a stream. The stream is read to its end; when disposeStream is true it is disposed
        /// afterwards. frameIndex is kept for the callers' signature (the size is that of the first frame).
        /// Throws when the data is not a picture SkiaSharp can decode.
        /// </summary>
        public static Image FromStream(Stream stream, bool disposeStream, int frameIndex)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            byte[] data;
            try
            {
                var ms = new MemoryStream();
                stream.CopyTo(ms);
                data = ms.ToArray();
            }
            finally
            {
                if (disposeStream)
                    stream.Dispose();
            }
            using (var skData = SKData.CreateCopy(data))
            using (var codec = SKCodec.Create(skData))
            {
                if (codec == null)
                    throw new ArgumentException("The stream does not hold a picture of a known format.");
                var info = codec.Info;
                float dpiX, dpiY;
                if (!ReadResolution(data, out dpiX, out dpiY))
                {
                    dpiX = DefaultDpi;
                    dpiY = DefaultDpi;
                }
                return new Image(data, info.Width, info.Height, dpiX, dpiY);
            }
        }

        // The resolution written in the file: PNG pHYs chunk, JPEG JFIF density, BMP pixels per metre.
        private static bool ReadResolution(byte[] d, out float dpiX, out float dpiY)
        {
            dpiX = dpiY = 0;
            if (d.Length > 8 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
            {
                int pos = 8;
                while (pos + 8 <= d.Length)
                {
                    int len = BigEndian(d, pos);
                    string type = System.Text.Encoding.ASCII.GetString(d, pos + 4, 4);
                    if (type == "pHYs" && len >= 9 && pos + 8 + 9 <= d.Length)
                    {
                        uint px = (uint)BigEndian(d, pos + 8), py = (uint)BigEndian(d, pos + 12);
                        if (d[pos + 16] == 1 && px > 0 && py > 0) // unit: metre
                        {
                            dpiX = (float)(px * 0.0254);
                            dpiY = (float)(py * 0.0254);
                            return true;
                        }
                        return false;
                    }
                    if (type == "IDAT" || type == "IEND" || len < 0)
                        return false;
                    pos += 12 + len;
                }
                return false;
            }
            if (d.Length > 18 && d[0] == 0xFF && d[1] == 0xD8 && d[2] == 0xFF && d[3] == 0xE0
                && d[6] == (byte)'J' && d[7] == (byte)'F' && d[8] == (byte)'I' && d[9] == (byte)'F')
            {
                int unit = d[13];
                int x = (d[14] << 8) | d[15], y = (d[16] << 8) | d[17];
                if (x <= 0 || y <= 0 || unit == 0)
                    return false;
                float k = unit == 2 ? 2.54f : 1f; // 1: dots per inch, 2: dots per cm
                dpiX = x * k;
                dpiY = y * k;
                return true;
            }
            if (d.Length > 46 && d[0] == (byte)'B' && d[1] == (byte)'M')
            {
                int px = BitConverter.ToInt32(d, 38), py = BitConverter.ToInt32(d, 42);
                if (px <= 0 || py <= 0)
                    return false;
                dpiX = (float)(px * 0.0254);
                dpiY = (float)(py * 0.0254);
                return true;
            }
            return false;
        }

        private static int BigEndian(byte[] d, int pos)
        {
            return (d[pos] << 24) | (d[pos + 1] << 16) | (d[pos + 2] << 8) | d[pos + 3];
        }
    }
}
