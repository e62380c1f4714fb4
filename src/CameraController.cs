/*
 * Keeps the camera at the offset from the player that it had at start.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public GameObject player; 
    private Vector3 offset;
    void Start()
    {
        offset = transform.position - player.transform.position;
    }
    /// <summary>
    /// LateUpdate runs after the player has moved in this frame's Update.
    /// </summary>
    void LateUpdate()
    {
        transform.position = player.transform.position + offset;
    }
}
