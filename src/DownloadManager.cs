/*
 * Downloads files over HTTP into a chosen base directory, streaming each response into a ".tmp"
 * file beside the target and moving it into place only when the transfer succeeds and, if a size
 * was given, matches that size. Callers use either the callback-based DownloadFileAsync or the
 * DownloadFile coroutine; both derive the target path from the URI and hand the transfer to
 * StartRequest. In-flight transfers are tracked in pendingRequests under a download id, which is
 * the URI when none is given. That lets DownloadFile join a running transfer and lets
 * IsDownloading report it.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using Managers;

public class DownloadManager : SimpleManager<DownloadManager>
{
	public enum TargetDir
	{
		Temp,
		Data,
		Custom
	}

	/// <summary>
	/// Captures the outcome of a failed request; StatusCode is -1 when there was no response or no
	/// request at all.
	/// </summary>
	public class DownloadException : Exception
	{
		public int StatusCode { get; private set; }
		public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300 || StatusCode == 304; } }
		public HTTPRequestStates State { get; private set; }
		public Exception Exception { get; private set; }

		/// <summary>
		/// True for timeouts, transport errors, or a finished request whose status is outside 2xx
		/// and is not 304.
		/// </summary>
		public bool IsPossibleServerError 
		{
			get 
			{ 
				return State == HTTPRequestStates.TimedOut 
						|| State == HTTPRequestStates.ConnectionTimedOut 
						|| State == HTTPRequestStates.Error
						|| State == HTTPRequestStates.Finished && !IsSuccess;
			}
		}

		public DownloadException(HTTPRequest request)
		{
			if(request != null)
			{
				State = request.State;
				Exception = request.Exception;
				if(request.Response != null)
				{
					StatusCode = request.Response.StatusCode;
				}
				else
				{
					StatusCode = -1;
				}
			}
			else
			{
				State = HTTPRequestStates.Aborted;
				StatusCode = -1;
			}
		}

		/// <summary>
		/// Returns true for a null request, or for one at or past Finished that has a later state,
		/// an exception, no response or a failed response; a request still before Finished yields
		/// false.
		/// </summary>
		public static bool ShouldThrow(HTTPRequest request)
		{
			if(request == null)
			{
				UnityEngine.Debug.LogError("Null request");
				return true;
			}
			else if(request.State >= HTTPRequestStates.Finished
					&& ((request.State > HTTPRequestStates.Finished || request.Exception != null || request.Response == null || !request.Response.IsSuccess)))
			{
				UnityEngine.Debug.LogErrorFormat("Downlaod error! State: {0}, Response: {1}, Exception: {2}", 
					request.State, 
					request.Response != null ? request.Response.StatusCode : -1,
					request.Exception != null ? request.Exception.Message : "None");
				return true;
			}
			else
			{
				return false;
			}
		}
	}

	public class InvalidDownloadException : Exception
	{
	}

	/// <summary>
	/// Bookkeeping for one in-flight transfer; the progress list is locked because the request
	/// callback enumerates it while DownloadFile may add to it.
	/// </summary>
	class PendingRequest
	{
		public HTTPRequest request;
		public List<Action<int>> progressCallbacks = new List<Action<int>>();
		public string targetFile;

		public void AddProgressCallback(Action<int> progress)
		{
			if(progress != null)
			{
				lock(progressCallbacks)
				{
					progressCallbacks.Add(progress);
				}
			}
		}
	}

	private Dictionary<string, PendingRequest> pendingRequests = new Dictionary<string, PendingRequest>();
	
	/// <summary>
	/// Base directories indexed by TargetDir: Temp, Data, then an empty entry so Custom uses the
	/// folder argument as given; null until OnAwake runs.
	/// </summary>
	private static string[] paths;

	public override void OnAwake ()
	{
		paths = new string[]{ UnityEngine.Application.temporaryCachePath, UnityEngine.Application.persistentDataPath, string.Empty };
	}

	/// <summary>
	/// Returns false without calling callback when the id is already downloading; otherwise returns
	/// true and either starts a transfer or, if the target exists, reports it at once as
	/// successful.
	/// </summary>
	public bool DownloadFileAsync(string uri, string folder, Action<string, bool> callback = null, TargetDir dir = TargetDir.Temp, Action<int> progress = null, long size = 0, string downloadId = null)
	{
		if(String.IsNullOrEmpty(downloadId))
		{
			downloadId = uri;
		}
		PendingRequest pendingRequest;
		if(pendingRequests.TryGetValue(downloadId, out pendingRequest))
		{
			return false;
		}
		
		var cachePath = PrepareFolder(folder, dir);
		
		var uriObject = new Uri(uri);
		
		var targetFile = Path.Combine(cachePath, Path.GetFileName(uriObject.AbsolutePath));
		if(!File.Exists(targetFile))
		{
			// A leftover temp file is removed so the new transfer starts from an empty file.
			string tmpFile = targetFile + ".tmp";
			if(File.Exists(tmpFile))
			{
				File.Delete(tmpFile);
			}

			StartRequest(uri, uriObject, targetFile, tmpFile, callback, progress, size, downloadId);
		}
		else if(callback != null)
		{
			callback(targetFile, true);
		}
		
		return true;
	}

	/// <summary>
	/// Coroutine that yields null while waiting and yields the local path as its last value; throws
	/// DownloadException on failure. A running transfer with the same id is joined and only gains
	/// the extra progress callback.
	/// </summary>
	public IEnumerator DownloadFile(string uri, string folder, TargetDir dir = TargetDir.Temp, Action<int> progress = null, long size = 0, string downloadId = null)
	{
		if(String.IsNullOrEmpty(downloadId))
		{
			downloadId = uri;
		}
		PendingRequest pendingRequest;
		if(pendingRequests.TryGetValue(downloadId, out pendingRequest))
		{
			pendingRequest.AddProgressCallback(progress);

			while(pendingRequest.request.MoveNext()) yield return null;

			if(DownloadException.ShouldThrow(pendingRequest.request))
			{
				throw new DownloadException(pendingRequest.request);
			}

			yield return pendingRequest.targetFile;
		}
		else
		{
			var cachePath = PrepareFolder(folder, dir);

			var uriObject = new Uri(uri);
		
			var targetFile = Path.Combine(cachePath, Path.GetFileName(uriObject.AbsolutePath));
			if(!File.Exists(targetFile))
			{
				string tmpFile = targetFile + ".tmp";
				if(File.Exists(tmpFile))
				{
					File.Delete(tmpFile);
				}

				var request = StartRequest(uri, uriObject, targetFile, tmpFile, null, progress, size, downloadId);

				while(request.MoveNext()) yield return null;

				if(DownloadException.ShouldThrow(request))
				{
					pendingRequests.Remove(downloadId);
					throw new DownloadException(request);
				}
			}

			yield return targetFile;
		}
	}

	/// <summary>
	/// Creates the temp file pre-sized to the expected size (at least one byte), registers the
	/// pending entry and sends a streaming GET; callers step the returned request with MoveNext.
	/// </summary>
	HTTPRequest StartRequest(string uri, Uri uriObject, string targetFile, string tmpFile, Action<string, bool> finish, Action<int> progress, long size, string downloadId)
	{
		var pendingRequest = new PendingRequest();
		pendingRequest.AddProgressCallback(progress);
		pendingRequest.targetFile = targetFile;

		using(FileStream f = File.Create(tmpFile))
		{
			f.SetLength(Math.Max(1, size));
		}
		
		// Write offset into the temp file, shared by each run of the callback, which runs once per
		// batch of streamed fragments; progress callbacks receive this running total.
		int downloadedBytes = 0;
		var request = new HTTPRequest(uriObject, HTTPMethods.Get,(req,resp)=> 
		{
			if(resp != null && resp.IsSuccess)
			{
				var fragments = resp.GetStreamedFragments();
				if(fragments != null)
				{
					using(var targetStream = File.OpenWrite(tmpFile))
					{
						targetStream.Seek(downloadedBytes, SeekOrigin.Begin);
						foreach(var fragment in fragments)
						{
							targetStream.Write(fragment, 0, fragment.Length);
							downloadedBytes += fragment.Length;
						}
					}
				}

				lock(pendingRequest.progressCallbacks)
				{
					foreach(var progCallback in pendingRequest.progressCallbacks)
					{
						progCallback(downloadedBytes);
					}
				}
			}
			
			if(resp == null || resp.IsStreamingFinished)
			{
				if(req.State >= HTTPRequestStates.Finished)
				{
					pendingRequests.Remove(downloadId);
					// With size 1000 and 900 bytes received, the download is invalid; a size of 0
					// disables the check.
					bool downloadsInvalid = size > 0 && size != downloadedBytes;
					
					bool success = resp != null && resp.IsSuccess && req.State == HTTPRequestStates.Finished && !downloadsInvalid;
					if(success)
					{
						if(File.Exists(targetFile))
						{
							File.Replace(tmpFile, targetFile, null);
						}
						else
						{
							File.Move(tmpFile, targetFile);
						}
					}
					else
					{
						File.Delete(tmpFile);
						if(downloadsInvalid)
						{
							// Setting an exception makes ShouldThrow report the failure to
							// DownloadFile callers even though the state is Finished.
							req.Exception = new InvalidDownloadException();
						}
					}

					if(finish != null)
					{
						finish(targetFile, success);
					}
				}
			}
		});

		pendingRequest.request = request;
		
		request.UseStreaming = true;
		request.StreamFragmentSize = 1024 * 1024 / 2; // 0.5 megabyte
		// Registered before Send so a concurrent call with the same id already sees the transfer
		// as running.
		pendingRequests[downloadId] = pendingRequest;
		request.Send();

		return request;
	}

	/// <summary>
	/// GetFilePath builds the same path but does not create the directory.
	/// </summary>
	public static string PrepareFolder(string folder, TargetDir dir)
	{
		string cachePath = Path.Combine(paths[(int)dir], folder);
		if(!Directory.Exists(cachePath))
		{
			Directory.CreateDirectory(cachePath);
		}
		
		return cachePath;
	}

	/// <summary>
	/// Both download methods default the id to the URI, so pass the URI when no explicit id was
	/// used.
	/// </summary>
	public bool IsDownloading(string downloadId)
	{
		return pendingRequests.ContainsKey(downloadId);
	}

	/// <summary>
	/// Only a completed file counts; a ".tmp" from a running transfer does not.
	/// </summary>
	public bool IsDownloaded(string url, string folder, TargetDir dir = TargetDir.Temp)
	{
		return File.Exists(GetFilePath(url, folder, dir));
	}

	public string GetFilePath(string url, string folder, TargetDir dir = TargetDir.Temp)
	{
		var targetDir = Path.Combine(paths[(int)dir], folder);
		return Path.Combine(targetDir, Path.GetFileName(new Uri(url).AbsolutePath));
	}

	public static string GetPath(TargetDir dir)
	{
		return paths[(int)dir];
	}
}
