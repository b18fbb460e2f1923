/*
 * Paints this mesh's material with UIManager's table colour on start.
 */
using UnityEngine;

public class Cube : MonoBehaviour
{
    private void Start()
    {
        GetComponent<MeshRenderer>().material.color = UIManager.Instance.TableColor();
    }
}
