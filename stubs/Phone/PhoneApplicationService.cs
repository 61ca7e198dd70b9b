// Stand-in for the Windows Phone host's application lifecycle (Microsoft.Phone.Shell).
// The phone raised these events; on the desktop the start (Program.cs) and the phone task
// stand-ins raise them through the Raise methods.
using System;

namespace Microsoft.Phone.Shell
{
    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; } = new PhoneApplicationService();

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        public void RaiseLaunching() { Launching?.Invoke(this, new LaunchingEventArgs()); }
        public void RaiseActivated() { Activated?.Invoke(this, new ActivatedEventArgs()); }
        public void RaiseDeactivated() { Deactivated?.Invoke(this, new DeactivatedEventArgs()); }

        /// <summary>The phone saved the settings store when an application closed.</summary>
        public void RaiseClosing()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Save();
        }

        /// <summary>A task leaves the game for a moment and comes back, as the phone did.</summary>
        internal void LeaveAndReturn()
        {
            RaiseDeactivated();
            RaiseActivated();
        }
    }
}
