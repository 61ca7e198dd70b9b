// Stand-in for the phone's on-screen keyboard (Microsoft.Xna.Framework.GamerServices.Guide).
// It prints the title, description and current text, then reads one line from standard input
// without blocking the game; end of input means cancelled. As on the phone, one request is shown
// at a time: a new request ends the pending one as cancelled, and the next line goes to the newest.
using System;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        private static readonly object sync = new object();
        private static TaskCompletionSource<string> pending;
        private static AsyncCallback pendingCallback;
        private static Task reader;

        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            Console.WriteLine("[keyboard] {0} - {1} (current: {2})", title, description, defaultText);
            var source = new TaskCompletionSource<string>(state);
            lock (sync)
            {
                Complete(null);
                pending = source;
                pendingCallback = callback;
                if (reader == null) reader = Task.Run(ReadLines);
            }
            return source.Task;
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return ((Task<string>)result).Result;
        }

        /// <summary>Hands each line to the pending request, until the end of input.</summary>
        private static void ReadLines()
        {
            string line;
            do
            {
                line = Console.In.ReadLine();
                lock (sync)
                {
                    Complete(line);
                    if (line == null) reader = null;
                }
            }
            while (line != null);
        }

        /// <summary>Closes the pending request, if any, with the text (null: cancelled).</summary>
        private static void Complete(string text)
        {
            if (pending == null) return;
            TaskCompletionSource<string> source = pending;
            AsyncCallback callback = pendingCallback;
            pending = null;
            source.SetResult(text);
            callback?.Invoke(source.Task);
        }
    }
}
