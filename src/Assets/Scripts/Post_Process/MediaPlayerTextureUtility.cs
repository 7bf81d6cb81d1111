/*
 * Renders each video frame from a playlist media player into a RenderTexture through a material,
 * and registers that RenderTexture as the texture for a given texture id. Initialize must run
 * before anything else: it finds the managers in the parent hierarchy, loads the material and
 * subscribes to the player's events. On each FirstFrameReady event, the previous RenderTexture is
 * released and a new one, sized to the player's current texture, is created and assigned to the
 * texture record. Update then blits the player's texture into it every frame.
 */
using UnityEngine;
using System;
using RenderHeads.Media.AVProVideo;

namespace TalteTix
{
    public class MediaPlayerTextureUtility : MonoBehaviour
    {
        [SerializeField]
        private PlaylistMediaPlayer mediaPlayer;
        [SerializeField]
        private Material mediaPlayerMaterial;

        private ManagerApplication ManagerApplication;
        private ManagerTextures managerTextures;

        public Texture MediaPlayerTextureProcessed { get; internal set; }

        public void Initialize(Guid textureId)
        {
            ManagerApplication = GetComponentInParent<ManagerApplication>();
            managerTextures = ManagerApplication.GetComponentInChildren<ManagerTextures>();

            // Wrapping the loaded asset in new Material gives this component its own copy, so
            // setting it up for the media does not alter the shared resource.
            mediaPlayerMaterial = new Material(Resources.Load("Materials/FX/MediaPlayerMaterial") as Material);

            mediaPlayer.Events.AddListener((mediaPlayer, eventType, error) =>
            {
                if (eventType == MediaPlayerEvent.EventType.FirstFrameReady)
                {
                    if (MediaPlayerTextureProcessed != null)
                    {
                        if (RenderTexture.active == MediaPlayerTextureProcessed)
                        {
                            RenderTexture.active = null;
                        }
                        (MediaPlayerTextureProcessed as RenderTexture).Release();
                    }

                    // A new first frame can come with a different resolution, so the target is
                    // rebuilt to match the source size.
                    if (mediaPlayer != null && mediaPlayer.TextureProducer != null && mediaPlayer.TextureProducer.GetTexture() != null)
                    {
                        // A depth argument of 0 creates the target without a depth buffer; a blit
                        // only needs color.
                        MediaPlayerTextureProcessed = new RenderTexture(mediaPlayer.TextureProducer.GetTexture().width, mediaPlayer.TextureProducer.GetTexture().height, 0) as RenderTexture;
                        managerTextures.GetDataTexture(textureId).Texture = MediaPlayerTextureProcessed;
                    }

                    VideoRender.SetupMaterialForMedia(mediaPlayerMaterial, mediaPlayer, -1);
                }
            });
        }

        private void Update()
        {
            // The width and height checks skip frames where the producer exists but has not yet
            // allocated a real texture.
            if (mediaPlayer != null && mediaPlayer.TextureProducer != null && mediaPlayer.TextureProducer.GetTexture() != null && mediaPlayer.TextureProducer.GetTexture().width > 0 && mediaPlayer.TextureProducer.GetTexture().height > 0)
            {
                Graphics.Blit(mediaPlayer.TextureProducer.GetTexture(), MediaPlayerTextureProcessed as RenderTexture, mediaPlayerMaterial);
            }
        }
    }
}
