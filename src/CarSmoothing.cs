/*
 * Smooths the motion of a networked car: the owning client streams its transform through Photon,
 * and other clients ease toward the last received pose each frame instead of jumping to it. Easing
 * is skipped while the attached Player component is enabled.
 */
using BrireZo.DirtTrackin;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class CarSmoothing : MonoBehaviour
{
    private const float SMOOTHING_DELAY = 2.5f;
    private Player _playerInstance;
    private Vector3 _targetPosition;
    private Quaternion _targetRotation;

    // Use this for initialization
    private void Awake()
    {
        // A static setting, so it applies to every serialized view: 20 OnPhotonSerializeView calls
        // per second.
        PhotonNetwork.sendRateOnSerialize = 20;
    }

    public void OnEnable()
    {
        _targetPosition = transform.position;
        _playerInstance = GetComponent<Player>();
    }

    /// <summary>
    ///     Lerp toward the target position and rotation, unless the player is local
    /// </summary>
    public void Update()
    {
        if (_playerInstance.enabled)
        {
            return;
        }
        // The factor is the share of the remaining gap closed this frame: at 60 fps it is about
        // 0.0167 × 2.5 ≈ 0.042, so roughly 4%.
        transform.position = Vector3.Lerp(transform.position, _targetPosition, Time.deltaTime * SMOOTHING_DELAY);
        transform.rotation = Quaternion.Lerp(transform.rotation, _targetRotation, Time.deltaTime * SMOOTHING_DELAY);
    }

    /// <summary>
    ///     Send data
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
        }
        else
        {
            // The read order must match the write order above, position first and then rotation.
            _targetPosition = (Vector3) stream.ReceiveNext();
            _targetRotation = (Quaternion) stream.ReceiveNext();
        }
    }
}
