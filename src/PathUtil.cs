using System.IO;
using UnityEngine;

public static class PathUtil
{
	// a file:// URL of a file under the game's data folder
	public static string ToURL(string path)
	{
		return "file://" + Path.GetFullPath(Path.Combine(Application.dataPath, path));
	}
}
