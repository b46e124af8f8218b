/*
 * Creates, on Awake, a child named Excludes that is hidden in the hierarchy and exposes its
 * Transform through ExcludesParent.
 */
using UnityEngine;
using SollaVik;

namespace Zalvivo.Helpers
{
    public class TilePainter : MonoBehaviour
    {
        Transform excludesParent;

        void Awake()
        {
            excludesParent = GOAssembler.Create()
                .SetParent(transform)
                .SetName("Excludes")
                .HideInHierarchy()
                .transform;
        }

        public Transform ExcludesParent 
        {
            get 
            {
                return excludesParent;
            }
        }
    }
}
