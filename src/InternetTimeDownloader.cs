using System;
using System.Collections;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Reads the current UTC time from a web server's "Date" answer header, so the game can rely on a
/// time the player cannot change with the device clock. Start begins a request in the background,
/// WaitFor is a coroutine that ends with it, and InternetTime is then the time read, or
/// DateTime.MinValue when it failed.
/// </summary>
public class InternetTimeDownloader
{
    /// <summary>
    /// The setting that says which server is asked for the time: any HTTP server answering with
    /// a Date header. It points at this machine (the game server's default address); set it
    /// before a Start to ask another.
    /// </summary>
    public static string timeServerUrl = "http://127.0.0.1:47080/";

    /// <summary>
    /// Longest wait for an answer.
    /// </summary>
    public static TimeSpan timeout = TimeSpan.FromSeconds(10);

    private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

    private readonly object sync = new object();
    private CancellationTokenSource cancellation;
    private Task running;
    private DateTime internetTime = DateTime.MinValue;

    /// <summary>
    /// The header's time from the last answer (as it was when the answer came), or MinValue while
    /// none was read.
    /// </summary>
    public DateTime InternetTime
    {
        get
        {
            lock (sync)
            {
                return internetTime;
            }
        }
    }

    public bool IsWorking
    {
        get
        {
            lock (sync)
            {
                return running != null && !running.IsCompleted;
            }
        }
    }

    /// <summary>
    /// Starts a new request, unless one is running. The previous result is cleared.
    /// </summary>
    public void Start()
    {
        lock (sync)
        {
            if (running != null && !running.IsCompleted)
            {
                return;
            }

            internetTime = DateTime.MinValue;
            cancellation = new CancellationTokenSource(timeout);
            running = Download(timeServerUrl, cancellation.Token);
        }
    }

    /// <summary>
    /// Yields once a frame until the running request ends.
    /// </summary>
    public IEnumerator WaitFor()
    {
        while (IsWorking)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Stops a running request; InternetTime stays MinValue.
    /// </summary>
    public void Abort()
    {
        lock (sync)
        {
            if (cancellation != null)
            {
                cancellation.Cancel();
            }
            internetTime = DateTime.MinValue;
        }
    }

    private async Task Download(string url, CancellationToken token)
    {
        DateTime result = DateTime.MinValue;
        try
        {
            using (var request = new HttpRequestMessage(HttpMethod.Head, url))
            using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
            {
                DateTimeOffset? date = response.Headers.Date;
                if (date.HasValue)
                {
                    result = date.Value.UtcDateTime;
                }
                else
                {
                    Debug.LogWarningFormat("No Date header from time server {0}", url);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogWarningFormat("Internet time not available from {0}: {1}", url, e.Message);
        }

        lock (sync)
        {
            if (!token.IsCancellationRequested)
            {
                internetTime = result;
            }
        }
    }
}
