/*
 * Caches PlayerPrefs values per type in memory, so reads hit storage only once per key and writes
 * stay in memory until flushed. Each CachedAccessor subclass supplies the storage read and write
 * for one value type, and the base class keeps the dictionary. CachedPlayerPrefs is a static front
 * over four shared accessors, with bools kept in the int cache as 1 or 0. Nothing reaches
 * PlayerPrefs until Flush runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelmeVex.Helpers
{
	public abstract class CachedAccessor<T>
	{
		protected abstract T GetFromStorage(string key, T defaultValue);
		protected abstract void SetToStorage(string key, T value);
		
		private Dictionary<string, T> Cache = new Dictionary<string, T>();
		
		protected CachedAccessor() {}
		
		/// <summary>
		/// The default passed on the first read of a key is what gets cached, so GetInt("x", 5) on
		/// an absent key caches 5 and a later GetInt("x", 7) still returns 5.
		/// </summary>
		public T Get(string key, T defaultValue)
		{
			if (!Cache.ContainsKey(key))
			{
				Cache.Add(key, GetFromStorage(key, defaultValue));
			}
			return Cache[key];
		}
		
		public void Set(string key, T value)
		{
			// Writes only the cache, and a later Get returns this value without touching storage.
			Cache[key] = value;
		}
		
		public void Flush()
		{
			// Every cached entry is written back, including keys that were only read, so defaults
			// for absent keys become stored values after a flush.
			foreach (KeyValuePair<string, T> pair in Cache)
			{
				SetToStorage(pair.Key, pair.Value);
			}
		}
	}
	
	public class IntCachedAccessor : CachedAccessor<int>
	{
		public IntCachedAccessor() :
			base() {}
		
		protected override int GetFromStorage(string key, int defaultValue)
		{
			return PlayerPrefs.GetInt(key, defaultValue);
		}

		protected override void SetToStorage(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
		}
	}
	
	public class FloatCachedAccessor : CachedAccessor<float>
	{
		public FloatCachedAccessor() :
			base() {}
		
		protected override float GetFromStorage(string key, float defaultValue)
		{
			return PlayerPrefs.GetFloat(key, defaultValue);
		}

		protected override void SetToStorage(string key, float value)
		{
			PlayerPrefs.SetFloat(key, value);
		}
	}
	
	public class StringCachedAccessor : CachedAccessor<string>
	{
		public StringCachedAccessor() :
			base() {}
		
		protected override string GetFromStorage(string key, string defaultValue)
		{
			return PlayerPrefs.GetString(key, defaultValue);
		}

		protected override void SetToStorage(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
		}
	}
	
	public class LongCachedAccessor : CachedAccessor<long>
	{
		public LongCachedAccessor() :
			base() {}
		
		// Unity does not support long as a data type for PlayerPrefs, thus is stored as a string.
		protected override long GetFromStorage(string key, long defaultValue)
		{
			string longValue = PlayerPrefs.GetString(key, null);
			
			long result;
			// A stored string that is empty or not a valid Int64 yields defaultValue, and the next
			// Flush overwrites that string with the default.
			if (!String.IsNullOrEmpty(longValue) && Int64.TryParse(longValue, out result))
			{
				return result;
			}
			
			return defaultValue;
		}

		protected override void SetToStorage(string key, long value)
		{
			PlayerPrefs.SetString(key, value.ToString());
		}
	}
	
	public class CachedPlayerPrefs
	{
		/// <summary>
		/// The caches are separate, so the same key name used through GetInt and GetString refers
		/// to two different cached entries.
		/// </summary>
		private static IntCachedAccessor IntCache = new IntCachedAccessor();
		private static FloatCachedAccessor FloatCache = new FloatCachedAccessor();
		private static StringCachedAccessor StringCache = new StringCachedAccessor();
		private static LongCachedAccessor LongCache = new LongCachedAccessor();
		
		// Bool
		public static bool GetBool(string key, bool defaultValue = false)
		{
			// Only a stored 1 reads as true, so a value of 2 set through SetInt reads back as
			// false. SetBool and GetInt on the same key share one entry.
			return (IntCache.Get(key, defaultValue ? 1 : 0) == 1);
		}
		
		public static void SetBool(string key, bool value)
		{
			IntCache.Set(key, value ? 1 : 0);
		}
		
		// Integer
		public static int GetInt(string key, int defaultValue = 0)
		{
			return IntCache.Get(key, defaultValue);
		}
		
		public static void SetInt(string key, int value)
		{
			IntCache.Set(key, value);
		}
		
		// Float
		public static float GetFloat(string key, float defaultValue = 0.0f)
		{
			return FloatCache.Get(key, defaultValue);
		}
		
		public static void SetFloat(string key, float value)
		{
			FloatCache.Set(key, value);
		}
		
		// String
		public static string GetString(string key, string defaultValue = null)
		{
			return StringCache.Get(key, defaultValue);
		}

		public static void SetString(string key, string value)
		{
			StringCache.Set(key, value);
		}
		
		// Long
		public static long GetLong(string key, long defaultValue = 0L)
		{
			return LongCache.Get(key, defaultValue);
		}
		
		public static void SetLong(string key, long value)
		{
			LongCache.Set(key, value);
		}
		
		public static void Flush()
		{
			IntCache.Flush();	
			StringCache.Flush();
			FloatCache.Flush();
			LongCache.Flush();
		}
	}
}
