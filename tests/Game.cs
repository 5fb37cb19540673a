// Test helper: a fresh engine with the example's first scene, as the player builds it.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
	// what the game printed since the last Start
	public static List<string> Output = new List<string>();

	// the portal's storage file of the tests
	public static readonly string Save = Path.Combine(Path.GetTempPath(), "lightcycle-test.save");

	// a first start, as a user makes it: a fresh process with no saved data
	public static void Start(bool demo, int seed = 0)
	{
		File.Delete(Save);
		Restart(demo, seed);
	}

	// a start that finds what the last one stored
	public static void Restart(bool demo, int seed = 0)
	{
		typeof(MainMenuFX).GetField("firstTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		Output = new List<string>();
		Engine.Output = Output.Add;
		Player.Start(Save, seed, demo);
	}

	// runs the example's commands
	public static void Run(params string[] commands)
	{
		foreach (string command in commands) Player.Command(command);
	}

	// from a first start through the menus into UrbanEasy, past the pan-over and the countdown, with
	// the README's clicks: a seed rides here as it does there
	public static void Race(bool demo, int seed = 0)
	{
		Start(demo, seed);
		Run("wait 6", "click Btn_Play", "click Btn_Go", "click Btn_Next");
		if (!demo) Run("click Btn_Simulation");
		Run("click Btn_Go", "wait 4", "key Space", "wait 7");
	}

	// a rider's hands for one frame: the throttle up to a speed, and the arrow that turns the cycle
	// towards the middle of the track ahead
	public static void Steer(float speed)
	{
		Transform cycle = CycleStatus.Inst.transform;
		FlowFieldSensor flow = cycle.GetComponent<FlowFieldSensor>();
		Vector3 ahead = flow.direction + 2 * (flow.smoothedParam.v - 0.5f) * Vector3.Cross(flow.direction, Vector3.up);
		float turn = Vector3.Cross(cycle.forward, ahead.normalized).y;
		Engine.SetKey(KeyCode.UpArrow, CycleStatus.Inst.Actuator.output.speed < speed);
		Engine.SetKey(KeyCode.RightArrow, turn > 0.3f);
		Engine.SetKey(KeyCode.LeftArrow, turn < -0.3f);
	}

	// rides until the race is over or the frames have run, then lets go of the keys
	public static void Ride(float speed, int frames)
	{
		for (int i = 0; i < frames && CycleStatus.Inst && !TrackMgr.Inst.HasWon; i++)
		{
			Steer(speed);
			Engine.Step();
		}
		Run("release UpArrow", "release LeftArrow", "release RightArrow");
	}

	// what the last frame drew under that content, or null
	public static GUI.Entry Drawn(string content)
	{
		return GUI.Screen.Find(e => e.content == content);
	}

	// the persistent managers object, its registries built
	public static GameObject Managers()
	{
		Output = new List<string>();
		Engine.Output = Output.Add;
		Player.Start(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lightcycle-none.save"), 0, false);
		// the first frame starts the managers; ResourceMgr's registry is then ready
		Engine.Step();
		return GameObject.Find("LCGame");
	}
}
