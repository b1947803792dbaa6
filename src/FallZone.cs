/*
 * Component whose Start and Update are empty, so it adds no behavior of its own.
 */
using UnityEngine;

public class FallZone : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
