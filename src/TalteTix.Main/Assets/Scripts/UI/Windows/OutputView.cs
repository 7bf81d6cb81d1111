/*
 * Shows the texture of one mixer, chosen by its position in the mixer list when the view is
 * initialized. Initialize must run first, because it finds the managers and stores the mixer Id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TalteTix;

public class OutputView : Manager
{
    [SerializeField]
    private RawImage screen;

    Guid MixerId;

    public void Initialize(int outputIndex)
    {
        FindManagers();

        // Only the Id is kept. A later reorder of the list does not change which mixer this view
        // shows.
        MixerId = ManagerMixers.Mixers[outputIndex].Id;

        UpdateScreen();
    }

    private void UpdateScreen()
    {
        TalteTix.DataMixer dataMixer = ManagerMixers.GetDataMixer(MixerId);

        // If the mixer no longer exists, the screen is cleared instead of keeping a stale texture.
        if (dataMixer != null)
            screen.texture = ManagerTextures.GetDataTextureSource(dataMixer.Id).Texture;
        else
            screen.texture = null;
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
