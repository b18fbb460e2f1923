/*
 * Component with Start and Update callbacks that perform no work.
 */
using UnityEngine;

public class UIExtraScore : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
        
    }
}
