/*
 * Keeps a shader's editable parameters in step with a Unity Material, in both directions.
 * InitializeMaterial stores the texture manager and pushes every entry of Properties onto the
 * material through SetMaterialProperty. SetProperty and ResetProperty repeat that push for later
 * edits, while SetDataFromMaterial pulls values back from an existing material into the
 * parameters. Both per-parameter methods skip all work until Material and the texture manager are
 * set. Texture slots stay live through handlers on each assigned DataTexture's TextureChanged
 * event, tracked per slot in textureHandlers. Subclasses supply the parameter list in Initialize
 * and their own shader name, label and asset path.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UIElements;

namespace TalteTix
{
    public class DataMaterial : DataItem
    {
        /// <summary>
        /// Marks a material that came from an existing asset; Clone uses it to decide whether the
        /// clone shares the Material reference.
        /// </summary>
        public bool Imported { get; set; }

        /// <summary>
        /// Class-wide values returned by the virtual getters below; derived classes declare
        /// same-named static fields that hide these and override the getters to return their own.
        /// </summary>
        public static string ShaderName;
        public static string MaterialLabel;
        public static string AssetPath;
        public static bool ImportMaterialProperties;

        public string SourceName { get; set; }

        [XmlIgnore]
        private Material material;

        [XmlIgnore]
        public Material Material
        {
            get { return material; }
            // Raises MaterialChanged on every assignment, even when the same material or null is
            // assigned, with this item as sender and null event args.
            set 
            { 
                material = value; 
                MaterialChanged?.Invoke(this, null);
            }
        }
        
        public event System.EventHandler MaterialChanged;
        [XmlIgnore]
        private ManagerTextures managerTextures;
        /// <summary>
        /// One entry per texture slot name: the DataTexture now bound to that slot and the handler
        /// subscribed to its TextureChanged, kept so the handler can be removed when the slot is
        /// reassigned.
        /// </summary>
        [XmlIgnore]
        private Dictionary<string, KeyValuePair<DataTexture, System.EventHandler>> textureHandlers = new Dictionary<string, KeyValuePair<DataTexture, System.EventHandler>>();

        public DataMaterial() { }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Must run before edits can reach the shader, since SetMaterialProperty skips everything
        /// while managerTextures is null; it then pushes the full parameter list onto the current
        /// Material.
        /// </summary>
        public void InitializeMaterial(ManagerTextures managerTextures)
        {
            this.managerTextures = managerTextures;
            UpdateMaterial();
        }
        
        public override void SetProperty(DataParameter property)
        {
            // The _CullMode update made inside SetMaterialProperty re-enters here, so it passes
            // through base handling as well.
            base.SetProperty(property);
            SetMaterialProperty(property);
        }

        public override void ResetProperty(string propertyName)
        {
            // Re-applies every parameter rather than only the reset one, so the material reflects
            // whatever values the base reset left.
            base.ResetProperty(propertyName);
            UpdateMaterial();
        }

        /// <summary>
        /// Dispatches on the exact runtime type of the parameter, so a subclass of one of these
        /// parameter types matches none of the branches.
        /// </summary>
        public virtual void SetMaterialProperty(DataParameter property)
        {
            if (Material != null && managerTextures != null)
            {
                if (property.GetType() == typeof(DataParameterList))
                {
                    DataParameterList dataParameter = property as DataParameterList;
                    Material.SetInt(dataParameter.Name,dataParameter.Value);
                }
                if (property.GetType() == typeof(DataParameterBoolean))
                {
                    DataParameterBoolean dataParameter = property as DataParameterBoolean;
                    // Shader toggles are floats: true becomes 1 and false 0.
                    Material.SetFloat(dataParameter.Name, (dataParameter.Value ? 1 : 0));

                    // Turning double-sided on sets _CullMode to 0, turning it off sets 2; going
                    // through SetProperty stores that parameter as well as applying it.
                    if(property.Name == "_DoubleSidedEnable")
                    {
                        var flipSidesProperty = new DataParameterFloat("_CullMode", (property as DataParameterBoolean).Value ? 0 : 2);
                        SetProperty(flipSidesProperty);
                    }
                }
                if (property.GetType() == typeof(DataParameterInt))
                {
                    DataParameterInt dataParameter = property as DataParameterInt;
                    Material.SetInt(dataParameter.Name, dataParameter.Value); 
                }
                if (property.GetType() == typeof(DataParameterFloat))
                {
                    DataParameterFloat dataParameter = property as DataParameterFloat;
                    // Emissive color is derived: the LDR color times the intensity is written into
                    // the _EmissiveColor parameter without notification and onto the shader. For
                    // example, LDR (1, 0.5, 0, 1) with intensity 2 gives (2, 1, 0, 2), since Color
                    // times float scales alpha too. With no _EmissiveColorLDR parameter nothing is
                    // derived, but the intensity float itself is still set below.
                    if (property.Name == "_EmissiveIntensity")
                    {
                        var colorProperty = GetProperty("_EmissiveColorLDR");
                        if (colorProperty != null)
                        {
                            var newColor = (colorProperty as DataParameterColor).Value * dataParameter.Value;
                            (GetProperty("_EmissiveColor") as DataParameterColor).SetValueWithoutNotify(new DataParameterColor(newColor));
                            Material.SetColor("_EmissiveColor", newColor);
                        }
                    }
                    Material.SetFloat(dataParameter.Name, dataParameter.Value);
                }
                if (property.GetType() == typeof(DataParameterVector2))
                {
                    DataParameterVector2 dataParameter = property as DataParameterVector2;
                    // The name suffix picks the target: the first "Scale" is cut out and the rest
                    // names the texture, so "_MainTexScale" sets the tiling of "_MainTex".
                    // "Offset" works the same way for texture offset, and any other name goes to
                    // SetVector. "Scale" is tested first, so a name containing both is treated as
                    // scale.
                    if (dataParameter.Name.Contains("Scale"))
                    {
                        var name = dataParameter.Name.Remove(dataParameter.Name.IndexOf("Scale"), "Scale".Length);
                        Material.SetTextureScale(name, dataParameter.Value);
                    }
                    else if (dataParameter.Name.Contains("Offset"))
                    {
                        var name = dataParameter.Name.Remove(dataParameter.Name.IndexOf("Offset"), "Offset".Length);
                        Material.SetTextureOffset(name, dataParameter.Value);
                    }
                    else
                    {
                        Material.SetVector(dataParameter.Name, dataParameter.Value);
                    }
                }
                if (property.GetType() == typeof(DataParameterVector3))
                {
                    DataParameterVector3 dataParameter = property as DataParameterVector3;
                    Material.SetVector(dataParameter.Name, dataParameter.Value);
                }
                if (property.GetType() == typeof(DataParameterVector4))
                {
                    DataParameterVector4 dataParameter = property as DataParameterVector4;
                    Material.SetVector(dataParameter.Name, dataParameter.Value);
                }
                if (property.GetType() == typeof(DataParameterColor))
                {
                    DataParameterColor dataParameter = property as DataParameterColor;
                    // Editing the LDR color recomputes _EmissiveColor as that color times
                    // _EmissiveIntensity, or times 2 when there is no intensity parameter; the LDR
                    // color itself is not sent to the shader.
                    if (property.Name == "_EmissiveColorLDR")
                    {
                        DataParameterColor propColor = (GetProperty("_EmissiveColor") as DataParameterColor);
                        DataParameterFloat propIntensity = (GetProperty("_EmissiveIntensity") as DataParameterFloat);
                        if (propIntensity != null)
                        {
                            propColor.SetValueWithoutNotify(new DataParameterColor(dataParameter.Value * propIntensity.Value));
                            Material.SetColor("_EmissiveColor", dataParameter.Value * propIntensity.Value);
                        }
                        else
                        {
                            propColor.SetValueWithoutNotify(new DataParameterColor(dataParameter.Value * 2f));
                            Material.SetColor("_EmissiveColor", dataParameter.Value * 2f);
                        }
                    }
                    else
                        Material.SetColor(dataParameter.Name, dataParameter.Value);
                }
                if (property.GetType() == typeof(DataParameterMap))
                {
                    DataParameterMap dataParameter = property as DataParameterMap;
                    // Any handler from an earlier assignment of this slot is unsubscribed first,
                    // so a replaced texture no longer writes into this material.
                    if (textureHandlers.TryGetValue(dataParameter.Name, out var subscribed))
                    {
                        subscribed.Key.TextureChanged -= subscribed.Value;
                        textureHandlers.Remove(dataParameter.Name);
                    }
                    // The GUID is resolved through the texture manager; a null result clears the
                    // slot on the shader and subscribes nothing.
                    DataTexture newDataTexture = managerTextures.GetDataTexture(dataParameter.Value);
                    Material.SetTexture(dataParameter.Name, newDataTexture?.Texture);
                    if (newDataTexture != null)
                    {
                        // Re-applies the texture whenever the DataTexture reports a change, so the
                        // material follows it without another SetProperty.
                        System.EventHandler handler = (object obj, System.EventArgs args) => { Material.SetTexture(dataParameter.Name, newDataTexture?.Texture); };
                        newDataTexture.TextureChanged += handler;
                        textureHandlers[dataParameter.Name] = new KeyValuePair<DataTexture, System.EventHandler>(newDataTexture, handler);
                    }
                }
            }
        }

        /// <summary>
        /// Imports from an existing material: the setting takes the material's name, then every
        /// parameter reads its value from the shader. Material must already be set, since its name
        /// is read before any check.
        /// </summary>
        public void SetDataFromMaterial(ManagerTextures managerTextures)
        {
            this.managerTextures = managerTextures;
            GetSettingName().Value = Material.name;
            foreach (var property in Properties)
            {
                SetShaderPropertyFromMaterial(property);
            }
        }

        private void SetShaderPropertyFromMaterial(DataParameter property)
        {
            if (Material != null && managerTextures != null)
            {
                if (property.GetType() == typeof(DataParameterList))
                {
                    DataParameterList dataParameter = property as DataParameterList;
                    dataParameter.Value = Material.GetInt(dataParameter.Name);

                }
                if (property.GetType() == typeof(DataParameterBoolean))
                {
                    DataParameterBoolean dataParameter = property as DataParameterBoolean;
                    // Any float above 0 reads as true; 0 and negatives read as false.
                    if (Material.GetFloat(dataParameter.Name) > 0f)
                    {
                        dataParameter.Value = true;
                    }
                        
                    else
                    {
                        dataParameter.Value = false;
                    }
                }
                if (property.GetType() == typeof(DataParameterInt))
                {
                    DataParameterInt dataParameter = property as DataParameterInt;
                    dataParameter.Value = Material.GetInt(dataParameter.Name);
                }
                if (property.GetType() == typeof(DataParameterFloat))
                {
                    DataParameterFloat dataParameter = property as DataParameterFloat;
                    dataParameter.Value = Material.GetFloat(dataParameter.Name);
                }
                if (property.GetType() == typeof(DataParameterVector2))
                {
                    DataParameterVector2 dataParameter = property as DataParameterVector2;
                    // Same suffix rule as on the write side: the first "Scale" or "Offset" is
                    // removed to name the texture whose tiling or offset is read.
                    if (dataParameter.Name.Contains("Scale"))
                    {
                        var name = dataParameter.Name.Remove(dataParameter.Name.IndexOf("Scale"), "Scale".Length);
                        dataParameter.Value = Material.GetTextureScale(name);
                    }
                    else if (dataParameter.Name.Contains("Offset"))
                    {
                        var name = dataParameter.Name.Remove(dataParameter.Name.IndexOf("Offset"), "Offset".Length);
                        dataParameter.Value = Material.GetTextureOffset(name);
                    }
                    else
                    {
                        dataParameter.Value = Material.GetVector(dataParameter.Name);
                    }
                }
                if (property.GetType() == typeof(DataParameterVector3))
                {
                    DataParameterVector3 dataParameter = property as DataParameterVector3;
                    // Shader vectors have four components; the cast drops w.
                    dataParameter.Value = (Vector3)Material.GetVector(dataParameter.Name);
                }
                if (property.GetType() == typeof(DataParameterVector4))
                {
                    DataParameterVector4 dataParameter = property as DataParameterVector4;
                    dataParameter.Value = Material.GetVector(dataParameter.Name);
                }
                if (property.GetType() == typeof(DataParameterColor))
                {
                    DataParameterColor dataParameter = property as DataParameterColor;
                    dataParameter.Value = Material.GetColor(dataParameter.Name);
                }
                if (property.GetType() == typeof(DataParameterMap))
                {
                    DataParameterMap dataParameter = property as DataParameterMap;
                    Texture texture = (Material.GetTexture(dataParameter.Name) as Texture);
                    // A texture on the material goes to the manager's
                    // CreateDataTextureBitmapFromTexture and the parameter stores the returned
                    // DataTexture's Id; an empty slot stores Guid.Empty.
                    if (texture != null)
                    {
                        dataParameter.Value = managerTextures.CreateDataTextureBitmapFromTexture(texture).Id;
                    }
                    else
                    {
                        dataParameter.Value = Guid.Empty;
                    }
                }
            }
        }
        
        /// <summary>
        /// Pushes parameters in list order, so a derived value such as _EmissiveColor ends with
        /// whatever its last source parameter in the list computed.
        /// </summary>
        public void UpdateMaterial()
        {
            foreach (var property in Properties)
            {
                SetMaterialProperty(property);
            }
        }

        /// <summary>
        /// Static fields can't be overridden, so these virtual getters are how a base-typed
        /// reference reaches a derived class's own values.
        /// </summary>
        public virtual string GetShaderName()
        {
            return ShaderName;
        }

        public virtual string GetMaterialLabel()
        {
            return MaterialLabel;
        }

        public virtual string GetAssetPath()
        {
            return AssetPath;
        }

        public virtual bool GetImportMaterialProperties()
        {
            return ImportMaterialProperties;
        }

        /// <summary>
        /// Defaults for classes without a main color or map: setters do nothing and getters return
        /// Color.black, Guid.Empty or an empty string.
        /// </summary>
        public virtual void SetMainColor(Color color){}
        public virtual void SetMainMap(Guid TextureId){}
        public virtual Color GetMainColor() { return Color.black; }
        public virtual Guid GetMainDataTextureId() { return Guid.Empty; }
        public virtual Guid GetMatDataTextureId() { return Guid.Empty; }
        public virtual string GetMatMapName() {  return string.Empty; }
        public virtual string GetMainMapName() { return string.Empty; }

        /// <summary>
        /// An imported clone shares the same Material object, and the assignment raises the clone's
        /// MaterialChanged; for a non-imported clone this method sets no material.
        /// </summary>
        public override DataItem Clone()
        {
            DataMaterial clone = base.Clone() as DataMaterial;
            clone.Imported = Imported;
            if (Imported)
            {
                clone.Material = Material;
            }

            return clone;
        }
    }
}
