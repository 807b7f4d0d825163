/*
 * A Unity asset that holds metadata for each bundle, keyed by string: name, sizes, version, flags
 * and a download hash. The flag bits combine, so one bundle can be compressed, required and
 * bundled at once.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;

public class GameBundleData : ScriptableObject {
	
	[Flags]
	public enum BundleFlags {
		Compressed       = 1,
		Required         = 2,
		Bundled          = 4,
	};
	
	[Serializable]
	public class BundleData {
		
		public bool Required { get { return (flags & BundleFlags.Required) == BundleFlags.Required; } }
		public bool Compressed { get { return (flags & BundleFlags.Compressed) == BundleFlags.Compressed; } }
		public bool Bundled { get { return (flags & BundleFlags.Bundled) == BundleFlags.Bundled; } }
		/// <summary>
		/// Excluded from serialization, so it is not stored with the asset.
		/// </summary>
		[NonSerialized] public string fileName;
		public string name;
		public int fileSize;
		public int decompressedSize;
		public int version;
		public BundleFlags flags;
		public byte[] downloadHash;

		public int FileSize {
			// Compressed bundles report the stored file size, and all other bundles report
			// decompressedSize.
			get { return Compressed ? fileSize : decompressedSize; }
		}
	}
	
	[Serializable]
	public class BundleDataDictionary : SerializableDictionary<string, BundleData> {

	}
	
	[SerializeField]
	public BundleDataDictionary bundles = new BundleDataDictionary();
}
