using System;
using System.Xml.Serialization;
using UnityEngine;

namespace TalteTix
{
    /// <summary>
    /// Root for all texture data containers.
    /// </summary>
    public abstract class DataTexture : DataItem
    {
        /// <summary>
        /// Unity native texture object to hold for rendering.
        /// </summary>
        [XmlIgnoreAttribute]
        private Texture texture;
        [XmlIgnoreAttribute]
        public Texture Texture
        {
            get => texture;
            set
            {
                texture = value;
                TextureChanged?.Invoke(this, null);
            }
        }
        /// <summary>
        /// Id of the source that have generated the texture.
        /// </summary>
        public Guid SourceId { get; set; }

        public event EventHandler TextureChanged;

        public DataTexture()
        {
            SourceId = Guid.Empty;
        }

        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
