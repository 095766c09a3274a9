/*
 * Stand-in for the Symbol barcode SDK (Symbol.Barcode, Symbol.Results) and the device's scanner,
 * which these machines lack. The scanner is the program's standard input: one scan a line,
 * "TYPE DATA" (e.g. "EAN13 4006381333931") or only "DATA" for a code of unknown type (NONE).
 * A line completes the pending read on the stand-in's own thread (a line read while no read is
 * pending waits for the next Read); Flush completes a pending read as CANCELED. Settings only
 * hold what they are set to.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Symbol
{
    public enum Results
    {
        SUCCESS,
        CANCELED,
        E_SCN_DEVICEFAILURE,
        E_SCN_READTIMEOUT,
    }
}

namespace Symbol.Barcode
{
    public enum READER_TYPE
    {
        IMAGER,
        LASER,
    }

    public enum DecoderTypes
    {
        NONE,
        EAN8,
        EAN13,
        UPCA,
        UPCE0,
        CODE39,
        CODE128,
    }

    public enum States
    {
        WAITING,
        SCANNING,
        CONTINUOUS,
    }

    public class BarcodeStatus
    {
        public States State;
    }

    public class ReaderData
    {
        public string Text = "";
        public DecoderTypes Type = DecoderTypes.NONE;
        public Results Result = Results.SUCCESS;
    }

    public class BeamSpecific
    {
        public int BeamTimer = 5000;
    }

    public class ReaderSpecific
    {
        public BeamSpecific ImagerSpecific = new BeamSpecific();
        public BeamSpecific LaserSpecific = new BeamSpecific();
    }

    public class ReaderParameters
    {
        public READER_TYPE ReaderType = READER_TYPE.IMAGER;
        public ReaderSpecific ReaderSpecific = new ReaderSpecific();
    }

    public class Success
    {
        public bool IsSupported = true;
        public int BeepTime = 200;
    }

    public class Feedback
    {
        public Success Success = new Success();
    }

    public class Parameters
    {
        public Feedback Feedback = new Feedback();
    }

    public class Actions
    {
        private readonly Reader reader;

        internal Actions(Reader reader)
        {
            this.reader = reader;
        }

        public void Enable()
        {
            reader.Enable();
        }

        public void Disable()
        {
            reader.Disable();
        }

        public void Read(ReaderData readerData)
        {
            reader.Read(readerData);
        }

        public void Flush()
        {
            reader.Flush();
        }

        /// <summary>
        /// The body is empty, so in this stub the values set on ReaderParameters and Parameters
        /// (beam timers, reader type, beep time) are only held and never change how scans are read,
        /// whereas in the Symbol SDK SetParameters applies them to the scanner.
        /// </summary>
        public void SetParameters()
        {
        }
    }

    public class Reader : IDisposable
    {
        // One thread reads standard input for the whole program and hands each line to the
        // enabled reader once it has a read pending.
        private static readonly object sync = new object();
        private static Reader active = null;
        private static Thread input = null;

        public readonly ReaderParameters ReaderParameters = new ReaderParameters();
        public readonly Parameters Parameters = new Parameters();
        public readonly Actions Actions;
        public event EventHandler ReadNotify;
        public event EventHandler StatusNotify;

        private ReaderData pending = null;
        private States state = States.WAITING;
        private readonly Queue<ReaderData> done = new Queue<ReaderData>();
        private readonly Queue<BarcodeStatus> statuses = new Queue<BarcodeStatus>();

        public Reader()
        {
            Actions = new Actions(this);
        }

        public ReaderData GetNextReaderData()
        {
            lock (sync)
                return done.Count > 0 ? done.Dequeue() : null;
        }

        public BarcodeStatus GetNextStatus()
        {
            lock (sync)
                return statuses.Count > 0 ? statuses.Dequeue() : new BarcodeStatus { State = state };
        }

        public void Dispose()
        {
            Disable();
        }

        internal void Enable()
        {
            lock (sync)
            {
                active = this;
                if (input == null)
                {
                    input = new Thread(ReadInput);
                    input.IsBackground = true;
                    input.Start();
                }
            }
        }

        internal void Disable()
        {
            lock (sync)
            {
                if (active == this)
                    active = null;
            }
        }

        internal void Read(ReaderData readerData)
        {
            lock (sync)
            {
                pending = readerData;
                Monitor.PulseAll(sync);
            }
            SetState(States.WAITING);
        }

        internal void Flush()
        {
            ReaderData canceled;
            lock (sync)
            {
                canceled = pending;
                pending = null;
                if (canceled != null)
                {
                    canceled.Result = Results.CANCELED;
                    done.Enqueue(canceled);
                }
            }
            if (canceled != null)
                Raise(ReadNotify);
        }

        private void SetState(States newState)
        {
            lock (sync)
            {
                if (state == newState)
                    return;
                state = newState;
                statuses.Enqueue(new BarcodeStatus { State = newState });
            }
            Raise(StatusNotify);
        }

        private void Raise(EventHandler handler)
        {
            if (handler == null)
                return;
            try
            {
                handler(this, EventArgs.Empty);
            }
            catch (InvalidOperationException)
            {
                // The window that listened was closed meanwhile.
            }
        }

        private static void ReadInput()
        {
            while (true)
            {
                string line = Console.In.ReadLine();
                if (line == null)
                {
                    // End of input for now: a program or test may hand the scanner a new input.
                    Thread.Sleep(100);
                    continue;
                }
                line = line.Trim();
                if (line == "")
                    continue;

                DecoderTypes type = DecoderTypes.NONE;
                string text = line;
                int space = line.IndexOf(' ');
                if (space > 0 && Enum.TryParse(line.Substring(0, space), true, out type) && Enum.IsDefined(typeof(DecoderTypes), type))
                    text = line.Substring(space + 1).Trim();
                else
                    type = DecoderTypes.NONE;

                Reader reader;
                ReaderData data;
                lock (sync)
                {
                    while (active == null || active.pending == null)
                        Monitor.Wait(sync);
                    reader = active;
                    data = reader.pending;
                    reader.pending = null;
                }
                reader.SetState(States.SCANNING);
                lock (sync)
                {
                    data.Text = text;
                    data.Type = type;
                    data.Result = Results.SUCCESS;
                    reader.done.Enqueue(data);
                }
                reader.Raise(reader.ReadNotify);
            }
        }
    }
}
