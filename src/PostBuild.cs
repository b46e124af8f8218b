/*
 * Declares an empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;
using Zalvivo.Managers;

public class PostBuild : MonoBehaviour 
{
}
