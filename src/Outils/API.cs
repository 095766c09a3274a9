using System;
using Symbol.Barcode;

namespace eBorne.Outils
{
    /// <summary>
    /// Drives the device's barcode reader for Main: one Reader and the ReaderData that each read
    /// fills, with the notify handlers kept so that they can be unhooked.
    /// </summary>
    public class API
    {
        public Reader Reader = null;
        private ReaderData readerData = null;
        private EventHandler readNotifyHandler = null;
        private EventHandler statusNotifyHandler = null;

        /// <summary>
        /// Set by Main while a scan is being handled.
        /// </summary>
        public bool isBackground = false;

        /// <summary>
        /// Creates and enables the reader; false when that fails.
        /// </summary>
        public bool InitReader()
        {
            if (Reader != null)
                return false;
            try
            {
                Reader = new Reader();
                readerData = new ReaderData();
                Reader.Actions.Enable();
                return true;
            }
            catch (Exception e)
            {
                Tools.LogError(10, "Initialisation du lecteur. Message:" + e.Message);
                Reader = null;
                readerData = null;
                return false;
            }
        }

        public void TermReader()
        {
            if (Reader != null)
            {
                Reader.Actions.Disable();
                Reader.Dispose();
                Reader = null;
                readerData = null;
            }
        }

        /// <summary>
        /// Posts a read into the ReaderData; the reader's ReadNotify tells when it is done.
        /// </summary>
        public void StartRead(bool toggleSoftTrigger)
        {
            if (Reader != null && readerData != null)
                Reader.Actions.Read(readerData);
        }

        /// <summary>
        /// Flushes the pending read.
        /// </summary>
        public void StopRead()
        {
            if (Reader != null)
                Reader.Actions.Flush();
        }

        public void AttachReadNotify(EventHandler handler)
        {
            if (Reader != null)
            {
                readNotifyHandler = handler;
                Reader.ReadNotify += handler;
            }
        }

        public void DetachReadNotify()
        {
            if (Reader != null && readNotifyHandler != null)
            {
                Reader.ReadNotify -= readNotifyHandler;
                readNotifyHandler = null;
            }
        }

        public void AttachStatusNotify(EventHandler handler)
        {
            if (Reader != null)
            {
                statusNotifyHandler = handler;
                Reader.StatusNotify += handler;
            }
        }

        public void DetachStatusNotify()
        {
            if (Reader != null && statusNotifyHandler != null)
            {
                Reader.StatusNotify -= statusNotifyHandler;
                statusNotifyHandler = null;
            }
        }
    }
}
