using UnityEngine;

// ReSharper disable once CheckNamespace
namespace SRF.Service
{
    /// <summary>
    ///     Service interface for a service that requires asynchronous initialization.
    /// </summary>
    public interface IAsyncService
    {
        /// <summary>
        /// Read-only; callers poll this rather than receive a completion callback.
        /// </summary>
        bool IsLoaded { get; }
    }
}
