using System;

namespace DalvaVo
{
    /// <summary>
    /// Carries the finished asynchronous call of a NetworkBusyScreen to its handlers, which pass
    /// it to the matching End method.
    /// </summary>
    public class OperationCompletedEventArgs : EventArgs
    {
        public IAsyncResult AsyncResult
        {
            get { return asyncResult; }
        }

        IAsyncResult asyncResult;

        public OperationCompletedEventArgs(IAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;
        }
    }
}
