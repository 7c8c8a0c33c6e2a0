using System;

namespace QuadaRo.Patching.UI
{
    /// <summary>
    /// method to initiate download of service patch
    /// </summary>
    public delegate void UpdateServicePatch(System.Guid guid, RaldaRen.QuadaRo.Patching.Services.PatchInfo serviceInfo, bool required);

    /// <summary>
    /// to invoke ts channel last update information retrieval
    /// </summary>
    public delegate void SetDirectMode(System.Guid g);

    /// <summary>
    /// Temporary copies of PatchItemState and PatchItemAction and PatchJobState
    /// Keep in in sync
    /// </summary>
    public enum PatchItemState
    {
        /// <summary>
        /// Members carry no explicit values, so each is numbered by its position; reordering or
        /// inserting a member changes the numbers any kept copy relies on.
        /// </summary>
        Unknown,
        Applied,
        NotAppliedDownloaded,
        NotAppliedRolled,
        Downloading,
        Available,
        DownloadError,
        Unavailable
    }

    /// <summary>
    /// Unavailable lets an item offer no action while still holding a value of this type.
    /// </summary>
    public enum PatchItemAction
    {
        Apply,
        Remove,
        Download,
        CancelDownload,
        RetryDownload,
        Unavailable
    }

    public enum PatchJobState
    {
        /// <summary>
        /// Numbered by position like the other enums here, so the order must match every copy it is
        /// kept in sync with.
        /// </summary>
        TSPATCH_NOTFOUND,   // The specified job was not found.
        TSPATCH_ACTIVE,     // The update job is being processed. The files have not been applied to the target machine yet.
        TSPATCH_TRANSFERRED,        // All of the specified update job's files have been transferred to the target machine. The files have not been restored yet.
        TSPATCH_FINALIZED, //The specified update job was finalized.
        TSPATCH_SUSPENDED, //The download was suspended.
        TSPATCH_ERROR
    }
}
