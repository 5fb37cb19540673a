/*
 * Plays one looping music track at a time. The track is looked up by id in ResourceMgr and held
 * with Retain/Release while in use. Play first stops the current track, then loads and starts the
 * new one in a coroutine.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ResourceMgr))]
public class Jukebox : MonoBehaviour {
	private static Jukebox cInst;
	private AssetResource mCurrent = null;
	private AudioSource mSrc;
	
	private void OnEnable()
	{
		cInst = this;
	}

	private void Start () 
	{
		DontDestroyOnLoad(this);
		mSrc = gameObject.AddComponent<AudioSource>();
		mSrc.loop = true;
	}
	
	public static Jukebox Inst
	{
		get
		{
			return cInst;
		}
	}
	
	public void Play(string id)
	{
		Stop();
		StartCoroutine (LoadAndPlay(id));
	}
		
	public void Stop()
	{
		// Cancelling coroutines keeps an earlier Play that is still loading from starting after a
		// later one. Releasing mCurrent balances the Retain made in LoadAndPlay.
		StopAllCoroutines();
		mSrc.Stop();
		mSrc.clip = null;
		if(mCurrent != null)
		{
			mCurrent.Release();
			mCurrent = null;
		}
	}
	
	private IEnumerator LoadAndPlay(string id)
	{		
		// Load resource
		mCurrent  = ResourceMgr.Inst.Find<AssetResource>(id);
		if(mCurrent == null)
		{
			yield break;
		}
		
		mCurrent.Retain();
		yield return mCurrent.PendingLoad;
		
		AudioClip clip = mCurrent.Asset as AudioClip;
		if(clip == null)
		{
			// Balances the Retain when the loaded asset is not an AudioClip.
			mCurrent.Release();
			mCurrent = null;
			yield break;
		}

		mSrc.clip = clip;
		mSrc.Play();
	}
}
