// Stand-in for Silverlight's System.Windows.Media.Imaging.BitmapImage, which the code only constructs.
namespace System.Windows.Media.Imaging
{
    public class BitmapImage { }
}
