using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace SollaVik
{
    /// <summary>
    /// Fluent builder over one GameObject. Every setter returns this so calls chain. The
    /// parameterless constructor creates a new empty object in the active scene.
    /// </summary>
    public class GOAssembler
    {
        private GameObject current;

        public GOAssembler()
        {
            current = new GameObject();
        }

        public GOAssembler(GameObject go)
        {
            current = go;
        }

        public static GOAssembler Create()
        {
            return new GOAssembler();
        }

        public static GOAssembler Modify(GameObject go)
        {
            return new GOAssembler(go);
        }

        public static GOAssembler Instantiate(GameObject prefab)
        {
            return new GOAssembler(UnityEngine.Object.Instantiate(prefab));
        }

        public GameObject gameObject
        {
            get
            {
                return current;
            }
        }

        public Transform transform
        {
            get
            {
                return current.transform;
            }
        }
        
        public GOAssembler SetName(string name)
        {
            current.name = name;
            return this;
        }

        public GOAssembler SetLayer(string name)
        {
            current.layer = LayerMask.NameToLayer(name);
            return this;
        }

        /// <summary>
        /// worldPositionStays defaults to true, so the world pose is kept and the local values
        /// change.
        /// </summary>
        public GOAssembler SetParent(Transform parent, bool worldPositionStays = true)
        {
            current.transform.SetParent(parent, worldPositionStays);
            return this;
        }

        /// <summary>
        /// SetActive state of GO.
        /// </summary>
        /// <param name="active">Whether to show or hide GO.</param>
        public GOAssembler SetActive(bool active)
        {
            current.SetActive(active);
            return this;
        }

        /// <summary>
        /// Sets the mesh.
        /// </summary>
        /// <returns>The mesh.</returns>
        /// <param name="mesh">Mesh.</param>
        public GOAssembler SetMesh(Mesh mesh)
        {
            // Reuses an existing MeshFilter or adds one, so calling this again replaces the mesh
            // instead of stacking components.
            GetAddComponent<MeshFilter>().sharedMesh = mesh;
            return this;
        }

        /// <summary>
        /// Sets the Material to use on the attached MeshRenderer
        /// </summary>
        public GOAssembler SetMaterial(Material mat, bool receiveShadows = true, 
                ShadowCastingMode castShadow = ShadowCastingMode.On)
        {
            // Uses sharedMaterial so no per-object material copy is made. Edits to the material
            // show on every user of it.
            var rend = GetAddComponent<MeshRenderer>();
            rend.sharedMaterial = mat;
            rend.receiveShadows = receiveShadows;
            rend.shadowCastingMode = castShadow;

            return this;
        }
        
        /// <summary>
        /// Sets the scale of the GO.
        /// </summary>
        public GOAssembler SetScale(Vector3 scale)
        {
            current.transform.localScale = scale;
            return this;
        }
        
        /// <summary>
        /// Sets the position of the GO.
        /// </summary>
        public GOAssembler SetPosition(Vector3 position, bool local = false)
        {
            if(local) 
            {
                current.transform.localPosition = position;
            } 
            else 
            {
                current.transform.position = position;
            }
            return this;
        }

        /// <summary>
        /// Sets the rotation.
        /// </summary>
        /// <returns>The rotation.</returns>
        /// <param name="rot">Rotation quaternion</param>
        /// <param name="local">If set to <c>true</c> local.</param>
        public GOAssembler SetRotation(Quaternion rot, bool local = false)
        {
            if(local) 
            {
                current.transform.localRotation = rot;
            }
            else 
            {
                current.transform.rotation = rot;
            }

            return this;
        }
        
        /// <summary>
        /// Sets the rotation.
        /// </summary>
        /// <returns>The rotation.</returns>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="z">The z coordinate.</param>
        /// <param name="local">If set to <c>true</c> local.</param>
        public GOAssembler SetRotation(float x, float y, float z, bool local = false)
        {
            return SetRotation(Quaternion.Euler(x, y, z), local);
        }
        
        /// <summary>
        /// Adds the component.
        /// </summary>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public GOAssembler AddComponent<T>(Action<T> callback = null) where T : Component
        {
            // Returns the builder, not the component. Use the callback to configure the new
            // component.
            T comp = current.AddComponent<T>();

            if(callback != null)
            {
                callback(comp);
            }

            return this;
        }
        
        /// <summary>
        /// Gets a component.
        /// </summary>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public GOAssembler GetComponent<T>(Action<T> callback = null) where T:Component
        {
            // The callback receives null when the component is missing.
            T comp = current.GetComponent<T>();

            if(callback != null)
            {
                callback(comp);
            }
            
            return this;
        }
        
        /// <summary>
        /// Removes a component.
        /// </summary>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public GOAssembler RemoveComponent<T>(Action<T> callback = null) where T : Component
        {
            T comp = current.GetComponent<T>();

            if(callback != null)
            {
                callback(comp);
            }

            // Unity destroys the component at the end of the frame, so it is still present for the
            // rest of this frame.
            UnityEngine.Object.Destroy(comp);

            return this;
        }

        public GameObject Duplicate()
        {
            // The copy is returned as a raw GameObject and is not wrapped in a new builder.
            return UnityEngine.Object.Instantiate(current);
        }

        /// <summary>
        /// Sets a BoxCollider component.
        /// </summary>
        /// <param name="size">The size to use for the BoxCollider.</param>
        /// <param name="center">The center coordinates of the BoxCollider.</param>
        public GOAssembler SetBoxCollider(Vector3 size, Vector3 center = default(Vector3))
        {
            var col = GetAddComponent<BoxCollider>();

            col.size = size;
            col.center = center;

            return this;
        }

        public GOAssembler HideInHierarchy(bool hide = true)
        {
            // Overwrites all other hide flags instead of combining with them.
            current.hideFlags = hide ? HideFlags.HideInHierarchy : HideFlags.None;
            return this;
        }
        
        /// <summary>
        /// Destroys the GO.
        /// </summary>
        public void Dispose()
        {
            UnityEngine.Object.Destroy(current);

            // The builder is unusable after this, because every member dereferences current.
            current = null;
        }

        private T GetAddComponent<T>() where T:Component
        {
            T comp = current.GetComponent<T>();

            if(comp == null) 
            {
                comp = current.AddComponent<T>();
            }

            return comp;
        }
    }
}
