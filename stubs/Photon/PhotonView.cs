// Stand-in for Photon PUN's PhotonView, PhotonMessageInfo, PhotonStream, PhotonTargets and the PunRPC attribute.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Identifies a networked object by viewID. A scene view is given its id by the scene builder (ownerId 0, owned by
/// the master client); PhotonNetwork.Instantiate gives ids actor * 1000 + n and the owner's actor number.
/// </summary>
public class PhotonView : Photon.MonoBehaviour
{
    [SerializeField] private int _viewId;
    [SerializeField] private int _ownerId;

    public int viewID
    {
        get { return _viewId; }
        set { _viewId = value; }
    }

    public int ownerId
    {
        get { return _ownerId; }
        set { _ownerId = value; }
    }

    public bool isMine
    {
        get { return _ownerId == 0 ? PhotonNetwork.isMasterClient : _ownerId == PhotonNetwork.LocalActor; }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.SendRpc(this, methodName, target == PhotonTargets.All, null, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        PhotonNetwork.SendRpc(this, methodName, false, targetPlayer, parameters);
    }
}

public enum PhotonTargets
{
    All,
    Others
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public struct PhotonMessageInfo
{
    internal PhotonMessageInfo(PhotonPlayer sender, PhotonView view)
    {
        this.sender = sender;
        photonView = view;
    }

    public PhotonPlayer sender { get; private set; }
    public PhotonView photonView { get; private set; }
}

/// <summary>The values one OnPhotonSerializeView writes, read back in the same order on the other clients.</summary>
public class PhotonStream
{
    private readonly List<object> _values;
    private int _next;

    internal PhotonStream(bool write, object[] values)
    {
        isWriting = write;
        _values = new List<object>(values ?? new object[0]);
    }

    public bool isWriting { get; private set; }

    public void SendNext(object obj)
    {
        _values.Add(obj);
    }

    public object ReceiveNext()
    {
        return _values[_next++];
    }

    internal object[] ToArray()
    {
        return _values.ToArray();
    }
}
