/*
 * Exposes a fixed version value and a dependency check that always returns true.
 */
using System;
using UnityEngine;

namespace Alsanex.UnityLib
{
	public class FingerGesturesVersion
	{
		public static bool CheckDependencies() {
			return true;
		}

		public static readonly Version Version = new Version(1,0,0);
	}
}
