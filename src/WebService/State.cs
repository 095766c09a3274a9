namespace eBorne.WebService
{
    /// <summary>
    /// State of an asynchronous call to the MG server: a call marked Canceled has its late
    /// callback dropped.
    /// </summary>
    public class State
    {
        public bool Canceled = false;
    }
}
