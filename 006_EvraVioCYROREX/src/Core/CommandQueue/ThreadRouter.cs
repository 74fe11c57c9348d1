namespace EvraVio.CYROREX.Core.CommandQueue
{
    /// <summary>
    /// Where the next step of a queued job runs (see RevitExecutionQueue.Execute).
    /// </summary>
    public enum ThreadRouter
    {
        /// <summary>On the host's main thread, inside the external event.</summary>
        Main,
        /// <summary>On a thread-pool thread; the job then comes back to the main thread.</summary>
        Secondary,
        /// <summary>On the main thread, then the host gets control back before the next step.</summary>
        MainRelease
    }
}
