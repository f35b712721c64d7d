using System.Collections.Generic;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;

namespace DorbeVex.ObraLio.RemoteControl.Scripting.XmlCommandExecutors
{
    /// <summary>
    /// Tells whether a completed job adds a note of its own (the executor's TryToGetAdditionalEvent).
    /// </summary>
    public delegate bool AdditionalEventGetter(JobSessionContract jobSessionContract, out string eventMessage);

    /// <summary>
    /// Gathers the notices of the SDK jobs an XML command runs, as lines of the script's output.
    /// The handlers are called from the SDK's callback threads.
    /// </summary>
    public class EventsList
    {
        private readonly List<string> _lines = new List<string>();
        private readonly AdditionalEventGetter _additionalEvent;
        private string _lastStage;

        public EventsList(AdditionalEventGetter additionalEvent)
        {
            _additionalEvent = additionalEvent;
        }

        public void StartedHandler(JobSessionContract session)
        {
            Add($"{session.GetType().Name} {session.JobId} started.");
        }

        /// <summary>
        /// Only a change of the job's stage makes a line.
        /// </summary>
        public void ProgressHandler(JobSessionContract session)
        {
            lock (_lines)
            {
                if (string.IsNullOrEmpty(session.CurrentStage) || session.CurrentStage == _lastStage)
                    return;
                _lastStage = session.CurrentStage;
            }
            Add(session.CurrentStage);
        }

        public void EventsHandler(JobEventsContract events)
        {
            foreach (var item in events.Events ?? new JobEventContract[0])
                Add($"{item.MessageType}: {item.Message}");
        }

        public void CompletedHandler(JobSessionContract session)
        {
            Add($"{session.GetType().Name} {session.JobId} {session.State}." + (string.IsNullOrEmpty(session.ErrorMessage) ? "" : " " + session.ErrorMessage));
            if (_additionalEvent != null && _additionalEvent(session, out string eventMessage))
                Add(eventMessage);
        }

        public void Add(string line)
        {
            lock (_lines)
                _lines.Add(line);
        }

        public override string ToString()
        {
            lock (_lines)
                return string.Join("\n", _lines);
        }
    }
}
