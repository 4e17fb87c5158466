using System;


namespace DalvaVo
{
    /// <summary>
    /// Just like IRecyclable when implemented the class can be
    /// Disposed or Reused by the EntityPool.
    /// The difference is that this interface doesn't require the class to
    /// be marked as IDisposable and does not deal with the Dispose method.
    /// </summary>
    public interface IReusable
    {
        /// <summary>
        /// Marks whether the instance is currently disposed, meaning it is not in use.
        /// </summary>
        bool IsDisposed { get; set; }

        /// <summary>
        /// Restores the instance to a usable state before it is handed out again.
        /// </summary>
        void ResetForUse();
    }
}
