// Stand-in for the Amplify Occlusion render effect: the renderer is not rebuilt, so it is only a
// component that can be turned off.
using UnityEngine;

public class AmplifyOcclusionEffect : MonoBehaviour
{
}
