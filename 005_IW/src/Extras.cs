/*
 * Builds an OnModsInit hook that runs the original, then calls the loader only the first time,
 * logging any exception.
 */
using System;
using UnityEngine;

	static class Extras
	{
		private static bool _initialized;
		public static On.RainWorld.hook_OnModsInit WrapInit(Action<RainWorld> loadResources)
		{
			return (orig, self) =>
			{
				orig(self);
				try
				{
					if (!_initialized)
					{
						_initialized = true;
						loadResources(self);
					}
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
				}
			};
		}
	}
