/*
 * Binds an Antilatency Alt tracker to this object's transform, choosing the tracker by hardware
 * serial number. It also builds a placement from local storage. The overrides feed the AltTracking
 * base class, and Update copies the resulting pose onto the local position and rotation.
 */
using System.Linq;
// ReSharper disable once RedundantUsingDirective
using UnityEngine;
using Antilatency.DeviceNetwork;
using Antilatency.Alt.Tracking;
using Antilatency.SDK;
using Antilatency.StorageClient;

public class AltTrackingDirectNodeSerial : AltTracking {
    public string SensorSerialNumber;

    protected override NodeHandle GetAvailableTrackingNode()
    {
        var nativeNetwork = GetNativeNetwork();
        if (nativeNetwork == null)
            return new NodeHandle();
        using (var constructor = _trackingLibrary.createTrackingCotaskConstructor()) {
            // Keeps only supported nodes whose "sys/HardwareSerialNumber" property equals
            // SensorSerialNumber.
            var nodes = constructor.findSupportedNodes(nativeNetwork)
                                                .Where(v => nativeNetwork.nodeGetStringProperty(v, "sys/HardwareSerialNumber") == SensorSerialNumber)
                                                .ToArray();

            // The first match wins. With no match, or no native network, a default NodeHandle is
            // returned.
            return nodes.Length > 0 ? nodes[0] : new NodeHandle();
        }
    }

    protected override Pose GetPlacement() {
        var response = Pose.identity;
        // Reads key "placement" with fallback "default". Identity is returned when storage is
        // unavailable or the code is empty.
        using (var storage = Antilatency.SDK.StorageClient.GetLocalStorage()) {
            if (storage == null) {
                return response;
            }

            var placementCode = storage.read("placement", "default");

            if (string.IsNullOrEmpty(placementCode)) {
                Debug.LogError("Failed to get placement code");
            } else {
                response = _trackingLibrary.createPlacement(placementCode);
            }

            return response;
        }
    }

    protected override void Update() {
        base.Update();

        State trackingState;
        // If no tracking state is available, the transform keeps its previous pose.
        if (!GetTrackingState(out trackingState))
            return;

        transform.localPosition = trackingState.pose.position;
        transform.localRotation = trackingState.pose.rotation;
    }
}
