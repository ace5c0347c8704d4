/*
 * Empty marker component whose only effect is requiring a BoxCollider2D on its object.
 */
using UnityEngine;

/// <summary>
/// 侦测盒子（攻击、受击、接触性行为）
/// </summary>
namespace SYDENOR
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class Detector2D : MonoBehaviour
    {
    }
}
