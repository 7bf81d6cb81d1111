// Stand-in for the Antilatency SDK's tracking library and Unity components (Antilatency.Alt.Tracking, Antilatency.SDK):
// no Antilatency hardware or service is found, so no node is ever tracked and no tracking state is reported.
using System;
using UnityEngine;
using Antilatency.DeviceNetwork;

namespace Antilatency.Alt.Tracking
{
    public struct State
    {
        public Pose pose;
    }

    public class TrackingCotaskConstructor : IDisposable
    {
        public NodeHandle[] findSupportedNodes(INetwork network)
        {
            // Always empty, whereas the SDK lists the tracker nodes on the network.
            return new NodeHandle[0];
        }

        public void Dispose()
        {
        }
    }

    public class Library
    {
        public static Library load()
        {
            return new Library();
        }

        public TrackingCotaskConstructor createTrackingCotaskConstructor()
        {
            return new TrackingCotaskConstructor();
        }

        public Pose createPlacement(string code)
        {
            throw new NotSupportedException("No Antilatency library here to decode placement codes");
        }
    }
}

namespace Antilatency.SDK
{
    public class AltEnvironment : MonoBehaviour
    {
    }

    public class DeviceNetwork : MonoBehaviour
    {
        private class Network : INetwork
        {
            public string nodeGetStringProperty(NodeHandle node, string key)
            {
                throw new ArgumentException("No such node");
            }
        }

        private INetwork nativeNetwork;

        public INetwork NativeNetwork { get { return nativeNetwork ??= new Network(); } }
    }

    public static class StorageClient
    {
        // No Antilatency storage service runs here.
        public static global::Antilatency.StorageClient.IStorage GetLocalStorage()
        {
            return null;
        }
    }

    public abstract class AltTracking : MonoBehaviour
    {
        public DeviceNetwork Network;
        public AltEnvironment Environment;

        protected global::Antilatency.Alt.Tracking.Library _trackingLibrary;

        protected abstract NodeHandle GetAvailableTrackingNode();

        protected abstract Pose GetPlacement();

        protected INetwork GetNativeNetwork()
        {
            return Network != null ? Network.NativeNetwork : null;
        }

        protected virtual void Awake()
        {
            _trackingLibrary = global::Antilatency.Alt.Tracking.Library.load();
        }

        // Looks for a node to track; with no Antilatency hardware none is found, so tracking never starts.
        protected virtual void Update()
        {
            if (GetNativeNetwork() != null)
                GetAvailableTrackingNode();
        }

        public bool GetTrackingState(out global::Antilatency.Alt.Tracking.State state)
        {
            state = default;
            return false;
        }
    }
}
