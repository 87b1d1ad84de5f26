// Replacement for iTween (tween library): RotateTo, the one call the game makes, handed on to the HOTween replacement.
using Holoville.HOTween;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>Rotates the object's world rotation to the Euler angles over the time, the shorter way round on each axis.</summary>
    public static void RotateTo(GameObject target, Vector3 rotation, float time)
    {
        TweenParms parms = new TweenParms().Prop("rotation", rotation);
        HOTween.To(target.transform, time, parms).m_external = true;
    }
}
