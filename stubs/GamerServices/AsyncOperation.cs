// Stand-in helper for the XNA 4.0 Begin/End pattern of GamerServices, Net and Storage: the work
// runs at once and the IAsyncResult handed back is already completed.
using System;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    internal static class AsyncOperation
    {
        internal static IAsyncResult Begin<T>(Func<T> work, AsyncCallback callback, object state)
        {
            TaskCompletionSource<T> source = new TaskCompletionSource<T>(state);
            try
            {
                source.SetResult(work());
            }
            catch (Exception e)
            {
                source.SetException(e);
            }
            if (callback != null)
                callback(source.Task);
            return source.Task;
        }

        internal static T End<T>(IAsyncResult result)
        {
            return ((Task<T>)result).GetAwaiter().GetResult();
        }
    }
}
