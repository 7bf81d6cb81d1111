// Stand-in for the Antilatency SDK's device-network and storage types (Antilatency.DeviceNetwork, Antilatency.StorageClient,
// Antilatency.InterfaceContract): a network with no Antilatency node on it.
using System;

namespace Antilatency.DeviceNetwork
{
    public struct NodeHandle
    {
    }

    public interface INetwork
    {
        string nodeGetStringProperty(NodeHandle node, string key);
    }
}

namespace Antilatency.StorageClient
{
    public interface IStorage : IDisposable
    {
        string read(string group, string key);
    }
}

namespace Antilatency.InterfaceContract
{
    public struct Bool
    {
    }
}
