// Stand-in for the UnityEditor namespace (Unity editor API): runtime files import it but use no member.
using System;

namespace UnityEditor
{
	// Holder so that `using UnityEditor;` resolves.
	public static class EditorApplication
	{
	}
}
