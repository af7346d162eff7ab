/*
 * Holds a public GameObject reference and does nothing else.
 */
using UnityEngine;

public class CloneComponents : MonoBehaviour
{
    public GameObject goTarget;
}
