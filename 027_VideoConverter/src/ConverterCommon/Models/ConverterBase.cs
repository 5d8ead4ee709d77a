using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;

namespace ConverterCommon.Models
{
    /// <summary>
    /// Converts the job's tracks through the engine, one ConvertSource at a time, and reports each
    /// source's state and percent by its index in SourceQueue.
    /// </summary>
    public abstract class ConverterBase : IDisposable
    {
        public event Action<int> ConvertFinished;

        public event Action<int> StateChanged;

        public event Action<int> PercentChanged;

        public List<Track> Tracks { get; } = new List<Track>();

        public OperationState State { get; protected set; }

        public virtual double Progress { get; protected set; }

        public long TotalDuration { get; set; }

        public int CurrentTrackIndex { get; protected set; }

        public abstract void Init();

        public abstract void Convert();

        public abstract void Cancel();

        public abstract void Pause();

        public abstract void Resume();

        /// <summary>
        /// Replaces the characters a file name can't hold with "_"; true when one was found.
        /// </summary>
        public static bool ContainsUnwantedSymbols(ref string name)
        {
            if (name == null)
                return false;
            char[] invalid = Path.GetInvalidFileNameChars();
            if (name.IndexOfAny(invalid) == -1)
                return false;
            name = new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            return true;
        }

        protected void OnStateChanged(int sourceIndex)
        {
            StateChanged?.Invoke(sourceIndex);
        }

        protected void OnPercentChanged(int sourceIndex)
        {
            PercentChanged?.Invoke(sourceIndex);
        }

        protected void OnConvertFinished(int sourceIndex)
        {
            ConvertFinished?.Invoke(sourceIndex);
        }

        public virtual void Dispose()
        {
        }
    }
}
