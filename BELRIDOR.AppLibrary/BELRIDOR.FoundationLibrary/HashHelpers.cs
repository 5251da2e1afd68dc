/*
 * Turns strings, byte arrays, streams and files addressed by IUrl into MD5 digests, returned
 * either as raw bytes or as Base64 text. Every input path ends in one of the two lock-guarded
 * ComputeHashBytes overloads, which share a single hash instance.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BELRIDOR.FoundationLibrary {
	public static class HashHelpers {
		/// <summary>
		/// A single MD5 instance is shared by all callers, so each ComputeHash call on it is
		/// serialized by the lock below.
		/// </summary>
		static HashAlgorithm _smHashProvider = new MD5CryptoServiceProvider ();

		public static string ComputeHashString (byte[] arg)
		{
			return CreateHashString (ComputeHashBytes (arg));
		}

		public static string ComputeHashString (string arg)
		{
			return CreateHashString (ComputeHashBytes (arg));
		}

		public static string ComputeHashString (Stream arg)
		{
			return CreateHashString (ComputeHashBytes (arg));
		}

		public static byte[] ComputeHashBytes (Stream arg)
		{
			// A HashAlgorithm instance keeps internal state while hashing, so concurrent calls on
			// the shared instance must not overlap.
			lock (typeof (HashHelpers)) {
				return _smHashProvider.ComputeHash (arg);
			}
		}

		public static byte[] ComputeHashBytes (byte[] arg)
		{
			lock (typeof (HashHelpers)) {
				return _smHashProvider.ComputeHash (arg);
			}
		}

		public static byte[] ComputeHashBytes (IUrl arg)
		{
			// The stream is disposed once the hash has been read from it.
			using (var stream = FileSystem.Default.OpenFile (arg)) {
				return ComputeHashBytes (stream);
			}
		}

		public static string ComputeHashString (IUrl arg)
		{
			return CreateHashString (ComputeHashBytes (arg));
		}

		public static byte[] ComputeHashBytes (string arg)
		{
			// Text is hashed as its UTF-8 bytes, so equal strings always give equal digests.
			var bytes = new UTF8Encoding ().GetBytes (arg);
			return ComputeHashBytes (bytes);
		}

		public static string CreateHashString (byte[] arg)
		{
			// A 16-byte MD5 digest becomes 24 Base64 characters, ending in "==".
			return Convert.ToBase64String (arg);
		}
	}
}
