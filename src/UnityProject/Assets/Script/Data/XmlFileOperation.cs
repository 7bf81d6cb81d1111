/*
 * Saves data objects to XML files and loads them back through XmlSerializer. It registers a set of
 * extra types so that fields declared with a base type can hold subclasses, for example a
 * DataVolumeOverrideWater stored in DataVolumeProfile's list of DataVolumeOverride. KnownTypes is
 * recomputed on every access by scanning the executing assembly, and each Serialize or Deserialize
 * call builds a new serializer from that result. Serialize takes its root type from the object at
 * run time, while Deserialize uses the caller's T, so loading must ask for the same concrete type
 * that was saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace TalteTix
{
    /// <summary>
    /// Holds no instance state: both methods are static and share only the KnownTypes result.
    /// </summary>
    public class XmlFileOperation
    {
        /// <summary>
        /// Includes every type in this assembly that is, derives from or implements any listed
        /// type, so a new subclass of a listed base is picked up without editing this list. A type
        /// outside all of them must be added here, or XmlSerializer throws an
        /// InvalidOperationException when it meets an instance of that type in a base-typed field.
        /// </summary>
        private static Type[] KnownTypes {
            get 
            {
                // GetExecutingAssembly is the assembly that contains this class, so data types
                // compiled into another assembly are never found. Where tests each type once, so a
                // type matching several entries still appears only once. DataVolumeOverrideWater,
                // for example, has no entry of its own but is included through DataVolumeOverride.
                return Assembly.GetExecutingAssembly().GetTypes()
                    .Where(t => typeof(DataItem).IsAssignableFrom(t) 
                                || typeof(DataApplication).IsAssignableFrom(t)

                                || typeof(DataShortcutLayout).IsAssignableFrom(t) 
                                || typeof(DataShortcutLayout.Shortcut).IsAssignableFrom(t)
                
                                || typeof(DataAddressables).IsAssignableFrom(t) 
                                || typeof(DataObjectAddressableUI).IsAssignableFrom(t)

                                || typeof(DataProject).IsAssignableFrom(t)

                                || typeof(DataInput).IsAssignableFrom(t)
                                || typeof(DataInputWDM).IsAssignableFrom(t)
                                || typeof(DataInputNDI).IsAssignableFrom(t)
                                || typeof(DataInputDeckLink).IsAssignableFrom(t)

                                || typeof(DataMediaPlayer).IsAssignableFrom(t)
                                || typeof(DataMediaPlayer.Clip).IsAssignableFrom(t)
                
                                || typeof(DataObject).IsAssignableFrom(t)
                                || typeof(DataObjectMesh).IsAssignableFrom(t)
                                || typeof(DataObjectMeshPrimitive).IsAssignableFrom(t)
                                || typeof(DataObjectMeshCameraFacingPlane).IsAssignableFrom(t)
                                || typeof(DataObjectMeshImported).IsAssignableFrom(t)
                                || typeof(DataObjectMeshImportedSubObject).IsAssignableFrom(t)  
                                || typeof(DataObjectVirtualCamera).IsAssignableFrom(t)
                                || typeof(DataObjectDolly).IsAssignableFrom(t)  
                                || typeof(DataObjectDollyWayPoint).IsAssignableFrom(t)              
                                || typeof(DataObjectLight).IsAssignableFrom(t)
                                || typeof(DataObjectLightSystem).IsAssignableFrom(t)
                                || typeof(DataSystemLightArea).IsAssignableFrom(t)
                                || typeof(DataSystemLightDirectionnal).IsAssignableFrom(t)
                                || typeof(DataSystemLightPoint).IsAssignableFrom(t)
                                || typeof(DataSystemLightSpot).IsAssignableFrom(t)
                                || typeof(DataObjectLightFixture).IsAssignableFrom(t)

                                || typeof(DataTexture).IsAssignableFrom(t)
                                || typeof(DataTextureBitmap).IsAssignableFrom(t)      
                                || typeof(DataTextureInput).IsAssignableFrom(t)
                                || typeof(DataTextureMediaPlayer).IsAssignableFrom(t)
                                || typeof(DataTextureVirtualCamera).IsAssignableFrom(t)
                                || typeof(DataTextureMixer).IsAssignableFrom(t)

                                || typeof(DataMaterial).IsAssignableFrom(t)
                                || typeof(DataMaterialShadowMate).IsAssignableFrom(t)
                                || typeof(DataMaterialUnlit).IsAssignableFrom(t)
                                || typeof(DataMaterialChromaKeyer).IsAssignableFrom(t)
                                                                                               
                                || typeof(DataMixer).IsAssignableFrom(t)
                
                                || typeof(DataRenderSettings).IsAssignableFrom(t)

                                || typeof(DataVolumeProfile).IsAssignableFrom(t)
                                || typeof(DataVolumeOverride).IsAssignableFrom(t)
                                || typeof(DataVolumeOverrideAmbientOcclusion).IsAssignableFrom(t)
                                || typeof(DataVolumeOverrideBloom).IsAssignableFrom(t)
                                || typeof(DataVolumeOverrideContactShadows).IsAssignableFrom(t)
                                || typeof(DataVolumeOverrideDepthOfField).IsAssignableFrom(t)
                                || typeof(DataVolumeOverrideExposure).IsAssignableFrom(t)
                                || typeof(DataVolumeOverrideFog).IsAssignableFrom(t)
                                || typeof(DataVolumeOverrideGradientSky).IsAssignableFrom(t)
                                || typeof(DataVolumeOverrideHDRISky).IsAssignableFrom(t)
                                || typeof(DataVolumeOverrideIndirectLightingController).IsAssignableFrom(t)
                                || typeof(DataVolumeOverrideMicroShadows).IsAssignableFrom(t)
                                || typeof(DataVolumeOverrideMotionBlur).IsAssignableFrom(t)
                                || typeof(DataVolumeOverrideScreenSpaceGlobalIllumination).IsAssignableFrom(t)
                                || typeof(DataVolumeOverrideScreenSpaceReflexion).IsAssignableFrom(t)
                                || typeof(DataVolumeOverrideScreenSpaceRefraction).IsAssignableFrom(t)
                                || typeof(DataVolumeOverrideShadows).IsAssignableFrom(t)
                                || typeof(DataVolumeOverrideVignette).IsAssignableFrom(t)
                                || typeof(DataVolumeOverrideVisualEnvironment).IsAssignableFrom(t)

                                || typeof(DataControlPanelLayout).IsAssignableFrom(t)
                                || typeof(DataControlPanelItem).IsAssignableFrom(t)
                                || typeof(DataControlPanelSource).IsAssignableFrom(t)
                                || typeof(DataControlPanelTrigger).IsAssignableFrom(t)
                                || typeof(DataControlPanelTransportBar).IsAssignableFrom(t)
                                || typeof(DataControlPanelMixer).IsAssignableFrom(t)
                                || typeof(DataControlPanelGroup).IsAssignableFrom(t)

                                || typeof(DataAnimation).IsAssignableFrom(t)
                                || typeof(DataAnimation.AnimatedProperty).IsAssignableFrom(t)
                                || typeof(DataKeyFrame).IsAssignableFrom(t)
                
                                || typeof(DataUILayout).IsAssignableFrom(t)
                                || typeof(DataUILayout.WindowProperties).IsAssignableFrom(t) 
                
                                || typeof(DataParameter).IsAssignableFrom(t)
                                || typeof(DataParameterList).IsAssignableFrom(t)
                                || typeof(DataParameterBoolean).IsAssignableFrom(t)
                                || typeof(DataParameterInt).IsAssignableFrom(t)
                                || typeof(DataParameterFloat).IsAssignableFrom(t)
                                || typeof(DataParameterVector2).IsAssignableFrom(t)
                                || typeof(DataParameterVector3).IsAssignableFrom(t)
                                || typeof(DataParameterVector4).IsAssignableFrom(t)
                                || typeof(DataParameterColor).IsAssignableFrom(t)
                                || typeof(DataParameterMap).IsAssignableFrom(t)
                                || typeof(DataParameterCurve).IsAssignableFrom(t)

                                || typeof(DataLink).IsAssignableFrom(t)
                                || typeof(DataLinkDMX).IsAssignableFrom(t)
                                || typeof(DataLinkMIDI).IsAssignableFrom(t)).ToArray();
            }
        }

        /// <summary>
        /// item must not be null, because its runtime type chooses the root element. The file at
        /// path is created, or truncated if it already exists.
        /// </summary>
        public static void Serialize(object item, string path)
        {
            // Using item.GetType() rather than a base type names the root element after the
            // concrete class, so Deserialize must later be asked for that same class.
            XmlSerializer xmlSerializer = new XmlSerializer(item.GetType(), KnownTypes);

            using (StreamWriter streamWriter = new StreamWriter(path))
            {
                // The serializer writes straight to the underlying FileStream with its own default
                // encoding, so the StreamWriter's text buffer stays empty. The explicit Close and
                // the later disposal both just close the file, and the second close has no further
                // effect.
                xmlSerializer.Serialize(streamWriter.BaseStream, item);
                streamWriter.Close();
            }
        }

        /// <summary>
        /// Throws if the file is missing, if the root element does not match T's XML root, or if
        /// the file holds a derived type that is absent from KnownTypes. Otherwise it returns the
        /// result cast to T.
        /// </summary>
        public static T Deserialize<T>(string path)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T), KnownTypes);

            using (StreamReader streamReader = new StreamReader(path))
            {
                // DtdProcessing.Prohibit makes the reader throw an XmlException on any DOCTYPE,
                // and a null XmlResolver stops it from fetching external entities or schemas, so
                // only the file's own content is read.
                XmlReaderSettings xmlReaderSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

                // Reading the BaseStream lets XmlReader detect the encoding from the bytes and the
                // XML declaration itself, which matches how Serialize wrote them to the raw
                // stream.
                using (XmlReader xmlReader = XmlReader.Create(streamReader.BaseStream, xmlReaderSettings))
                {
                    // The whole object graph is built before this line returns, so closing the
                    // file afterwards cannot cut it short.
                    T item = (T)xmlSerializer.Deserialize(xmlReader);
                    // XmlReader.Create leaves CloseInput false by default, so disposing the reader
                    // would not close the file. This Close and the outer using are what close it.
                    streamReader.Close();

                    return item;
                }
            }
        }
    }
}
