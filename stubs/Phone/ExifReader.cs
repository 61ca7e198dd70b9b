// Stand-in for ExifLib (not served by NuGet): reads a JPEG's EXIF orientation, handing the reading
// on to the MetadataExtractor package. The stream is left where the reading ended; the caller
// rewinds it for its decode.
using System.IO;
using System.Linq;
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;
using MetadataExtractor.Formats.Jpeg;

namespace ExifLib
{
    public enum ExifOrientation
    {
        Undefined = 0,
        TopLeft = 1,
        TopRight = 6,
        BottomRight = 3,
        BottomLeft = 8
    }

    public class JpegInfo
    {
        public ExifOrientation Orientation { get; set; }
    }

    public static class ExifReader
    {
        public static JpegInfo ReadJpeg(Stream stream, string fileName)
        {
            var info = new JpegInfo();
            var exif = JpegMetadataReader.ReadMetadata(stream).OfType<ExifIfd0Directory>().FirstOrDefault();
            if (exif != null && exif.TryGetInt32(ExifDirectoryBase.TagOrientation, out int orientation))
            {
                info.Orientation = (ExifOrientation)orientation;
            }
            return info;
        }
    }
}
