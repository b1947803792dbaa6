// Stand-in for the AR device SDK (Vuforia): an AR session that finds the floor at once, without a camera.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Vuforia
{
    public class VuforiaRuntime
    {
        public enum InitState
        {
            NOT_INITIALIZED,
            INITIALIZED
        }

        public static VuforiaRuntime Instance { get; } = new VuforiaRuntime();

        public InitState InitializationState { get; private set; }

        public void InitVuforia()
        {
            InitializationState = InitState.INITIALIZED;
        }
    }

    public enum FusionProviderType
    {
        VUFORIA_VISION_ONLY
    }

    public static class VuforiaRuntimeUtilities
    {
        public static FusionProviderType GetActiveFusionProvider()
        {
            return FusionProviderType.VUFORIA_VISION_ONLY;
        }
    }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status
        {
            NO_POSE,
            LIMITED,
            DETECTED,
            TRACKED,
            EXTENDED_TRACKED
        }

        private readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

        public Status CurrentStatus { get; private set; }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            handlers.Add(handler);
        }

        /// <summary>
        /// The tracker's report of a new status; each handler is told of a change.
        /// </summary>
        public void OnTrackerUpdate(Status newStatus)
        {
            Status previous = CurrentStatus;
            CurrentStatus = newStatus;
            if (previous != newStatus)
            {
                foreach (var handler in handlers)
                {
                    handler.OnTrackableStateChanged(previous, newStatus);
                }
            }
        }
    }

    public class AnchorBehaviour : TrackableBehaviour
    {
    }

    public class BackgroundPlaneBehaviour : MonoBehaviour
    {
    }

    public class HitTestResult
    {
        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }
    }

    [Serializable]
    public class HitTestEvent : UnityEvent<HitTestResult>
    {
    }

    [Serializable]
    public class ContentPlacedEvent : UnityEvent<GameObject>
    {
    }

    public class PlaneFinderBehaviour : MonoBehaviour
    {
        public GameObject PlaneIndicator;
        public HitTestEvent OnInteractiveHitTest = new HitTestEvent();

        /// <summary>
        /// Every hit test finds the floor (the world's y = 0 plane, at its origin) and raises OnInteractiveHitTest.
        /// </summary>
        public void PerformHitTest(Vector2 screenPosition)
        {
            OnInteractiveHitTest.Invoke(new HitTestResult { Position = Vector3.zero, Rotation = Quaternion.identity });
        }
    }

    public class ContentPositioningBehaviour : MonoBehaviour
    {
        public AnchorBehaviour AnchorStage;
        public ContentPlacedEvent OnContentPlaced = new ContentPlacedEvent();

        /// <summary>
        /// Moves the anchor to the hit, which then counts as TRACKED, and raises OnContentPlaced with its GameObject.
        /// </summary>
        public void PositionContentAtPlaneAnchor(HitTestResult hitTestResult)
        {
            AnchorStage.transform.position = hitTestResult.Position;
            AnchorStage.transform.rotation = hitTestResult.Rotation;
            AnchorStage.OnTrackerUpdate(TrackableBehaviour.Status.TRACKED);
            OnContentPlaced.Invoke(AnchorStage.gameObject);
        }
    }
}
