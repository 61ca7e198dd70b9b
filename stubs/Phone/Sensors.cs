// Stand-in for the phone's accelerometer (Microsoft.Devices.Sensors). A desktop has none, so
// Start fails the way InputState handles.
using System;

namespace Microsoft.Devices.Sensors
{
    public class AccelerometerFailedException : Exception
    {
        public AccelerometerFailedException(string message) : base(message) { }
    }

    public class AccelerometerReadingEventArgs : EventArgs { }

    public class Accelerometer
    {
        public event EventHandler<AccelerometerReadingEventArgs> ReadingChanged;

        public void Start() { throw new AccelerometerFailedException("This machine has no accelerometer."); }

        public void Stop() { }
    }
}
