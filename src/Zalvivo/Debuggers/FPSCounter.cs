/*
 * Instantiates the development FPS counter prefab from Resources, then adds a GUILayer to the main
 * camera if the camera lacks one.
 */
using UnityEngine;

namespace Zalvivo.Debuggers
{
	public static class FPSCounter {

		public static void Add () {
            GameObject prefab = Resources.Load("DEV/FPSCounter") as GameObject;
            Object.Instantiate(prefab);

            if (Camera.main == null)
				return;

			if (Camera.main.gameObject.GetComponent<GUILayer>() == null)
				Camera.main.gameObject.AddComponent<GUILayer>();
		}
		
	}

}
