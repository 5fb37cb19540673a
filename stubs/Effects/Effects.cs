// Stand-ins for the third-party effects the game's objects carry (an image glow, a mirror
// reflection, an explosion): nothing is drawn; they hold what the game sets.
using UnityEngine;

public class GlowEffect : MonoBehaviour { }

public class MirrorReflection : MonoBehaviour { }

public class Detonator : MonoBehaviour
{
	public Color color = Color.white;
}
