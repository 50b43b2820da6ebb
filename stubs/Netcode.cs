// Stand-in for Unity.Netcode: NetworkBehaviour and the RPC attributes; in one process an RPC is a plain call.
using System;

namespace Unity.Netcode
{
    public class NetworkBehaviour : UnityEngine.MonoBehaviour
    {
        public bool IsOwner;
    }

    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
    }

    public class ClientRpcAttribute : Attribute
    {
    }
}
