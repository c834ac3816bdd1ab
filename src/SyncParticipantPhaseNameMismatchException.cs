/*
 * Builds an exception whose message, after a heading line, lists each sync participant with the
 * phase name it reports, one per line, for when participants disagree on the phase.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Ixvotor.Core.Common
{
    public sealed class SyncParticipantPhaseNameMismatchException : Exception
    {
        public SyncParticipantPhaseNameMismatchException(IEnumerable<ISyncParticipant> participants)
            : base(BuildMessage(participants))
        {
        }

        private static string BuildMessage(IEnumerable<ISyncParticipant> participants)
        {
            var sb = new StringBuilder();
            sb.AppendLine("Sync phase name mismatch:");
            foreach (var participant in participants)
            {
                // Each line uses the participant's ToString followed by its SyncPhaseName.
                sb.AppendLine($"{participant}, Phase Name: {participant.SyncPhaseName}");
            }
            return sb.ToString();
        }
    }
}
