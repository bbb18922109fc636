/*
 * Empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;

namespace Framework.Tools
{
    public class ShowRayastTargetRect : MonoBehaviour
    {
    }
}
