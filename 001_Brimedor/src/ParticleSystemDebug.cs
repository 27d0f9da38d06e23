using UnityEngine;

/// <summary>
/// Kills particles that have passed the x position of Block, clipping effects along that line.
/// </summary>
public class ParticleSystemDebug : MonoBehaviour
{
    public ParticleSystem[] Systems; //An array to store the different prefab's particle systems
    public Transform Block; //The block gameObject for checking the particle's position

    private void LateUpdate()
    {
        foreach (var system in Systems) //Go through each particle system in the array
        {
            // A new buffer is allocated per system each frame, sized to its current live count.
            var parts = new ParticleSystem.Particle[system.particleCount]; //New Particle array with length of the total amount of particles from the current system
            system.GetParticles(parts); //Get all the individual particles from the current particle system 
            for (var index = 0; index < parts.Length; index++) //Go through all the current system's particles
            {
                var part = parts[index];
                if (part.position.x > Block.position.x) //If the particle position's x-coord is higher than the block's x-coord, then KILL!!!
                {
                    // A negative lifetime makes the system discard the particle when it is written
                    // back.
                    part.lifetime = -1;
                }
                parts[index] = part;
            }
            system.SetParticles(parts, parts.Length); //Sets the system's particles to ALL the currently alive particles
        }
    }

    /// <summary>
    /// Reset runs in the editor and fills Systems with every child particle system.
    /// </summary>
    private void Reset()
    {
        Systems = GetComponentsInChildren<ParticleSystem>();
    }
}
