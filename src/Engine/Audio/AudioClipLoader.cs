/*
 * Loads audio clips through Unity Resources and caches them by file name. Get returns a cached
 * clip when there is one; otherwise it searches the registered directories in the order they were
 * added. Only non-null results are stored, so a clip that cannot be found is searched for again on
 * every call. Dispose empties both the cache and the directory list.
 */
using System;
using System.Collections.Generic;
using Engine.IO;
using UnityEngine;
namespace Engine.Audio
{
  public class AudioClipLoader : IAudioClipLoader, IDisposable
  {
    private List<string> mDirectories = new List<string>();
    private readonly Dictionary<string, AudioClip> mAudioClips = new Dictionary<string, AudioClip>();

    public bool AddDirectory( string thePath )
    {
      mDirectories.Add( thePath );
      return true;
    }

    public void ClearDirectories()
    {
      mDirectories.Clear();
    }

    public AudioClip Get( string theFileName )
    {
      AudioClip aAudioClip;
      if ( mAudioClips.TryGetValue( theFileName, out aAudioClip ) )
        return aAudioClip;

      aAudioClip = Allocate( theFileName );
      if ( aAudioClip != null )
        mAudioClips.Add( theFileName, aAudioClip );
      return aAudioClip;
    }

    private AudioClip Allocate( string theFileName )
    {
      // The first directory whose combined path loads a clip wins, and later directories are not
      // tried.
      foreach ( string aDirectory in mDirectories )
      {
        var aAudioClip = Resources.Load<AudioClip>( PathEx.Combine2Fs( aDirectory, theFileName ) );
        if ( aAudioClip == null )
          continue;
        return aAudioClip;
      }
      return null;
    }

    private bool Free( AudioClip theAudioClip )
    {
      if ( theAudioClip != null )
      {
        Resources.UnloadAsset( theAudioClip );
        return true;
      }
      return false;
    }

    public void Clear()
    {
      // This only forgets the cached references and does not unload the clips themselves.
      mAudioClips.Clear();
    }

    public void Dispose()
    {
      Clear();
      ClearDirectories();
    }
  }
}
