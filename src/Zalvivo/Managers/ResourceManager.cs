/*
 * Loads Unity assets from Resources subfolders and keeps meshes, materials and sprites in per-type
 * caches of instantiated copies. A lookup matches the bare file name. On a miss it loads the
 * asset, keeps a copy under that name, unloads the loaded original and returns the copy. Levels,
 * data files and prefabs are loaded directly on each call, with no caching.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;

using Zalvivo.Interfaces;

namespace Zalvivo.Managers
{
	public class ResourceCache<T> where T : UnityEngine.Object
	{		
		private List<T> cache;
		private string resFolder;

		public ResourceCache(string folder)
		{
			this.resFolder = folder;
			this.cache = new List<T>(10);
		}
		
		
		public T Get(string path)
		{
			// Example: Get("UI/Bolt") on the sprite cache loads Sprites/UI/Bolt but searches for
			// an entry named Bolt, so the folder is not part of the match.
			string fileName = Path.GetFileNameWithoutExtension(resFolder + path);
			for (int i = 0; i < this.cache.Count; i++)
			{
				if (this.cache[i].name == fileName)
				{
					return this.cache[i];
				}
			}

			//Load from disk.
			T resource = Resources.Load<T>(resFolder + path) ;
			if (resource != null)
			{
				// Callers receive this copy. It is named after the file so that later lookups and
				// Remove find it.
				T instance = Object.Instantiate<T>(resource);
				instance.name = fileName;
				cache.Add(instance);				
				Resources.UnloadAsset(resource);
				return cache[cache.Count - 1];
			}
			
			// Returns null when nothing loads. Nothing is cached in that case, so each later call
			// tries loading again.
			return default(T);			
		}

		public void Remove(string name)
		{
		    // Only the first match from the end is destroyed and removed. A name that is not
		    // cached does nothing.
		    for (int i = cache.Count-1; i >= 0; i--)
			{
				if (cache[i].name == name)
				{
					Object.Destroy(cache[i]);
					cache[i] = null;
					cache.RemoveAt(i);
					return;
				}
			}
		}	
	}
	
	public static class ResourceManager
	{		
		/// <summary>
		/// These static caches live for the whole run, and each one prefixes its folder to every
		/// path passed in.
		/// </summary>
		private static ResourceCache<Mesh> meshCache = new ResourceCache<Mesh>("Meshes/");
		private static ResourceCache<Material> materialCache = new ResourceCache<Material>("Materials/");
		private static ResourceCache<Sprite> spriteCache = new ResourceCache<Sprite>("Sprites/");


		public static Material LoadMaterial(string name)
		{
			return materialCache.Get(name);
		}

		public static Mesh LoadMesh(string name)
		{
			return meshCache.Get(name);
		}
		
		public static Sprite LoadSprite(string name)
		{
			return spriteCache.Get(name);
		}

		public static void UnloadSprite(ref Sprite sprite)
		{
			spriteCache.Remove(sprite.name);
		}
		
		////Levels
		public static TextAsset LoadLevel(string name)
		{
			return Resources.Load<TextAsset>("Levels/" + name);
		}
		
		public static TextAsset[] GetLevels()
		{
			return Resources.LoadAll<TextAsset>("Levels/");
		}
		
		////Data
		public static TextAsset LoadData(string name)
		{
			return Resources.Load<TextAsset>("Data/" + name);
		}
		
		public static void UnloadTextAsset(TextAsset level)
		{
			Resources.UnloadAsset(level);
		}
		
		///Prefabs
		/// <summary>
		/// The engine unloads no game object one by one, so the prefab goes with the other unused
		/// assets once nothing references it.
		/// </summary>
		public static void UnloadPrefab(GameObject instance)
		{			
			Resources.UnloadUnusedAssets();
		}
		
		public static GameObject LoadPrefab(string name)
		{		
			return Resources.Load<GameObject>("Prefabs/" + name);
		}

		public static void UnloadUnused()
		{
			Resources.UnloadUnusedAssets();
		}
	}
}
