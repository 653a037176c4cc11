// Stand-in for the AmplifyColor image-effect package: the effect and volume bases only keep which colour volumes the camera is in; nothing is graded or drawn.
using System.Collections.Generic;
using UnityEngine;

public class AmplifyColorBase : MonoBehaviour
{
    public bool UseVolumes = false;
    public LayerMask VolumeCollisionMask;
    readonly List<AmplifyColorVolumeBase> enteredVolumes = new List<AmplifyColorVolumeBase>();

    public void EnterVolume(AmplifyColorVolumeBase volume)
    {
        if (volume != null && !enteredVolumes.Contains(volume)) enteredVolumes.Add(volume);
    }

    public void ExitVolume(AmplifyColorVolumeBase volume)
    {
        enteredVolumes.Remove(volume);
    }
}

public class AmplifyColorVolumeBase : MonoBehaviour { }
