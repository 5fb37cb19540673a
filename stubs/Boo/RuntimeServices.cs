// Stand-in for Boo's runtime helpers (Boo.Lang, Boo.Lang.Runtime), which the UnityScript compiler
// calls from the scripts it turned into C#.
using System;
using System.Reflection;

namespace Boo.Lang
{
	// the namespace is imported by scripts that use none of its types
	internal static class Namespace { }
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		// sets a property or field by name
		public static object SetProperty(object target, string name, object value)
		{
			Type t = target.GetType();
			PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
			if (p != null) p.SetValue(target, value);
			else t.GetField(name, BindingFlags.Instance | BindingFlags.Public).SetValue(target, value);
			return value;
		}

		// UnityScript's truth: null, false, zero and "" are false
		public static bool ToBool(object value)
		{
			if (value == null) return false;
			if (value is bool) return (bool)value;
			if (value is string) return ((string)value).Length > 0;
			if (value is IConvertible) return Convert.ToDouble(value) != 0;
			return true;
		}

		public static bool EqualityOperator(object lhs, object rhs) { return Equals(lhs, rhs); }

		public static string op_Addition(string lhs, string rhs) { return lhs + rhs; }
		public static string op_Addition(string lhs, object rhs) { return lhs + rhs; }
		public static string op_Addition(object lhs, string rhs) { return lhs + rhs; }
	}
}
