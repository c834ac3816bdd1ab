/*
 * Coordinates a group of sync participants through a Barrier so that each phase's stored action
 * runs once, after all of them arrive. Init replaces the participant set and sizes a new barrier
 * to it. WaitSynchronization stores the caller's action and signals. The barrier's post-phase
 * callback checks that every participant reports the same phase name, then runs and clears the
 * action. AddParticipant and RemoveParticipant keep the dictionary and the barrier count in step
 * under one lock. Before Init, WaitSynchronization returns at once, while the participant calls
 * and GetSyncParticipantNos fail on the null dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NLog;

namespace Ixvotor.Core.Common
{
    public class WaitHandler : IDisposable
    {
        protected static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private LogLevel _level;
        private Action _action;
        private Barrier _barrier;
        /// <summary>
        /// Keyed by GetHashCode, so participants with equal hash codes count as one: Init's
        /// ToDictionary throws on the duplicate and AddParticipant ignores the second.
        /// </summary>
        private ConcurrentDictionary<int, ISyncParticipant> _participants;
        private object _lock = new object();

        public WaitHandler()
        {
            _level = LogLevel.Debug;
        }

        public List<int> GetSyncParticipantNos() => _participants.Keys.ToList();

        public IDisposable Init(IEnumerable<ISyncParticipant> participants, string level = nameof(LogLevel.Debug))
        {
            // Calling Init again discards the previous barrier and replaces the whole participant
            // set.
            _barrier?.Dispose();

            _level = LogLevel.FromString(level);
            _participants = new ConcurrentDictionary<int, ISyncParticipant>(participants.ToDictionary(t => t.GetHashCode(), t => t));
            // One barrier participant per dictionary entry; the last thread to arrive runs
            // ExecPostPhaseAction before any waiter is released.
            _barrier = new Barrier(_participants.Count, ExecPostPhaseAction);

            logger.Log(_level, "Init participants: {0}",
                string.Join(", ", _participants));

            // Returns this instance so a using block disposes the barrier afterwards.
            return this;
        }

        private void ExecPostPhaseAction(Barrier barrier)
        {
            // An exception thrown in this callback reaches every waiting thread as a
            // BarrierPostPhaseException from SignalAndWait.
            var names = _participants.Values.Select(t => t.SyncPhaseName).Distinct(StringComparer.Ordinal).ToArray();
            // Phase names "Init" and "Init" let the phase proceed; "Init" and "Run" throw, listing
            // all participants.
            if (names.Length > 1)
                throw new SyncParticipantPhaseNameMismatchException(_participants.Values);

            logger.Log(_level, "Exec phase No: {0}, Name: {1}", barrier.CurrentPhaseNumber, names[0]);
            _action?.Invoke();
            // Cleared after running, so the next phase runs nothing unless a caller stores a new
            // action.
            _action = null;
        }

        /// <summary>
        /// Sync and execute passed action
        /// </summary>
        /// <param name="phaseName"></param>
        /// <param name="action"></param>
        public void WaitSynchronization(string phaseName, Action action)
        {
            logger.Log(_level, "Sync wait, Phase: {0}, Name: {1}, Participants:{2}",
                _barrier?.CurrentPhaseNumber, phaseName, _barrier?.ParticipantCount);

            // With no barrier, or a barrier with no participants, returns at once without running
            // the action.
            if (_barrier != null && _barrier.ParticipantCount > 0)
            {
                // One shared field: each arriving caller overwrites it, so the phase runs the
                // action stored last before the barrier completed.
                _action = action;

                // Waits up to 4 minutes; a timeout throws, since the phase did not complete.
                if (!_barrier.SignalAndWait((int)TimeSpan.FromMinutes(4).TotalMilliseconds))
                    throw new TimeoutException("Sync timeout, Phase: " + phaseName);
            }
        }

        /// <summary>
        /// Add participant
        /// </summary>
        /// <param name="participant"></param>
        public void AddParticipant(ISyncParticipant participant)
        {
            logger.Log(_level, "Add participant: {0}, Participants:{1}",
                participant, _barrier?.ParticipantCount);

            lock (_lock)
            {
                // The barrier count changes only when the dictionary does, so repeated adds leave
                // it as is.
                if (_participants.TryAdd(participant.GetHashCode(), participant))
                {
                    _barrier?.AddParticipant();
                }
            }

            logger.Log(_level, "Added participant: {0}, Participants:{1}",
                participant, _barrier?.ParticipantCount);
        }

        /// <summary>
        /// Remove participant
        /// </summary>
        /// <param name="participant"></param>
        public int RemoveParticipant(ISyncParticipant participant)
        {
            logger.Log(_level, "Remove participant: {0}, Participants:{1}",
                participant, _barrier?.ParticipantCount);

            lock (_lock)
            {
                // Removing a participant that is not present leaves the barrier count unchanged.
                if (_participants.TryRemove(participant.GetHashCode(), out _))
                {
                    _barrier?.RemoveParticipant();
                }
            }

            logger.Log(_level, "Removed participant: {0}, Participants:{1}",
                participant, _barrier?.ParticipantCount);

            // Remaining barrier count, or 0 when there is no barrier.
            return _barrier?.ParticipantCount ?? 0;
        }

        public void Dispose()
        {
            // Only the barrier is released; the participant dictionary stays until Init replaces
            // it.
            if (_barrier != null)
            {
                _barrier.Dispose();
                _barrier = null;
            }
        }
    }
}
