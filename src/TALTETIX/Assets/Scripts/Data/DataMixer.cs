/*
 * Holds the state of a video mixer: which sources are on program and preview, how long a
 * transition lasts, and an ordered list of overlays drawn over the output. Each overlay is a
 * DataItem of its own with a source id, a watermark flag, an opacity, a position and a size.
 * Watermark overlays are kept at the end of the list, because AddOverlay inserts new overlays in
 * front of the first watermark. Setting DoTransition from false to true raises StartTransition,
 * and overlay list edits raise OverlaysListChanged.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace TalteTix
{
    public class DataMixer : DataItem
    {
        [XmlIgnore]
        private bool doTransition;

        public List<Overlay> Overlays { get; set; }

        /// <summary>
        /// Show overly list in control.
        /// </summary>
        public bool ShowOverlayList { get; set; }

        /// <summary>
        /// Show output list in control.
        /// </summary>
        public bool ShowOutputList { get; set; }

        /// <summary>
        /// Transition commandline.
        /// </summary>
        public string TransitionCommandLine { get; set; }

        public TransitionTypes TransitionType { get; set; }

        public int LayerMask { get; set; }

        /// <summary>
        /// Runtime references and transition state are skipped by XmlSerializer and return to their
        /// defaults after loading.
        /// </summary>
        [XmlIgnore]
        public Camera Camera { get; set; }

        [XmlIgnore]
        public float TransitionTime { get; set; }

        [XmlIgnore]
        public bool DoTransition
        {
            get
            {
                return doTransition;
            }
            // StartTransition fires only on a false-to-true change, and before the field is
            // updated, so handlers still read DoTransition as false; setting true twice fires it
            // once.
            set
            {
                if (!doTransition && value)
                    StartTransition?.Invoke(this, null);

                doTransition = value;
            }
        }

        #region Constpructors

        public DataMixer() : base()
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            // The overlay list is created here rather than in the constructor, so AddOverlay and
            // the other list methods need Initialize to have run.
            Overlays = new List<Overlay>();

            // Program and preview source ids start as Guid.Empty until a source is assigned.
            Properties.Add(new DataParameterGuid("Program source Id", "programSourceId", Guid.Empty));
            Properties.Add(new DataParameterGuid("Preview source Id", "previewSourceId", Guid.Empty));
            Properties.Add(new DataParameterFloat("Transition duration", "transitionDuration", 0f, 99f, 2f));
        }

        #endregion Constpructors

        #region Overlays

        public Overlay AddOverlay()
        {
            var overlay = new Overlay();

            overlay.Initialize();
            // Numbering uses the count before adding, watermarks included: with two overlays
            // present, the new one is named "Overlay 3". After a deletion, names can repeat.
            overlay.GetSettingName().Value = "Overlay " + (Overlays.Count + 1).ToString();

            // Finds the first watermark overlay; inserting at its index puts the new overlay just
            // before it, so watermarks stay last. With no watermark, FindIndex returns -1 and the
            // overlay is appended.
            var watermarkIndex = Overlays.FindIndex(delegate (Overlay overlay)
            {
                return overlay.GetWatermark();
            });

            if (watermarkIndex > -1)
                Overlays.Insert(watermarkIndex, overlay);
            else
                Overlays.Add(overlay);

            OverlaysListChanged?.Invoke(overlay, null);

            return overlay;
        }

        /// <summary>
        /// Uses the same placement rule for an overlay that already exists; the overlay is not
        /// initialized or renamed here.
        /// </summary>
        public void AddOverlay(Overlay overlay)
        {
            var watermarkIndex = Overlays.FindIndex(delegate (Overlay overlay)
            {
                return overlay.GetWatermark();
            });

            if (watermarkIndex > -1)
                Overlays.Insert(watermarkIndex, overlay);
            else
                Overlays.Add(overlay);

            OverlaysListChanged?.Invoke(overlay, null);
        }

        /// <summary>
        /// Appends a watermark overlay at the end and raises no OverlaysListChanged.
        /// </summary>
        public void AddWatermarkOverlay()
        {
            var overlay = new Overlay();

            overlay.Initialize();
            overlay.GetSettingName().Value = "Watermark";
            overlay.GetSettingWatermark().Value = true;
            Overlays.Add(overlay);
        }

        public void DeleteOverlay(Overlay overlay)
        {
            // The event still fires when the overlay was not in the list.
            Overlays.Remove(overlay);

            OverlaysListChanged?.Invoke(overlay, null);
        }

        public Overlay GetOverlay(Guid overlayId)
        {
            return Overlays.Find(overlay => overlay.Id == overlayId);
        }

        public Guid GetPreviewSourceId()
        {
            return (GetProperty("previewSourceId") as DataParameterGuid).Value;
        }

        public DataParameterGuid GetPropertyPreviewSourceId()
        {
            return GetProperty("previewSourceId") as DataParameterGuid;
        }

        public Guid GetProgramSourceId()
        {
            return (GetProperty("programSourceId") as DataParameterGuid).Value;
        }

        public DataParameterGuid GetPropertyProgramSourceId()
        {
            return GetProperty("programSourceId") as DataParameterGuid;
        }

        public float GetTransitionDuration()
        {
            return (GetProperty("transitionDuration") as DataParameterFloat).Value;
        }

        public DataParameterFloat GetPropertyTransitionDuration()
        {
            return GetProperty("transitionDuration") as DataParameterFloat;
        }

        public int GetOverlayIndex(Guid dataOverlayId)
        {
            return Overlays.FindIndex(dataOverlay => dataOverlay.Id == dataOverlayId);
        }

        public void SetOverlayIndex(Guid dataOverlayId, int index)
        {
            // Remove then Insert, so the index counts positions after removal; this move can also
            // place an overlay after a watermark.
            var dataOverlay = Overlays.Find(dataOverlay => dataOverlay.Id == dataOverlayId);
            Overlays.Remove(dataOverlay);
            Overlays.Insert(index, dataOverlay);

            OverlaysListChanged?.Invoke(dataOverlay, null);
        }

        #endregion Overlays

        #region Enums

        public enum SourceTypes
        {
            Input,
            MediaPlayer,
            VirtualCamera,
            Mixer
        }

        public enum TransitionTypes
        {
            Cut,
            Fade
        }

        #endregion Enums

        #region Events

        public event EventHandler OverlaysListChanged;

        public event EventHandler StartTransition;

        #endregion Events

        #region Overlay Class

        /// <summary>
        /// An overlay layer. Settings hold the mapped source id and the watermark flag; Properties
        /// hold the opacity, the position (default zero) and the size (default one).
        /// </summary>
        public class Overlay : DataItem
        {
            public Overlay() : base()
            {
            }

            public override void Initialize()
            {
                base.Initialize();

                Settings.Add(new DataParameterMap("Source", "sourceId", Guid.Empty, true));
                Settings.Add(new DataParameterBoolean("Watermark", "watermark", false, false));

                Properties.Add(new DataParameterFloat("Opacity", "opacity", 0f, 1f, 1f, true));
                Properties.Add(new DataParameterVector2("Position", "position", Vector2.zero));
                Properties.Add(new DataParameterVector2("Size", "size", Vector2.one));
            }

            #region Get & Set

            /// <summary>
            /// Every getter looks its parameter up by key and casts it, relying on Initialize
            /// having added it.
            /// </summary>
            public Guid GetSourceId()
            {
                return (GetSetting("sourceId") as DataParameterMap).Value;
            }

            public DataParameterMap GetSettingSourceId()
            {
                return GetSetting("sourceId") as DataParameterMap;
            }

            public float GetOpacity()
            {
                return (GetProperty("opacity") as DataParameterFloat).Value;
            }

            public DataParameterFloat GetPropertieOpacity()
            {
                return GetProperty("opacity") as DataParameterFloat;
            }

            public Vector2 GetPosition()
            {
                return (GetProperty("position") as DataParameterVector2).Value;
            }

            public DataParameterVector2 GetPropertiePosition()
            {
                return GetProperty("position") as DataParameterVector2;
            }

            public Vector2 GetSize()
            {
                return (GetProperty("size") as DataParameterVector2).Value;
            }

            public DataParameterVector2 GetPropertieSize()
            {
                return GetProperty("size") as DataParameterVector2;
            }

            public bool GetWatermark()
            {
                return (GetSetting("watermark") as DataParameterBoolean).Value;
            }

            public DataParameterBoolean GetSettingWatermark()
            {
                return GetSetting("watermark") as DataParameterBoolean;
            }

            #endregion Get & Set
        }

        #endregion Overlay Class
    }

}
