// Stand-in for RenderHeads AVPro Video's VideoRender helpers: points a material at the player's current texture.
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public static class VideoRender
    {
        public static void SetupMaterialForMedia(Material material, MediaPlayer mediaPlayer, int texturePropertyId)
        {
            if (material != null && mediaPlayer != null)
                material.mainTexture = mediaPlayer.TextureProducer.GetTexture();
        }
    }
}
