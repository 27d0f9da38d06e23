/*
 * Component whose Start and Update bodies are empty, so it changes nothing.
 */
using Brimedor;
using UnityEngine;

public class UpdateLevelText : MonoBehaviour
{
    void Start()
    {}

    void Update()
    {}
}
