using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//
// A registry of loadable resources by id: the levels of the streamed players and the assets of
// the asset bundles, with a stack of levels that hold what a track has pushed.
//

public class Resource
{
	public string id;
	
	protected int mUsers = 0;
	protected bool mLoaded = false;
	protected Coroutine mLoading = null;
	
	public bool IsLoaded {
		get { return mLoaded; }
	}
	
	// something to yield on until the resource has loaded
	public Coroutine PendingLoad {
		get { return mLoading; }
	}
	
	// the first user starts the load
	public void Retain()
	{
		if (mUsers++ == 0 && !mLoaded && mLoading == null) {
			mLoading = ResourceMgr.Inst.StartCoroutine(Load());
		}
	}
	
	// the last user unloads it
	public void Release()
	{
		if (mUsers > 0 && --mUsers == 0) {
			Unload();
		}
	}
	
	protected virtual IEnumerator Load()
	{
		mLoaded = true;
		yield break;
	}
	
	protected virtual void Unload()
	{
	}
}

// a level of a streamed player file
public class LevelResource : Resource
{
	public string path;
	private AssetBundle mPlayer;
	
	protected override IEnumerator Load()
	{
		WWW www = new WWW(PathUtil.ToURL(path));
		yield return www;
		if (www.error != null) {
			Debug.LogWarning("Level " + id + ": " + www.error);
		}
		mPlayer = www.assetBundle;
		mLoaded = true;
		mLoading = null;
	}
	
	protected override void Unload()
	{
		if (mPlayer != null) {
			mPlayer.Unload(false);
			mPlayer = null;
		}
		mLoaded = false;
	}
	
	public void GotoLevel(bool additive)
	{
		if (additive) {
			Application.LoadLevelAdditive(id);
		} else {
			Application.LoadLevel(id);
		}
	}
	
	public Coroutine AddToLevel(bool async)
	{
		if (!async) {
			Application.LoadLevelAdditive(id);
			return null;
		}
		return ResourceMgr.Inst.StartCoroutine(WaitFor(Application.LoadLevelAdditiveAsync(id)));
	}
	
	private IEnumerator WaitFor(AsyncOperation op)
	{
		yield return op;
	}
}

// an asset bundle, or an asset that came in one
public class AssetResource : Resource
{
	private Object mAsset;
	private AssetBundle mBundle;
	
	public Object Asset {
		get { return mAsset; }
	}
	
	public GameObject AssetAsGameObject {
		get { return mAsset as GameObject; }
	}
	
	public AssetResource(string id, Object asset)
	{
		this.id = id;
		mAsset = asset;
		mLoaded = asset != null;
	}
	
	protected override IEnumerator Load()
	{
		WWW www = new WWW(PathUtil.ToURL(id));
		yield return www;
		mBundle = www.assetBundle;
		if (mBundle == null) {
			Debug.LogWarning("Asset bundle " + id + ": " + www.error);
		} else {
			mAsset = mBundle.mainAsset;
			// each asset of the bundle can be found under its own name
			foreach (Object asset in mBundle.LoadAll()) {
				ResourceMgr.Inst.Register(new AssetResource(asset.name, asset));
			}
		}
		mLoaded = true;
		mLoading = null;
	}
	
	protected override void Unload()
	{
		if (mBundle != null) {
			mBundle.Unload(false);
			mBundle = null;
			mAsset = null;
			mLoaded = false;
		}
	}
}

public class ResourceMgr : MonoBehaviour
{
	private static ResourceMgr cInst = null;
	public static ResourceMgr Inst {
		get { return cInst; }
	}
	
	public PublishData publishData;
	
	private Dictionary<string, Resource> mRegistry = new Dictionary<string, Resource>();
	private List<List<Resource>> mStack = new List<List<Resource>>();
	
	public bool HasStack {
		get { return mStack.Count > 0; }
	}
	
	public void Register(Resource resource)
	{
		mRegistry[resource.id] = resource;
	}
	
	public T Find<T>(string id) where T : Resource
	{
		Resource resource;
		return mRegistry.TryGetValue(id, out resource) ? resource as T : null;
	}
	
	// the asset bundle of that id, retained and loading
	public AssetResource Load(string id)
	{
		AssetResource resource = Find<AssetResource>(id);
		if (resource == null) {
			resource = new AssetResource(id, null);
			Register(resource);
		}
		resource.Retain();
		return resource;
	}
	
	public void PushStack()
	{
		mStack.Add(new List<Resource>());
	}
	
	public void PopStack()
	{
		foreach (Resource resource in mStack[mStack.Count - 1]) {
			resource.Release();
		}
		mStack.RemoveAt(mStack.Count - 1);
	}
	
	public Resource PushResource(string id)
	{
		return PushResource(Find<Resource>(id));
	}
	
	// retained, loading and held by the top level of the stack
	public Resource PushResource(Resource resource)
	{
		resource.Retain();
		mStack[mStack.Count - 1].Add(resource);
		return resource;
	}
	
	private void OnEnable()
	{
		cInst = this;
	}
	
	private void Start()
	{
		// a level resource for each level of each streamed player
		foreach (PublishData.Player player in publishData.streamedPlayers) {
			foreach (PublishData.Level level in player.levels) {
				LevelResource resource = new LevelResource();
				resource.id = level.scene.name;
				resource.path = player.path;
				Register(resource);
			}
		}
		SendMessage("OnResourcesReady");
	}
}
