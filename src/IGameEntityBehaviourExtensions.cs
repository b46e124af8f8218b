/*
 * Gets the GameObject behind an entity behaviour by casting it to MonoBehaviour; the cast throws
 * for any other implementer.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using Zalvivo.Interfaces;
using Zalvivo.Sim.Elements;
using Zalvivo.Behaviours.Entities;


public static class IGameEntityBehaviourExtensions {
    public static GameObject GetGameObject(this IGameEntityBehaviour geb)
    {
        return ((MonoBehaviour)geb).gameObject;
    }
}
