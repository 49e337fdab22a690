// A stand-in for Unity's networking (UNet), written for this project: one process is the network host,
// the server and the local client at once, so a command simply runs and a synced value is a plain field.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
    }

    public struct NetworkInstanceId
    {
        public NetworkInstanceId(uint value)
        {
            Value = value;
        }

        public uint Value { get; }

        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) => a.Value == b.Value;
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) => a.Value != b.Value;
        public override bool Equals(object other) => other is NetworkInstanceId id && id == this;
        public override int GetHashCode() => (int)Value;
        public override string ToString() => Value.ToString();
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isServer => true;
        public bool isLocalPlayer => gameObject.isLocalPlayer;
        public bool hasAuthority => gameObject.hasAuthority;
        public NetworkInstanceId netId => gameObject.netId;
    }

    public class NetworkManager : MonoBehaviour
    {
        public int networkPort = 7777;
    }

    public static class NetworkServer
    {
        // The host, as the server, holds authority over what it spawns
        public static void Spawn(GameObject obj)
        {
            obj.netId = new NetworkInstanceId(++Host.lastNetId);
            obj.hasAuthority = true;
        }

        // Authority goes to the player's client: here only the local player's is the host's own
        public static void SpawnWithClientAuthority(GameObject obj, GameObject player)
        {
            Spawn(obj);
            obj.hasAuthority = player.isLocalPlayer;
        }

        public static void Destroy(GameObject obj)
        {
            Object.Destroy(obj);
        }
    }

    // A list that tells its Callback of every change
    public class SyncListStruct<T> : IEnumerable<T> where T : struct
    {
        readonly List<T> items = new List<T>();

        public enum Operation
        {
            OP_ADD,
            OP_REMOVEAT,
            OP_SET
        }

        public delegate void SyncListChanged(Operation op, int itemIndex);

        public SyncListChanged Callback;

        public T this[int index]
        {
            get => items[index];
            set
            {
                items[index] = value;
                Callback?.Invoke(Operation.OP_SET, index);
            }
        }

        public void Add(T item)
        {
            items.Add(item);
            Callback?.Invoke(Operation.OP_ADD, items.Count - 1);
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
            Callback?.Invoke(Operation.OP_REMOVEAT, index);
        }

        public int IndexOf(T item) => items.IndexOf(item);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}
