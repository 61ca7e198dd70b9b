// Stand-in for the phone's tasks (Microsoft.Phone.Tasks). On the phone, Show() left the game for
// the browser, the store or the photo picker and came back; here each task writes one line saying
// what the phone would open and raises Deactivated then Activated. The photo and camera tasks
// complete with the picture file named by the setting DOODLEDASH_PHOTO, or Cancel without one.
using System;
using System.IO;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult { None, OK, Cancel }

    public enum MarketplaceContentType { Applications, Music }

    public class PhotoResult : EventArgs
    {
        public TaskResult TaskResult { get; set; }
        public Stream ChosenPhoto { get; set; }
        public string OriginalFileName { get; set; }
    }

    public class WebBrowserTask
    {
        public string URL { get; set; }

        public void Show()
        {
            Console.WriteLine("[phone] web browser opens " + URL);
            PhoneApplicationService.Current.LeaveAndReturn();
        }
    }

    public class MarketplaceReviewTask
    {
        public void Show()
        {
            Console.WriteLine("[phone] store opens the review page of this game");
            PhoneApplicationService.Current.LeaveAndReturn();
        }
    }

    public class MarketplaceDetailTask
    {
        public string ContentIdentifier { get; set; }
        public MarketplaceContentType ContentType { get; set; }

        public void Show()
        {
            Console.WriteLine("[phone] store opens the page of " + ContentIdentifier);
            PhoneApplicationService.Current.LeaveAndReturn();
        }
    }

    public class PhotoChooserTask
    {
        public event EventHandler<PhotoResult> Completed;

        public void Show()
        {
            Completed?.Invoke(this, PickPhoto("photo library"));
        }

        /// <summary>Leaves the game for the picker, which hands back the picture the setting names.</summary>
        internal static PhotoResult PickPhoto(string picker)
        {
            Console.WriteLine("[phone] " + picker + " opens");
            PhoneApplicationService.Current.RaiseDeactivated();
            PhotoResult result = PickedPhoto();
            PhoneApplicationService.Current.RaiseActivated();
            return result;
        }

        private static PhotoResult PickedPhoto()
        {
            string file = Environment.GetEnvironmentVariable("DOODLEDASH_PHOTO");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return new PhotoResult { TaskResult = TaskResult.Cancel };
            }
            return new PhotoResult
            {
                TaskResult = TaskResult.OK,
                ChosenPhoto = new MemoryStream(File.ReadAllBytes(file)),
                OriginalFileName = file
            };
        }
    }

    public class CameraCaptureTask
    {
        public event EventHandler<PhotoResult> Completed;

        public void Show()
        {
            Completed?.Invoke(this, PhotoChooserTask.PickPhoto("camera"));
        }
    }
}
