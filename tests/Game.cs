// Test helper: a fresh engine with the example's first scene, as the player builds it.
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
	// the persistent managers object, its registries built
	public static GameObject Managers()
	{
		Engine.Reset();
		Engine.Output = line => { };
		Scenes.Register(false);
		Engine.LoadFirstLevel(Scenes.First);
		GameObject root = GameObject.Find("LCGame");
		root.SendMessage("OnResourcesReady");
		return root;
	}
}
