namespace Ixvotor.Core.Common
{
    /// <summary>
    /// A participant that WaitHandler lines up at its barrier; the caller implements it.
    /// </summary>
    public interface ISyncParticipant
    {
        /// <summary>
        /// The name of the phase this participant is in; all participants must agree when a phase closes.
        /// </summary>
        string SyncPhaseName { get; }
    }
}
