// Stand-in for the phone's on-screen keyboard (Microsoft.Xna.Framework.GamerServices.Guide).
// It prints the title, description and current text, then reads one line from standard input
// without blocking the game; end of input means cancelled.
using System;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            Console.WriteLine("[keyboard] {0} - {1} (current: {2})", title, description, defaultText);
            var source = new TaskCompletionSource<string>(state);
            Task.Run(() =>
            {
                source.SetResult(Console.In.ReadLine());
                callback?.Invoke(source.Task);
            });
            return source.Task;
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return ((Task<string>)result).Result;
        }
    }
}
