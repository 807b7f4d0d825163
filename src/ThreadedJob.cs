using System;
using System.Runtime.ExceptionServices;
using System.Threading;

/// <summary>
/// Work done on a background thread while Unity's main thread goes on: Start runs OnStarted on the
/// calling (main) thread and then ThreadFunction on a new thread; the main thread polls Update (or
/// IsDone) each frame, and the first Update that finds the work done runs OnFinished on the main
/// thread. Unity's API must only be used from OnStarted and OnFinished.
/// </summary>
public abstract class ThreadedJob
{
    private readonly object handle = new object();
    private bool isDone = false;
    private bool finished = false;
    private Exception threadException = null;
    private Thread thread = null;

    /// <summary>
    /// True once ThreadFunction has returned (or thrown). Safe to read from any thread.
    /// </summary>
    public bool IsDone
    {
        get
        {
            lock (handle)
            {
                return isDone;
            }
        }
        private set
        {
            lock (handle)
            {
                isDone = value;
            }
        }
    }

    /// <summary>
    /// Starts the job. A job runs once; starting it again while it runs or after it ended throws.
    /// </summary>
    public virtual void Start()
    {
        if (thread != null || finished)
            throw new InvalidOperationException("The job has already been started.");

        OnStarted();

        thread = new Thread(Run);
        // A job left running does not keep the application from quitting.
        thread.IsBackground = true;
        thread.Start();
    }

    /// <summary>
    /// Polled from the main thread. Returns false while the work goes on; the first call after it
    /// ended runs OnFinished and returns true, as does every later call. An exception thrown by
    /// ThreadFunction is thrown again here, on the main thread, instead of OnFinished.
    /// </summary>
    public virtual bool Update()
    {
        if (!IsDone)
            return false;

        if (!finished)
        {
            finished = true;
            thread.Join();
            thread = null;
            if (threadException != null)
                ExceptionDispatchInfo.Capture(threadException).Throw();
            OnFinished();
        }
        return true;
    }

    /// <summary>
    /// Runs on the main thread in Start, before the thread starts.
    /// </summary>
    protected virtual void OnStarted()
    {
    }

    /// <summary>
    /// The work itself, run on the background thread.
    /// </summary>
    protected abstract void ThreadFunction();

    /// <summary>
    /// Runs on the main thread, in the first Update after the work ended.
    /// </summary>
    protected virtual void OnFinished()
    {
    }

    private void Run()
    {
        try
        {
            ThreadFunction();
        }
        catch (Exception e)
        {
            // An exception left on a background thread would end the whole process; it is kept
            // for Update to throw on the main thread.
            threadException = e;
        }
        finally
        {
            IsDone = true;
        }
    }
}
