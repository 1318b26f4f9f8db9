// Stand-in support shared by the SDK stand-ins (ads, IAP, thread helper): it runs their simulated
// device callbacks a given number of engine frames later and clears their statics when the host
// resets the engine. Not part of any real library.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SdkStandIns
{
    internal static class SdkFrames
    {
        private sealed class Entry
        {
            public long DueFrame;
            public Action Action;
        }

        private static readonly object _lock = new object();
        private static readonly List<Entry> _pending = new List<Entry>();
        private static readonly List<Action> _resetters = new List<Action>();
        private static long _frame;

        /// <summary>Runs <paramref name="action"/> on the engine frame <paramref name="frames"/> ticks from now (at least one).</summary>
        public static void After(int frames, Action action)
        {
            Hook();
            lock (_lock)
            {
                _pending.Add(new Entry { DueFrame = _frame + Math.Max(1, frames), Action = action });
            }
        }

        /// <summary>Registers a callback that clears a stand-in's statics when the engine resets.</summary>
        public static void OnReset(Action reset)
        {
            Hook();
            lock (_lock)
            {
                _resetters.Add(reset);
            }
        }

        private static void Hook()
        {
            EngineHost.Tick -= OnTick;
            EngineHost.Tick += OnTick;
            EngineHost.Resetting -= OnResetting;
            EngineHost.Resetting += OnResetting;
        }

        private static void OnTick()
        {
            List<Entry> due = new List<Entry>();
            lock (_lock)
            {
                _frame++;
                for (int i = 0; i < _pending.Count; i++)
                {
                    if (_pending[i].DueFrame <= _frame)
                    {
                        due.Add(_pending[i]);
                        _pending.RemoveAt(i);
                        i--;
                    }
                }
            }

            foreach (var entry in due)
            {
                try
                {
                    entry.Action();
                }
                catch (Exception e)
                {
                    // As on a device, a throwing callback is logged (and kept in EngineHost.Exceptions)
                    // and the frame goes on.
                    EngineRuntime.ReportException(e);
                }
            }
        }

        private static void OnResetting()
        {
            Action[] resetters;
            lock (_lock)
            {
                _pending.Clear();
                resetters = _resetters.ToArray();
            }
            foreach (var reset in resetters)
            {
                reset();
            }
        }
    }
}
