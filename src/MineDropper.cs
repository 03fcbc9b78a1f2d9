/*
 * Holds a Transform reference assignable in the Inspector, with no behaviour.
 */
using UnityEngine;

public class MineDropper : MonoBehaviour
{
    [SerializeField]
    public Transform dropperTransform;
}
