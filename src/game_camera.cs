/*
 * Holds the player camera, which player.boot_scene creates as a child and assigns.
 */
using UnityEngine;

public class game_camera : MonoBehaviour
{
	public Camera CameraPlayer;
}
