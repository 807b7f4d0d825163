using System;
using Managers.Serialization;

namespace Cloud
{
	/// <summary>
	/// Told when the online copy changed: its time, and whether its data is already here (true) or has
	/// still to be fetched with DownloadFile (false).
	/// </summary>
	public delegate void OnFileChanged(DateTime lastModified, bool downloaded);

	/// <summary>
	/// Picks which of two conflicting online copies survives: returns one of the two deserializers it
	/// got, or null when neither can be used (the backend then keeps the original).
	/// </summary>
	public delegate Deserializer OnConflict(Deserializer original, Deserializer unmerged);

	/// <summary>
	/// A cloud save backend for CloudSaveManager: one save slot online, downloaded and uploaded whole.
	/// It is also the key resolver of the serializers it opens on that slot.
	/// </summary>
	public interface ICloudBase : Managers.Serialization.Bin.IBinKeyResolver
	{
		/// <summary>
		/// The backend has a sign-in that Login starts.
		/// </summary>
		bool HaveLoginAction { get; }
		/// <summary>
		/// Connected and signed in: the slot can be read and written.
		/// </summary>
		bool IsAvaible { get; }
		bool IsDownloaded { get; }
		/// <summary>
		/// The last request failed; Retry repeats it.
		/// </summary>
		bool IsError { get; }
		bool IsSaveInCloud { get; }
		/// <summary>
		/// The backend can work on this device at all.
		/// </summary>
		bool IsValidSystem { get; }
		/// <summary>
		/// A request is still running, so the other properties may change.
		/// </summary>
		bool IsWorking { get; }

		void Initialize(OnFileChanged callback, OnConflict conflictCallback);
		void Disconnect();
		void Login();
		void Retry();

		DateTime LastModified();
		void DownloadFile();
		/// <summary>
		/// Reads the downloaded copy.
		/// </summary>
		Deserializer OpenRead();
		/// <summary>
		/// A serializer for the next copy; UploadFile sends what was written to it.
		/// </summary>
		Serializer OpenSave();
		void UploadFile();
	}
}
