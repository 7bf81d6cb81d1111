using UnityEngine;

public static class TextureUtility
{
    /// <summary>
    /// Vertically flops the Texture2D
    /// </summary>
    /// <param name="inputTexture">The texture to be flipped</param>    
    public static Texture2D VerticalFlip(Texture2D inputTexture)
    {
        // A null input returns null. The copy never has mipmaps.
        if (inputTexture != null)
        {
            // create a new blank texture, and set the nescassairy variables
            Texture2D newTexture = new Texture2D(inputTexture.width, inputTexture.height, inputTexture.format, false);

            // Iterate through the input texture and set the pixels of new texture accordingly
            for (int y = 0; y < inputTexture.height; ++y)
            {
                // Row y of the copy takes source row height-1-y, so with height 4, row 0 gets row
                // 3.
                newTexture.SetPixels(0, y, inputTexture.width, 1, inputTexture.GetPixels(0, inputTexture.height - y - 1, inputTexture.width, 1));
            }

            //Apple the pixes and return newTextue
            newTexture.Apply();
            return newTexture;
        }
        else
            return null;
    }

    /// <summary>
    /// Cuts up a texture2d into cubemap faces.
    /// </summary>
    /// <param name="sourceTexture">The texture2d to convert</param>
    /// <returns>A cubemap</returns>
    public static Cubemap CubemapFromTexture2D(Texture2D sourceTexture)
    {
        // We will have to store the size of the cubemap edge for getting pixels later.
        int size = 0;
        Cubemap newCubemap = null;

        // A null source returns null. The face size is a third of the shorter side: a 2048x1536
        // horizontal or 1536x2048 vertical cross both give 512, and integer division drops any
        // remainder.
        if (sourceTexture != null)
        {
            // Check the source texture to determine what formatting has been used.
            float textureRatio = (float)sourceTexture.width / (float)sourceTexture.height;

            // If the width is at least the height, the layout is a horizontal cross
            if (textureRatio >= 1.0f)
            {
                // Get cubemap size from height of texture.
                size = sourceTexture.height / 3;
            }
            else
            {
                // Get cubemap size from width of texture.
                size = sourceTexture.width / 3;
            }

            // Make new cubemap, must have mipmaps set to false otherwise Unity throws a wobbly.
            newCubemap = new Cubemap(size, TextureFormat.RGBA32, false);

            // Working on a flipped copy makes the y offsets below count from the top of the source
            // image.
            Texture2D flipedTexture = VerticalFlip(sourceTexture);

            // Now get to copying the pixels from the input, and setting them on the cubemap.
            // Horizontal layout is a little easier to follow.
            // The cubemap faces have different rotations than on the input, but that is easily fixed

            // POSITIVE X
            Color[] pixels = flipedTexture.GetPixels(size * 2, size, size, size);
            // The +X, -X, +Y, -Y and +Z cells share positions in both layouts; only -Z differs.
            newCubemap.SetPixels(pixels, CubemapFace.PositiveX);

            // NEGATIVE X
            pixels = flipedTexture.GetPixels(0, size, size, size);
            newCubemap.SetPixels(pixels, CubemapFace.NegativeX);

            // POSITIVE Y
            pixels = flipedTexture.GetPixels(size, 0, size, size);
            newCubemap.SetPixels(pixels, CubemapFace.PositiveY);

            // NEGATIVE Y
            pixels = flipedTexture.GetPixels(size, size * 2, size, size);
            newCubemap.SetPixels(pixels, CubemapFace.NegativeY);

            // POSITIVE Z
            pixels = flipedTexture.GetPixels(size, size, size, size);
            newCubemap.SetPixels(pixels, CubemapFace.PositiveZ);

            // NEGATIVE Z
            if (textureRatio >= 1.0f)
                pixels = flipedTexture.GetPixels(size * 3, size, size, size);
            else
            {
                // A vertical cross stores this face below the others, turned half a rotation.
                pixels = flipedTexture.GetPixels(size, size * 3, size, size);
                // Reversing a row-major array flips both axes, turning the face 180 degrees.
                System.Array.Reverse(pixels);
            }
            newCubemap.SetPixels(pixels, CubemapFace.NegativeZ);

            // Actually apply all the seting of pixels
            newCubemap.Apply();
        }

        return newCubemap;
    }

    /// <summary>
    /// Converts a cubemap texture to an equirectangular panorama.
    /// </summary>
    /// <param name="sourceTexture">The cubemap that you wish to convert.</param>
    /// <param name="outputWidth">The width of the ouput panorama.</param>
    /// <param name="outputHeight">The height of the output panorama.</param>
    /// <returns>A texture2d panorama in ARGB32 format</returns>
    public static Texture2D ConvertToEquirectangular(Texture2D sourceTexture, int outputWidth, int outputHeight)
    {
        // Create new texture for the output
        Texture2D dest = new Texture2D(outputWidth, outputHeight, TextureFormat.ARGB32, false);

        // Get width and height of the cube
        // Assumes a cross so requires more jiggery-pokery for strips.
        int cubeWidth = sourceTexture.width / 4;
        // A 4x3 horizontal cross is expected, so 1024x768 gives 256x256 faces. A null source
        // throws when its width is read.
        int cubeHeight = sourceTexture.height / 3;

        // Used in the loop
        float theta;
        Color finalColor;
        
        // Loop through each pixel on output texture
        for (int j = 0; j < dest.height; ++j)
        {
            // Theta runs from pi on row 0 to just above 0 on the top row, so row 0 samples
            // straight down (y = -1).
            theta = (1.0f - ((float)j / (float)dest.height)) * Mathf.PI;

            for (int i = 0; i < dest.width; ++i)
            {
                // Phi sweeps from 0 to just under 2*pi across the width. At i = 0 the direction
                // points along -z.
                float phi = ((float)i / (float)dest.width) * 2.0f * Mathf.PI;

                // Get x, y, z coords relative to the vector
                float x = Mathf.Sin(phi) * Mathf.Sin(theta) * -1;
                float y = Mathf.Cos(theta);
                float z = Mathf.Cos(phi) * Mathf.Sin(theta) * -1;

                float xa, ya, za;
                // Dividing by the largest absolute component projects the direction onto the cube
                // surface. That component becomes exactly +1 or -1, which lets the face tests
                // below use exact equality. On edges and corners the test order decides the face:
                // x, then y, then z.
                float a = Mathf.Max(new float[] { Mathf.Abs(x), Mathf.Abs(y), Mathf.Abs(z) });
                xa = x / a;
                ya = y / a;
                za = z / a;

                // Get xMapped and yMapped
                int xMapped, yMapped, xAddition, yAddition;

                // Middle Face, third column
                if (xa == 1.0f)
                {
                    // (za+1)/2 maps -1..1 to 0..1. Subtracting 1 and the Abs below give
                    // 1-(za+1)/2, so this face is read right to left. E.g. za = 0.5 and cubeWidth
                    // 256 gives -0.25*256 = -64, then 64.
                    xMapped = (int)(((za + 1f) / 2f - 1f) * cubeWidth);
                    // The offsets pick the cell in a 4x3 horizontal cross. Columns 0 to 3 hold -x,
                    // +z, +x and -z. +y is in row 2 and -y in row 0, because GetPixel counts rows
                    // from the bottom.
                    xAddition = 2 * cubeWidth;
                    yMapped = (int)(((ya + 1f) / 2f) * cubeHeight);
                    yAddition = cubeHeight;
                }
                // Middle Left Face
                else if (xa == -1.0f)
                {
                    xMapped = (int)(((za + 1f) / 2f) * cubeWidth);
                    xAddition = 0 * cubeWidth;
                    yMapped = (int)(((ya + 1f) / 2f) * cubeHeight);
                    yAddition = cubeHeight;
                }
                // Top Middle Face
                else if (ya == 1.0f)
                {
                    xMapped = (int)(((xa + 1f) / 2f) * cubeWidth);
                    xAddition = 1 * cubeWidth;
                    // Same shift as for x, so the top face's rows are read from its upper edge
                    // downward.
                    yMapped = (int)(((za + 1f) / 2f - 1f) * cubeHeight);
                    yAddition = 2 * cubeHeight;

                }
                // Bottom Middle Face
                else if (ya == -1.0f)
                {
                    xMapped = (int)(((xa + 1f) / 2f) * cubeWidth);
                    xAddition = 1 * cubeWidth;
                    yMapped = (int)(((za + 1f) / 2f) * cubeHeight);
                    yAddition = 0 * cubeHeight;
                }
                // Middle Middle Face
                else if (za == 1.0f)
                {
                    xMapped = (int)(((xa + 1f) / 2f) * cubeWidth);
                    xAddition = 1 * cubeWidth;
                    yMapped = (int)(((ya + 1f) / 2f) * cubeHeight);
                    yAddition = cubeHeight;
                }
                // Middle Right Face
                else if (za == -1.0f)
                {
                    xMapped = (int)(((xa + 1f) / 2f - 1f) * cubeWidth);
                    xAddition = 3 * cubeWidth;
                    yMapped = (int)(((ya + 1f) / 2f) * cubeHeight);
                    yAddition = cubeHeight;
                }
                // WHAT THE HECK - FOUND NO FACE
                else
                {
                    Debug.LogWarning("Unknown face, something went wrong");
                    xMapped = 0;
                    yMapped = 0;
                    xAddition = 0;
                    yAddition = 0;
                }

                // Only the shifted cases above can go negative; Abs mirrors them back into the
                // face.
                xMapped = Mathf.Abs(xMapped);
                yMapped = Mathf.Abs(yMapped);

                // Add the additional coordinates for the face.
                xMapped += xAddition;
                yMapped += yAddition;

                // Sample the pixel value and assign to pixel
                finalColor = sourceTexture.GetPixel(xMapped, yMapped);
                dest.SetPixel(i, j, finalColor);
            }
        }

        // Actually apply the pixels onto the texture
        dest.Apply();
        return dest;
    }
}
