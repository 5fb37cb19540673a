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
	
	public bool IsLoaded {
		get { return false; }
	}
	
	public Coroutine PendingLoad {
		get { return null; }
	}
	
	public void Retain()
	{
	}
	
	public void Release()
	{
	}
}

public class LevelResource : Resource
{
	public void GotoLevel(bool additive)
	{
	}
	
	public Coroutine AddToLevel(bool async)
	{
		return null;
	}
}

public class AssetResource : Resource
{
	public Object Asset {
		get { return null; }
	}
	
	public GameObject AssetAsGameObject {
		get { return Asset as GameObject; }
	}
}

public class ResourceMgr : MonoBehaviour
{
	private static ResourceMgr cInst = null;
	public static ResourceMgr Inst {
		get { return cInst; }
	}
	
	public PublishData publishData;
	
	public bool HasStack {
		get { return false; }
	}
	
	public T Find<T>(string id) where T : Resource
	{
		return null;
	}
	
	public AssetResource Load(string id)
	{
		return null;
	}
	
	public void PushStack()
	{
	}
	
	public void PopStack()
	{
	}
	
	public Resource PushResource(string id)
	{
		return null;
	}
	
	public Resource PushResource(Resource resource)
	{
		return resource;
	}
	
	private void OnEnable()
	{
		cInst = this;
	}
}
