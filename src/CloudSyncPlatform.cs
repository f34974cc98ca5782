/*
 * Base class for cloud save backends. Subclasses implement save, load and delete by file name and
 * report loaded data or conflicts through ICallbacks. They record a sync time per file, which
 * callers read back with GetLastSyncDate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;
using PelnoNor.Utils;
using PelnoNor.PlainQuery;

using GarleViaQuery = PelnoNor.PlainQuery.Query;

/// <summary>
/// A component to manage a cloud save on a third party network (Game Center, G+, etc.)
/// </summary>
public abstract class CloudSyncPlatform
{
	public interface ICallbacks
	{
		void OnDataLoaded(byte[] bytes);
		/// <summary>
		/// Takes both byte versions and returns one byte array.
		/// </summary>
		byte[] OnDataLoadedWithConflict(byte[] current, byte[] existing);
	}

	protected readonly ICallbacks Callbacks;

    private readonly Dictionary<string, DateTime> _lastSyncDates = new Dictionary<string, DateTime>();

	public abstract void SaveGameState(String fileName, byte[] bytes);
	public abstract void LoadSavedGame(String fileName);
	public abstract void DeleteSavedGame(String fileName);

    protected CloudSyncPlatform(ICallbacks callbacks)
    {
		Callbacks = callbacks;
    }

    protected void RegisterLastSyncDate(String fileName, DateTime lastSyncDate)
    {
        // A null name is ignored, because Dictionary keys cannot be null.
        if (fileName != null)
        {
            _lastSyncDates[fileName] = lastSyncDate;
        }
    }

    public DateTime? GetLastSyncDate(String fileName)
    {
        DateTime value;
        // Returns null when no sync has been recorded for that name.
        return _lastSyncDates.TryGetValue(fileName, out value) ? value : (DateTime?)null;
    }
}
