/*
 * An empty component; player.boot_scene attaches it as app's screenshootRef.
 */
using UnityEngine;

public class game_screenshoot : MonoBehaviour
{
}
