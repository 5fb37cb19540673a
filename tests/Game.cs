// Test helper: a fresh engine with the example's first scene, as the player builds it.
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
	// the persistent managers object, its registries built
	public static GameObject Managers()
	{
		Engine.Output = line => { };
		Player.Start(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lightcycle-none.save"), 0, false);
		// the first frame starts the managers; ResourceMgr's registry is then ready
		Engine.Step();
		return GameObject.Find("LCGame");
	}
}
