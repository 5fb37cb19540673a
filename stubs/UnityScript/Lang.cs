// Stand-in for UnityScript's runtime library (UnityScript.Lang), which the UnityScript compiler
// calls from the scripts it turned into C#.
using System;
using System.Collections;

namespace UnityScript.Lang
{
	// UnityScript's growable array
	public class Array
	{
		ArrayList mItems = new ArrayList();

		public int Push(object value) { return mItems.Add(value) + 1; }

		public System.Array ToBuiltin(Type type) { return mItems.ToArray(type); }
	}

	public static class Extensions
	{
		public static int get_length(System.Array a) { return a.Length; }
		public static int get_length(string s) { return s.Length; }
	}

	// the lowering of UnityScript's "for (x in y)"
	public static class UnityRuntimeServices
	{
		public static IEnumerator GetEnumerator(object obj)
		{
			if (obj is IEnumerator) return (IEnumerator)obj;
			return ((IEnumerable)obj).GetEnumerator();
		}

		// writes a changed loop variable back into an array; the loops here only read
		public static void Update(IEnumerator e, object newValue) { }
	}

	public static class UnityBuiltins
	{
		public static int parseInt(string value) { return int.Parse(value); }
	}
}
