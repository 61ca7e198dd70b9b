/*
 * Two event-argument types that hand an exception to handlers: one for isolated-storage failures,
 * one for any download failure.
 */
using System;
using System.IO.IsolatedStorage;

namespace MelraRel.WP7.GameFramework
{
    public class IsolatedStorageExceptionEventArgs : EventArgs
    {
        public IsolatedStorageException Error { get; set; }

        public IsolatedStorageExceptionEventArgs(IsolatedStorageException e)
        {
            this.Error = e;
        }
    }

	public class DownloadExceptionEventArgs : EventArgs
	{
		public Exception Error { get; set; }

		public DownloadExceptionEventArgs(Exception e)
		{
			this.Error = e;
		}
	}
}
