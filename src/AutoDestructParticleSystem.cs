/*
 * Spawns particle prefabs from Resources and makes them remove themselves once finished. Both
 * Generate overloads instantiate the prefab and add this component if the prefab lacks it. Once
 * enabled, the component polls every half second and destroys its GameObject when the particle
 * system and all its children are no longer alive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof (ParticleSystem))]
public class AutoDestructParticleSystem : MonoBehaviour
{
    public static ParticleSystem Generate(
        string particlepath,
        Vector3 positionInWorld
    )
    {
        GameObject particleInstance = UnityEngine.Object.Instantiate(Resources.Load(particlepath)) as GameObject;
        particleInstance.transform.localScale = Vector3.one;
        particleInstance.transform.localRotation = Quaternion.identity;
        particleInstance.transform.position = positionInWorld;
        AutoDestructParticleSystem autoDestruct = particleInstance.GetComponent<AutoDestructParticleSystem>();
        if (autoDestruct == null)
        {
            particleInstance.AddComponent<AutoDestructParticleSystem>();
        }
        return particleInstance.GetComponent<ParticleSystem>();
    }

    public static void Generate(
        GameObject parent,
        string particlepath,
        bool justoneInGameobject = true)
    {
        if (justoneInGameobject)
        {
            // DetachChildren unparents every existing child, particle or not, without destroying
            // it, leaving the new instance as the parent's only child.
            parent.transform.DetachChildren();
        }
        GameObject particleInstance = UnityEngine.Object.Instantiate(Resources.Load(particlepath)) as GameObject;
        particleInstance.transform.parent = parent.transform;
        particleInstance.transform.localScale = Vector3.one;
        particleInstance.transform.localRotation = Quaternion.identity;
        particleInstance.transform.localPosition = Vector3.zero;
        // Copies the parent's layer, so layer-based culling treats the effect like its parent.
        particleInstance.layer = parent.layer;
        AutoDestructParticleSystem autoDestruct = particleInstance.GetComponent<AutoDestructParticleSystem>();
        if (!autoDestruct)
        {
            particleInstance.AddComponent<AutoDestructParticleSystem>();
        }
    }

    void OnEnable()
    {
        StartCoroutine("CheckIfAlive");
    }

    IEnumerator CheckIfAlive()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            if (!particleSystem.IsAlive(true))
            {
                GameObject.Destroy(gameObject);
            }
        }
    }
}
